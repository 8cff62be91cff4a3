using System.Windows;
using System.Windows.Media;
using CapSure2.Core.Annotation;
using CapSure2.Core.Annotation.Abstract;
using CapSure2.DrawingTool.Abstract;

namespace CapSure2.DrawingTool.Decorators
{
    /// <summary>
    /// Shows the width and height of a rectangle or ellipse as text above its top-left corner,
    /// scaled by the calibration factors and followed by the unit's short name, like
    /// DistanceTextDecorator does for lines. The text is rebuilt whenever a point or a
    /// calibration property is set.
    /// </summary>
    public class SizeTextDecorator : ObjectDraw, IFormattedText, Interfaces.ICalibrable
    {
        private SizeableObjectDraw sizeable;
        private Geometry textGeometry;

        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush FontBrush { get; set; }
        public System.Windows.FontStyle FontStyle { get; set; }
        public System.Windows.FontWeight FontWeight { get; set; }

        private Logic.MeasureUnitDescription measureUnit = new Logic.MeasureUnitDescription(Logic.MeasureUnit.Pixel);
        private double calibrationFactor1 = 1;
        private double calibrationFactor2 = 1;

        public SizeTextDecorator(SizeableObjectDraw obj) : base(obj)
        {
            sizeable = obj;
            this.OnPointSetEvent += new OnPointSet(SizeTextDecorator_OnPointSetEvent);
        }

        void SizeTextDecorator_OnPointSetEvent(int index)
        {
            RefreshSize();
        }

        /// <summary>
        /// FontFamily and FontBrush must be set before this runs (the factory sets them).
        /// </summary>
        private void RefreshSize()
        {
            if (textGeometry != null)
                this.TextGeomGroup.Children.Remove(textGeometry);
            if (this.Count < 1 || FontFamily == null)
                return;

            Size size = sizeable.BoundingSize;
            Rect bounds = this.ShapesGeomGroup.Bounds;
            var factor = this.CalibrationFactor2 / this.CalibrationFactor1;
            FormattedText txt = new FormattedText((size.Width * factor).ToString("0.##") + " x " + (size.Height * factor).ToString("0.##") + " " + this.MeasureUnit.ShortName,
                                                  System.Globalization.CultureInfo.CurrentUICulture,
                                                  System.Windows.FlowDirection.LeftToRight,
                                                  new Typeface(this.FontFamily.Source),
                                                  this.FontSize,
                                                  this.FontBrush);
            txt.SetFontWeight(this.FontWeight);
            txt.SetFontStyle(this.FontStyle);

            textGeometry = txt.BuildGeometry(new Point(bounds.Left, bounds.Top - txt.Height));
            this.TextGeomGroup.Children.Add(textGeometry);
        }

        #region ICalibrable Members

        public CapSure2.DrawingTool.Logic.MeasureUnitDescription MeasureUnit
        {
            get { return measureUnit; }
            set { measureUnit = value; RefreshSize(); }
        }

        public double CalibrationFactor1
        {
            get { return calibrationFactor1; }
            set { calibrationFactor1 = value; RefreshSize(); }
        }

        public double CalibrationFactor2
        {
            get { return calibrationFactor2; }
            set { calibrationFactor2 = value; RefreshSize(); }
        }

        #endregion
    }
}
