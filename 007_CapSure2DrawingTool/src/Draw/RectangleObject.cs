/*
 * Draws an axis-aligned rectangle from two points, either centred on the first point or spanning
 * from it to the second as opposite corners, and can force it square (perfectShape). One
 * RectangleGeometry is added to ShapesGeomGroup at construction, updated on each point set and
 * used for BoundingSize. It starts as Rect.Empty and becomes a zero-size rect at the first point.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DT = CapSure2.DrawingTool;
using Core = CapSure2.Core.Annotation;
using Abs = CapSure2.DrawingTool.Abstract;

namespace CapSure2.DrawingTool.Draw
{
    public class RectangleObject : Abs.SizeableObjectDraw
    {
        RectangleGeometry rect;
        bool startPointIsCenter, perfectShape;

        public RectangleObject(bool startPointIsCenter, bool perfectShape): base()
        {
            this.startPointIsCenter = startPointIsCenter;
            this.perfectShape = perfectShape;
            this.OnPointSetEvent += new OnPointSet(RectangleObject_OnPointSetEvent);
            rect = new RectangleGeometry();
            rect.Rect = Rect.Empty;
            this.ShapesGeomGroup.Children.Add(rect);
        }

        void RectangleObject_OnPointSetEvent(int index)
        {
            Point pt = points[index];
            switch (index)
            {
                case 0:
                    rect.Rect = new Rect(this.points[0], this.points[0]);
                    break;
                case 1:
                    if (this.startPointIsCenter)
                    {
                        // Centre mode doubles the offsets so points[1] lies on the edge. Centre
                        // (50,50) and point (60,80) give 20 by 60, or 60 by 60 with perfectShape
                        // since the larger side wins. The top-left is the centre minus half the
                        // size, here (20,20) for the square.
                        double difW = Math.Abs(this.points[0].X - this.points[1].X) * 2;
                        double difH = Math.Abs(this.points[0].Y - this.points[1].Y) * 2;
                        if (this.perfectShape)
                        {

                            double w = Math.Abs(this.points[0].X - this.points[1].X);
                            double h = Math.Abs(this.points[0].Y - this.points[1].Y);

                            if (w > h)
                                difH = difW;
                            else
                                difW = difH;
                        }
                        Rect r = new Rect(new Size(difW, difH));
                        r.Y = this.points[0].Y - difH / 2;
                        r.X = this.points[0].X - difW / 2;
                        this.rect.Rect = r;
                    }
                    else
                    {
                        // Properties of Rect.Empty cannot be set, so an empty rect is swapped for
                        // a zero rect before it is adjusted field by field.
                        Rect aux = rect.Rect != Rect.Empty ? rect.Rect : new Rect(0, 0, 0, 0);
                        // Unlike centre mode, the smaller side wins here: from (0,0) to (30,-10),
                        // pt becomes (10,-10). Only the local pt changes.
                        if (this.perfectShape)
                        {

                            double w = Math.Abs(pt.X - this.points[0].X);
                            double h = Math.Abs(pt.Y - this.points[0].Y);

                            if (w < h)
                            {
                                if (pt.Y - this.points[0].Y > 0)
                                    pt.Y = this.points[0].Y + w;
                                else
                                    pt.Y = this.points[0].Y - w;

                            }
                            else
                                if (pt.X - this.points[0].X > 0)
                                    pt.X = this.points[0].X + h;
                                else
                                    pt.X = this.points[0].X - h;
                        }
                        // Takes the smaller X and smaller Y as the origin so width and height stay
                        // non-negative: (0,0) and (10,-10) give X 0, Y -10, width 10, height 10. X
                        // and Y are set before Left and Top are read back.
                        if (this.points[0].X > pt.X)
                        {
                            aux.Width = this.points[0].X - pt.X;
                            aux.X = pt.X;
                        }
                        else
                        {
                            aux.X = this.points[0].X;
                            aux.Width = pt.X - aux.Left;
                        }
                        if (this.points[0].Y > pt.Y)
                        {
                            aux.Height = this.points[0].Y - pt.Y;
                            aux.Y = pt.Y;
                        }
                        else
                        {
                            aux.Y = this.points[0].Y;
                            aux.Height = pt.Y - aux.Top;
                        }

                        rect.Rect = aux;
                    }
                    break;
                default:
                    break;
            }
        }

        public override Size BoundingSize
        {
            get
            {
                return rect.Rect.Size;
            }
        }
    }
}
