/*
 * Draws an ellipse from two points, read either as centre and edge (startPointIsCenter) or as
 * opposite corners of its bounds, and can force it to a circle (perfectShape). One EllipseGeometry
 * is added to ShapesGeomGroup at construction and changed in place on each point set. BoundingSize
 * reads its bounds.
 */
using System;
using CapSure2.DrawingTool.Abstract;
using System.Windows.Media;
using System.Windows;

namespace CapSure2.DrawingTool.Draw
{
    public class EllipseObject : SizeableObjectDraw
    {
        bool startPointIsCenter, perfectShape;
        EllipseGeometry ellipseGEometry = new EllipseGeometry();

        public override Size BoundingSize
        {
            get
            {
                return ellipseGEometry.Bounds.Size;
            }
        }


        public EllipseObject(bool startPointIsCenter, bool perfectShape) : base()
        {
            this.startPointIsCenter = startPointIsCenter;
            this.perfectShape = perfectShape;
            this.OnPointSetEvent += new OnPointSet(EllipseObject_OnPointSetEvent);
            this.ShapesGeomGroup.Children.Add(ellipseGEometry);
        }

        void EllipseObject_OnPointSetEvent(int index)
        {
            Point pt = points[index];
            switch (index)
            {
                case 0:
                    ellipseGEometry.Center = pt;
                    break;
                case 1:
                    // In centre mode points[0] is the centre and the radii are the offsets to
                    // points[1]. perfectShape makes both equal to the larger, so centre (0,0) and
                    // point (30,10) give 30 by 10, or a circle of radius 30.
                    if (this.startPointIsCenter)
                    {
                        ellipseGEometry.RadiusX = Math.Abs(points[1].X - points[0].X);
                        ellipseGEometry.RadiusY = Math.Abs(points[1].Y - points[0].Y);
                        if (this.perfectShape)
                        {
                            double difX = Math.Abs(points[0].X - points[1].X);
                            double difY = Math.Abs(points[0].Y - points[1].Y);

                            if (difX > difY)
                                ellipseGEometry.RadiusY = ellipseGEometry.RadiusX;
                            else
                                ellipseGEometry.RadiusX = ellipseGEometry.RadiusY;
                        }
                    }
                    else
                    {
                        // In corner mode perfectShape trims the longer side to the shorter,
                        // keeping its drag direction: from (0,0) to (10,-30), pt becomes (10,-10).
                        // Only the local pt changes, and points[1] keeps the dragged value.
                        if (this.perfectShape)
                        {
                            double difX2 = Math.Abs(points[1].X - points[0].X);
                            double difY2 = Math.Abs(points[1].Y - points[0].Y);

                            if (difX2 < difY2)
                            {
                                if (pt.Y - points[0].Y > 0)
                                    pt.Y = points[0].Y + difX2;
                                else
                                    pt.Y = points[0].Y - difX2;

                            }
                            else
                                if (pt.X - points[0].X > 0)
                                    pt.X = points[0].X + difY2;
                                else
                                    pt.X = points[0].X - difY2;
                        }
                        // The corners then give centre and half-extents: (0,0) and (10,-10) yield
                        // centre (5,-5) with radii 5 and 5.
                        var center = new Point((pt.X + points[0].X) / 2, (pt.Y + points[0].Y) / 2);
                        this.ellipseGEometry.Center = center;
                        this.ellipseGEometry.RadiusX = Math.Abs(pt.X - points[0].X) / 2;
                        this.ellipseGEometry.RadiusY = Math.Abs(pt.Y - points[0].Y) / 2;

                            
                    }
                    break;
            }
        }
    }
}
