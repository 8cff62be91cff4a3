/*
 * An adorner that draws a half-transparent band along one side of its element, with tick lines,
 * labels and a red cursor line on top. Derived rulers fill LinesGeometry and TextGeometry through
 * the abstract build methods, and OnRender draws whatever those groups hold. The element's
 * MouseMove handler moves the cursor by changing the points of the same CursorGeometry instance
 * that OnRender draws.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
namespace CapSure2.Ruler.Model
{
    public abstract class SimpleRuler : Adorner
    {
        /// <summary>
        /// Width of the band across the ruler. ConcreteRuler derives tick length and font size from
        /// it.
        /// </summary>
        public static readonly DependencyProperty RulerThicknessProperty = DependencyProperty.Register("RulerThickness", typeof(double), typeof(SimpleRuler), new UIPropertyMetadata(40.0));

        public SimpleRuler(UIElement adornedElement, RulerType type) : base(adornedElement)
        {
            RulerPosition = type;

            LinesGeometry = new GeometryGroup();
            TextGeometry = new GeometryGroup();
            RectangleGeometry = new RectangleGeometry();
            CursorGeometry = new LineGeometry();

            RenderBrush = new SolidColorBrush(Colors.Gray);
            // Hit testing is off, so mouse input passes through to the element, whose MouseMove
            // drives the cursor.
            this.IsHitTestVisible = false;
            RenderPen = new Pen(Brushes.Black, 0.5);
            TextPen = new Pen(Brushes.Black, 0.5);

            CursorPen = new Pen(Brushes.Red, 1.0);

            adornedElement.MouseMove += new MouseEventHandler(adornedElement_MouseMove);
        }

        /// <summary>
        /// Spans the full band thickness at the mouse coordinate along the ruler, measured relative
        /// to this adorner. An unknown RulerType leaves the cursor unchanged, and any exception is
        /// logged.
        /// </summary>
        void adornedElement_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Rect rect = new Rect(AdornedElement.DesiredSize);

                switch (RulerPosition)
                {
                    case RulerType.Top:
                        CursorGeometry.StartPoint = new Point(e.GetPosition(this).X, 0.0);
                        CursorGeometry.EndPoint = new Point(e.GetPosition(this).X, RulerThickness);
                        break;
                    case RulerType.Bottom:
                        CursorGeometry.StartPoint = new Point(e.GetPosition(this).X, rect.Height - RulerThickness);
                        CursorGeometry.EndPoint = new Point(e.GetPosition(this).X, rect.Height);
                        break;
                    case RulerType.Left:
                        CursorGeometry.StartPoint = new Point(0.0, e.GetPosition(this).Y);
                        CursorGeometry.EndPoint = new Point(RulerThickness, e.GetPosition(this).Y);
                        break;
                    case RulerType.Right:
                        CursorGeometry.StartPoint = new Point(rect.Width - RulerThickness, e.GetPosition(this).Y);
                        CursorGeometry.EndPoint = new Point(rect.Width, e.GetPosition(this).Y);
                        break;
                }
            }
            catch (Exception ex)
            {
                if (RulerModule.C2Logger != null)
                {
                    RulerModule.C2Logger.Error("adornedElement_MouseMove", ex);
                }
            }
        }

        public GeometryGroup LinesGeometry { get; set; }
        public GeometryGroup TextGeometry { get; set; }
        public RectangleGeometry RectangleGeometry { get; set; }
        public LineGeometry CursorGeometry { get; set; }
        public Pen RenderPen { get; set; }
        public Pen TextPen { get; set; }
        public Pen CursorPen { get; set; }
        public Brush RenderBrush { get; set; }
        /// <summary>
        /// Set once in the constructor and fixed after that; every layout branch reads it.
        /// </summary>
        public RulerType RulerPosition { get; private set; }

        public double RulerThickness
        {
            get { return (double)GetValue(RulerThicknessProperty); }
            set { SetValue(RulerThicknessProperty, value); }
        }

        /// <summary>
        /// Recomputes the band rectangle from the element's DesiredSize on each render, then draws
        /// band, ticks, labels and cursor in that order, each over the last. An unknown RulerType
        /// throws inside the try, so the error is logged and nothing is drawn.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                Rect rect = new Rect(AdornedElement.DesiredSize);
                RenderBrush.Opacity = 0.5;
                switch (RulerPosition)
                {
                    case RulerType.Top:
                        RectangleGeometry.Rect = new Rect(0.0, 0.0, rect.Width, RulerThickness);
                        break;
                    case RulerType.Bottom:
                        RectangleGeometry.Rect = new Rect(0.0, rect.Height - RulerThickness, rect.Width, RulerThickness);
                        break;
                    case RulerType.Left:
                        RectangleGeometry.Rect = new Rect(0.0, 0.0, RulerThickness, rect.Height);
                        break;
                    case RulerType.Right:
                        RectangleGeometry.Rect = new Rect(rect.Width - RulerThickness, 0.0, RulerThickness, rect.Height);
                        break;
                    default:
                        throw new NotImplementedException();
                }
                drawingContext.DrawGeometry(RenderBrush, null, RectangleGeometry);
                drawingContext.DrawGeometry(RenderBrush, RenderPen, LinesGeometry);
                drawingContext.DrawGeometry(Brushes.Black, TextPen, TextGeometry);
                drawingContext.DrawGeometry(Brushes.Red, CursorPen, CursorGeometry);
            }
            catch (Exception ex)
            {
                if (RulerModule.C2Logger != null)
                {
                    RulerModule.C2Logger.Error("Ruler error", ex);
                }
            }
        }

        /// <summary>
        /// Implementations refill the geometry groups; OnRender only draws them.
        /// </summary>
        protected abstract void BuildLinesGeometry();
        protected abstract void BuildTextGeometry();
    }
}
