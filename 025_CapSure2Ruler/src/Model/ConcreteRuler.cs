/*
 * Lays out ruler ticks along one side of an element in layout units. Ticks run every Unit,
 * starting from an Origin-aligned position and ending one step past the element's length, and each
 * is labelled with its offset from Origin times ScaleFactor. The constructor binds Distance to the
 * element's width or height, so the tick range follows resizing. BuildLinesGeometry and
 * BuildTextGeometry fill the groups that SimpleRuler.OnRender draws, calling the virtual BuildLine
 * and BuildText, which OptimizedPanZoomRuler wraps with a cache.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace CapSure2.Ruler.Model
{
    public class ConcreteRuler : SimpleRuler
    {
        /// <summary>
        /// Multiplies label values: at 0.5, a tick 20 units past Origin reads 10.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register("ScaleFactor", typeof(double), typeof(ConcreteRuler), new UIPropertyMetadata(1.0));
        /// <summary>
        /// The registered default is 1.0, but the constructor sets 10.
        /// </summary>
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(double), typeof(ConcreteRuler), new UIPropertyMetadata(1.0));
        public static readonly DependencyProperty OriginProperty = DependencyProperty.Register("Origin", typeof(double), typeof(ConcreteRuler), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty DistanceProperty = DependencyProperty.Register("Distance", typeof(double), typeof(ConcreteRuler), new UIPropertyMetadata(0.0));

        public ConcreteRuler(UIElement adornedElement, RulerType type)
            : base(adornedElement, type)
        {
            Origin = 0.0;
            Unit = 10.0;
            // One-way binding from the element's actual size. Horizontal rulers track ActualWidth
            // and vertical ones ActualHeight, and every resize arrives as a Distance property
            // change.
            Binding binding = new Binding();
            binding.Source = adornedElement;
            if (RulerPosition == RulerType.Top || RulerPosition == RulerType.Bottom)
            {
                binding.Path = new PropertyPath(FrameworkElement.ActualWidthProperty);
            }
            else
            {
                binding.Path = new PropertyPath(FrameworkElement.ActualHeightProperty);
            }

            SetBinding(ConcreteRuler.DistanceProperty, binding);
        }

        public double LineLength
        {
            // Three eighths of the band thickness, which is 15 at the default thickness of 40.
            get { return RulerThickness * 3.0 / 8.0; }
        }

        public double ScaleFactor
        {
            get { return (double)GetValue(ScaleFactorProperty); }
            set { SetValue(ScaleFactorProperty, value); }
        }

        public double Unit
        {
            get { return (double)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public double Origin
        {
            get { return (double)GetValue(OriginProperty); }
            set { SetValue(OriginProperty, value); }
        }

        public double Distance
        {
            get { return (double)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }

        /// <summary>
        /// Reduces Origin modulo step to get the first tick. C# % keeps the dividend's sign, so a
        /// negative remainder is shifted up one step: Origin 23 with step 10 gives 3, -3 gives 7,
        /// and -10 gives 10 rather than 0.
        /// </summary>
        public double GetStartPosition(double step)
        {
            if (Origin >= 0)
            {
                return Origin % step;
            }
            return step + Origin % step;
        }

        /// <summary>
        /// HelpFunctions.Ceiling always goes one step past Distance: start 3, Distance 95 and step
        /// 10 give 3 + 100 = 103, and Distance 100 gives 113.
        /// </summary>
        public double GetEndPosition(double step)
        {
            return GetStartPosition(step) + HelpFunctions.Ceiling(Distance, step);
        }

        /// <summary>
        /// Position 7 with Origin -3 and ScaleFactor 0.5 reads 5.
        /// </summary>
        public virtual double GetDisplayValue(double position)
        {
            return (position - Origin) * ScaleFactor;
        }


        /// <summary>
        /// Each tick is drawn perpendicular to the ruler, starting at the outer edge. Bottom and
        /// right ticks hang inward from the DesiredSize height or width.
        /// </summary>
        protected virtual LineGeometry BuildLine(double position, double lineLength)
        {
            switch (RulerPosition)
            {
                case RulerType.Top:
                    return new LineGeometry(new Point(position, 0.0), new Point(position, lineLength));
                case RulerType.Bottom:
                    return new LineGeometry(new Point(position, AdornedElement.DesiredSize.Height - lineLength), new Point(position, AdornedElement.DesiredSize.Height));
                case RulerType.Left:
                    return new LineGeometry(new Point(0.0, position), new Point(lineLength, position));
                case RulerType.Right:
                    Size size = AdornedElement.DesiredSize;
                    return new LineGeometry(new Point(size.Width - lineLength, position), new Point(AdornedElement.DesiredSize.Width, position));
                default:
                    throw new NotImplementedException();
            }
        }

        protected virtual Geometry BuildText(double position)
        {
            try
            {
                Geometry g = null;
                // The value is rounded to two decimals away from zero, then formatted with "F" in
                // the current culture. The font size is a quarter of RulerThickness.
                FormattedText formattedText = new FormattedText(Math.Round(GetDisplayValue(position), 2, MidpointRounding.AwayFromZero).ToString("F"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), RulerThickness / 4, Brushes.DimGray);
                formattedText.SetFontWeight(FontWeights.Regular);

                formattedText.TextAlignment = TextAlignment.Center;

                // The anchor sits just past the tick on the cross axis and at 0 along the ruler
                // axis, so here position only sets the label text. OptimizedPanZoomRuler adds the
                // shift along the axis.
                Point p;
                switch (RulerPosition)
                {
                    case RulerType.Top:
                        p = new Point(0.0, this.LineLength);
                        break;
                    case RulerType.Bottom:
                        p = new Point(0.0, AdornedElement.DesiredSize.Height - LineLength - formattedText.Height);
                        break;
                    case RulerType.Left:
                        p = new Point(this.LineLength, 0.0);
                        break;
                    case RulerType.Right:
                        p = new Point(AdornedElement.DesiredSize.Width - this.LineLength, 0.0);
                        break;
                    default:
                        throw new NotImplementedException();
                }
                g = formattedText.BuildGeometry(p);

                if (RulerPosition == RulerType.Right || RulerPosition == RulerType.Left)
                {
                    TransformGroup tGroup = new TransformGroup();
                    tGroup.Children.Add(new RotateTransform(-90, p.X, p.Y));
                    g.Transform = new RotateTransform(-90, p.X, p.Y);
                }

                return g;
            }
            catch(Exception ex)
            {
                // On any failure the error is logged, if RulerModule.Init has set a logger, and
                // null is returned.
                if (RulerModule.C2Logger != null)
                {
                    RulerModule.C2Logger.Error("Ruler error", ex);
                }
            }
            return null;
        }

        protected override void BuildLinesGeometry()
        {
            this.LinesGeometry.Children.Clear();
            // Ticks run inclusive from start to end: Origin 0, Unit 10 and Distance 95 give 11
            // ticks, at 0 through 100.
            for (double position = GetStartPosition(Unit); position <= GetEndPosition(Unit); position += Unit)
            {
                LinesGeometry.Children.Add(BuildLine(position, LineLength));
            }
        }
        protected override void BuildTextGeometry()
        {
            this.TextGeometry.Children.Clear();
            for (double position = GetStartPosition(Unit); position <= GetEndPosition(Unit); position += Unit)
            {
                // The labels here receive the raw position, and GetDisplayValue subtracts Origin
                // once.
                this.TextGeometry.Children.Add(BuildText(position));
            }
        }

    }
}
