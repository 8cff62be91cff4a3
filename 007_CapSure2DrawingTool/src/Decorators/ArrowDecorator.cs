/*
 * Draws arrow heads and marker lines at the first two points of a wrapped drawing object, using
 * WPF geometries. The static CreateArrow builds the decoration for each end from the flag
 * combination. The constructor calls it once, as a zero-length arrow at the origin. It then gives
 * each resulting group its own rotate-then-translate transform, so the geometry is never rebuilt.
 * The point-added and point-set handlers only move and turn those transforms. Both groups join
 * ShapesGeomGroup once a point beyond the first is added.
 */
using System;

using System.Windows.Media;
using System.Windows;
using CapSure2.Core.Annotation.Abstract;

namespace CapSure2.DrawingTool.Decorators
{
    public class ArrowDecorator : ObjectDraw
    {
        /// <summary>
        /// g1 holds the decoration built for the first point and g2 the one for the second. tg2
        /// (rt2, tt2) places g1, and tg (rt, tt) places g2.
        /// </summary>
        GeometryGroup g1, g2;
        TransformGroup tg, tg2;
        RotateTransform rt, rt2;
        TranslateTransform tt, tt2;

        /// <summary>
        /// Read back only through Settings; the geometry built from it in the constructor is not
        /// rebuilt later.
        /// </summary>
        private ArrowDecoratorSettings settings;
        public ArrowDecoratorSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Puts the decoration for the pt2 end into geoP2, and for StartPoint puts the pt1 end
        /// into geoP1. Each handled flag is removed from the working copy `current` so later checks
        /// see only what is left.
        /// </summary>
        public static void CreateArrow(Point pt1, Point pt2, double headWidth, double headHeight, double lineWidth, ArrowDecoratorSettings settings, out GeometryGroup geoP1, out GeometryGroup geoP2)
        {
            geoP1 = new GeometryGroup();
            geoP2 = new GeometryGroup();
            // The angle comes from the points before the SwapStartWithEnd swap, which only changes
            // which point gets the decoration; GapDirection turns it by 180 degrees.
            double rot = Math.Atan2(pt1.Y - pt2.Y, pt1.X - pt2.X);


            double sinRot = Math.Sin(rot);
            double cosRot = Math.Cos(rot);

            ArrowDecoratorSettings current = settings;

            if ((current & ArrowDecoratorSettings.SwapStartWithEnd) == ArrowDecoratorSettings.SwapStartWithEnd)
            {
                Point temp = pt1;
                pt1 = pt2;
                pt2 = temp;
                current &= ~ArrowDecoratorSettings.SwapStartWithEnd;
            }

            if ((current & ArrowDecoratorSettings.GapDirection) == ArrowDecoratorSettings.GapDirection)
            {
                sinRot = -sinRot;
                cosRot = -cosRot;
            }

            // With rot at 0, as the constructor builds it, sinRot is 0 and cosRot is 1, so this is
            // a vertical segment through pt2 of length 2 * lineWidth: lineWidth 30 gives (pt2.X,
            // pt2.Y + 30) to (pt2.X, pt2.Y - 30).
            if ((current & (ArrowDecoratorSettings.AddDelimitationLines | ArrowDecoratorSettings.EndPoint)) == (ArrowDecoratorSettings.AddDelimitationLines | ArrowDecoratorSettings.EndPoint))
            {
                Point pl1 = new Point(pt2.X + (lineWidth) * sinRot, pt2.Y + (lineWidth) * cosRot);
                Point pl2 = new Point(pt2.X - (lineWidth) * sinRot, pt2.Y - (lineWidth) * cosRot);
                LineGeometry line = new LineGeometry(pl1, pl2);
                geoP2.Children.Add(line);
                current &= ~ArrowDecoratorSettings.AddDelimitationLines;
            }


            if ((current & (ArrowDecoratorSettings.AddGapLines | ArrowDecoratorSettings.EndPoint)) == (ArrowDecoratorSettings.AddGapLines | ArrowDecoratorSettings.EndPoint))
            {
                // Math.Cos(0) and Math.Sin(0) are 1 and 0, and sinRot and cosRot are not used, so
                // this segment always runs 40 units from pt2 toward negative X, before any
                // instance transform.
                Point pl2 = new Point(pt2.X - 40 * Math.Cos(0), pt2.Y - 40 * Math.Sin(0));
                geoP2.Children.Add(new LineGeometry(pt2, pl2));
                current &= ~ArrowDecoratorSettings.AddGapLines;
            }

            if ((current & ArrowDecoratorSettings.EndPoint) == ArrowDecoratorSettings.EndPoint)
            {
                // At rot 0 the wings end at pt2 + (headWidth, headHeight) and pt2 + (headWidth,
                // -headHeight), so the constructor's 20 and 10 give (20, 10) and (20, -10). Both
                // join the tip at pt2 and open back toward pt1, or away from it once GapDirection
                // has negated sinRot and cosRot.
                Point pl1 = new Point(pt2.X + (headWidth * cosRot - headHeight * sinRot), pt2.Y + (headWidth * sinRot + headHeight * cosRot));
                Point pl2 = new Point(pt2.X + (headWidth * cosRot + headHeight * sinRot), pt2.Y - (headHeight * cosRot - headWidth * sinRot));
                LineGeometry line3 = new LineGeometry(pl1, pt2);
                LineGeometry line4 = new LineGeometry(pl2, pt2);
                GeometryGroup gg = new GeometryGroup();
                gg.Children.Add(line3);
                gg.Children.Add(line4);
                geoP2.Children.Add(gg);
                current &= ~ArrowDecoratorSettings.EndPoint;
            }


            if ((current & ArrowDecoratorSettings.StartPoint) == ArrowDecoratorSettings.StartPoint)
            {
                // Built from the caller's settings, not from `current`, so the flags used up above
                // apply again at the far end. StartPoint is removed and EndPoint is set.
                ArrowDecoratorSettings nextSett = (settings & ~ArrowDecoratorSettings.StartPoint) | ArrowDecoratorSettings.EndPoint;
                GeometryGroup nextP1, nextP2;
                // The points go in reversed and the outputs come back crossed, so what the call
                // builds for its own end point lands in geoP1. It takes its angle from the
                // reversed order, and it cannot recurse again because nextSett has no StartPoint.
                CreateArrow(pt2, pt1, headWidth, headHeight, lineWidth, nextSett, out nextP2, out nextP1);

                foreach (var geo in nextP1.Children)
                    geoP1.Children.Add(geo);

                foreach (var geo in nextP2.Children)
                    geoP2.Children.Add(geo);

                current &= ~ArrowDecoratorSettings.StartPoint;
            }
        }

