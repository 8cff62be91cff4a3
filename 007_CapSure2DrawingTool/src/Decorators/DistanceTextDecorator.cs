/*
 * Shows the calibrated distance between the last two points as text beside their midpoint, turned
 * to run along the segment. RefreshDistance rebuilds the text and highlight geometry on every
 * point set and on every unit or calibration-factor assignment. It removes the previous geometry
 * before adding the new one. The shown value is base.Distance times CalibrationFactor2 divided by
 * CalibrationFactor1, followed by the unit's short name.
 */
using System;
using System.Collections.Generic;
using CapSure2.Core.Annotation.Abstract;
using CapSure2.Core.Annotation;
using System.Windows;
using System.Windows.Media;

namespace CapSure2.DrawingTool.Decorators
{
    public class DistanceTextDecorator : ObjectDraw, IFormattedText, Interfaces.ICalibrable
    {
        /// <summary>
        /// The previous geometries are kept so each rebuild can remove them from their groups
        /// before adding the new ones.
        /// </summary>
        Geometry textGeometry,textGeometryHighLight;

        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush FontBrush { get; set; }
        public System.Windows.FontStyle FontStyle { get; set; }
        public System.Windows.FontWeight FontWeight { get; set; }
        private bool isOnTop;
        public bool IsOnTop
        {
            get { return isOnTop; }
        }

        public bool HighLight
        {
            get;
            set;
        }

        /// <summary>
        /// Starts in pixels with both factors at 1, so the shown value equals the raw distance.
        /// </summary>
        private Logic.MeasureUnitDescription measureUnit = new Logic.MeasureUnitDescription(Logic.MeasureUnit.Pixel);

        private double calibrationFactor1 = 1;
        private double calibrationFactor2 = 1;

        public DistanceTextDecorator(ObjectDraw obj,bool onTop):base(obj)
        {
            HighLight = false;
            textGeometry = null;
            this.isOnTop = onTop;
            this.OnPointSetEvent += new OnPointSet(DistanceTextDecorator_OnPointSetEvent);
        }

        void DistanceTextDecorator_OnPointSetEvent(int index)
        {
            RefreshDistance();
        }


        /// <summary>
        /// Uses the last two points. With one point both ends are that point, and with none both
        /// are the origin, so text is still built.
        /// </summary>
        private void RefreshDistance()
        {
            Point thisPt, prevPt;
            if (this.Count > 1)
            {
                thisPt = this.points[this.Count - 1];
                prevPt = this.points[this.Count - 2];
            }
            else if (this.Count == 1)
            {
                thisPt = prevPt = this.points[0];
            }
            else
            {
                var aux = new Point(0,0);
                thisPt = prevPt = aux;
            }

            if (textGeometry != null)
                this.TextGeomGroup.Children.Remove(this.textGeometry);

            if (textGeometryHighLight != null)
                this.ShapesGeomGroup.Children.Remove(this.textGeometryHighLight);

            // Example: CalibrationFactor1 3, CalibrationFactor2 1 and a distance of 100 give
            // 33.333..., shown as "33.33". The 0.## format drops trailing zeros, so 25 shows as
            // "25".
            var factor = this.CalibrationFactor2 / this.CalibrationFactor1;

            // FontFamily must be set before the first refresh, since its Source is read here; the
            // same holds for unit and factor assignments, which also refresh.
            FormattedText txt = new FormattedText((base.Distance * factor).ToString("0.##") + " " + this.MeasureUnit.ShortName,
                                                     System.Globalization.CultureInfo.CurrentUICulture,
                                                     System.Windows.FlowDirection.LeftToRight,
                                                     new Typeface(this.FontFamily.Source),
                                                     this.FontSize,
                                                     this.FontBrush);


            txt.SetFontWeight(this.FontWeight);
            txt.SetFontStyle(this.FontStyle);

            Point midPoint = new Point((thisPt.X + prevPt.X) / 2, (thisPt.Y + prevPt.Y) / 2);

            // Angles in (-90, 90] keep the text at AngleDegrees. Other angles turn it a further
            // 180 degrees so it does not read upside down, and the side offsets are mirrored to
            // match.
            bool positive = (this.AngleDegrees > -90 && this.AngleDegrees <= 90);

            TransformGroup tgr = new TransformGroup();
            if (positive)
            {
                // BuildGeometry puts the text's top-left at midPoint, so on top shifts it 20 plus
                // the text height along the normal and below shifts it only 20. At angle 0 with
                // height 16, on top raises midPoint by 36 and below lowers it by 20.
                if (this.isOnTop)
                {
                    midPoint.X += Math.Sin(this.AngleRadianas) * (20 + txt.Height);
                    midPoint.Y -= Math.Cos(this.AngleRadianas) * (20 + txt.Height);
                }
                else
                {
                    midPoint.X -= Math.Sin(this.AngleRadianas) * 20;
                    midPoint.Y += Math.Cos(this.AngleRadianas) * 20;
                }
                tgr.Children.Add(new RotateTransform(this.AngleDegrees, midPoint.X, midPoint.Y));
                // Applied after the rotation about midPoint, this slides the text back by half its
                // width along the segment so it is centred there.
                tgr.Children.Add(new TranslateTransform(-Math.Cos(this.AngleRadianas) * txt.Width / 2, -Math.Sin(this.AngleRadianas) * txt.Width / 2));
            }
            else
            {

                if (this.isOnTop)
                {
                    midPoint.X -= Math.Sin(this.AngleRadianas) * (20 + txt.Height);
                    midPoint.Y += Math.Cos(this.AngleRadianas) * (20 + txt.Height);
                }
                else
                {
                    midPoint.X += Math.Sin(this.AngleRadianas) * 20;
                    midPoint.Y -= Math.Cos(this.AngleRadianas) * 20;
                }
                tgr.Children.Add(new RotateTransform(this.AngleDegrees + 180, midPoint.X, midPoint.Y));
                tgr.Children.Add(new TranslateTransform(Math.Cos(this.AngleRadianas) * txt.Width / 2, Math.Sin(this.AngleRadianas) * txt.Width / 2));

            }

            this.textGeometry = txt.BuildGeometry(midPoint);
            this.textGeometryHighLight = txt.BuildHighlightGeometry(midPoint);
            // Both geometries share one transform group. The highlight is added only if HighLight
            // is true at rebuild time, since setting HighLight alone does not rebuild.
            textGeometry.Transform = tgr;
            textGeometryHighLight.Transform = tgr;
            this.TextGeomGroup.Children.Add(this.textGeometry);
            if(HighLight)
                this.ShapesGeomGroup.Children.Add(this.textGeometryHighLight);
        }

        #region ICalibrable Members

        /// <summary>
        /// Each setter in this region rebuilds the text at once, so the label follows every unit or
        /// factor change.
        /// </summary>
        public CapSure2.DrawingTool.Logic.MeasureUnitDescription MeasureUnit
        {
            get
            {
                return measureUnit;
            }
            set
            {
                measureUnit = value;
                RefreshDistance();
            }
        }

        public double CalibrationFactor1
        {
            get
            {
                return calibrationFactor1;
            }
            set
            {
                calibrationFactor1 = value;
                RefreshDistance();
            }
        }

        public double CalibrationFactor2
        {
            get
            {
                return calibrationFactor2;
            }
            set
            {
                calibrationFactor2 = value;
                RefreshDistance();
            }
        }

        #endregion
    }
}