        /// <summary>
        /// Builds both decorations once at the origin, with a 20 by 10 head and a delimitation
        /// half-length of 30, so rot is 0. After that, all placement comes from the transforms that
        /// the point handlers update.
        /// </summary>
        public ArrowDecorator(ObjectDraw obj, ArrowDecoratorSettings settings) : base(obj)
        {
            this.settings = settings;

            rt = new RotateTransform();
            tt = new TranslateTransform();
            tg = new TransformGroup();
            tg.Children.Add(rt);
            tg.Children.Add(tt);

            rt2 = new RotateTransform();
            tt2 = new TranslateTransform();
            tg2 = new TransformGroup();
            tg2.Children.Add(rt2);
            tg2.Children.Add(tt2);

            Point p1 = new Point(0,0);
            CreateArrow(p1, p1, 20,10, 30, settings, out g1, out g2);

            // g1, built for the first point, follows tg2, and g2, built for the second, follows
            // tg; the handlers move tt2 to points[0] and tt to points[1].
            g1.Transform = tg2;
            g2.Transform = tg;

            this.OnPointSetEvent += new OnPointSet(ArrowDecorator_OnPointSetEvent);
            this.OnPointAddedEvent += new OnPointSet(ArrowDecorator_OnPointAddedEvent);
            this.MouseDown += ArrowDecorator_MouseDown;
        }

        void ArrowDecorator_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.MessageBox.Show("Mouse down");
        }

        void ArrowDecorator_OnPointAddedEvent(int index)
        {
            // Index 0 places both groups at the first point. Every other index appends g1 and g2
            // to ShapesGeomGroup, so the decorations show only once a second point exists.
            switch (index)
            {
                case 0:
                    tt2.X = this.points[0].X;
                    tt2.Y = this.points[0].Y;
                    tt.X = this.points[0].X;
                    tt.Y = this.points[0].Y;
                    break;
                default:
                    this.ShapesGeomGroup.Children.Add(g1);
                    this.ShapesGeomGroup.Children.Add(g2);
                    break;
            }
        }

        void ArrowDecorator_OnPointSetEvent(int index)
        {
            switch (index)
            {
                case 0:
                    tt2.X = this.points[0].X;
                    tt2.Y = this.points[0].Y;
                    if (this.Count > 1)
                    {
                        // This is the angle in degrees of the direction from points[1] to
                        // points[0]. For points[0] (0,0) and points[1] (100,0) it is 180, so g2's
                        // wings, built toward positive X, turn to face points[0]. rt2 at 360 keeps
                        // g1's wings facing points[1].
                        rt.Angle = Math.Atan2(this.points[0].Y - this.points[1].Y, this.points[0].X - this.points[1].X) * 180 / Math.PI;
                        rt2.Angle = rt.Angle + 180;
                    }
                    break;
                case 1:
                    tt.X = this.points[1].X;
                    tt.Y = this.points[1].Y;

                    
                    rt.Angle = Math.Atan2(this.points[0].Y - this.points[1].Y, this.points[0].X - this.points[1].X) * 180 / Math.PI;
                    rt2.Angle = rt.Angle + 180;
                    break;
            }
        }


    }
}
