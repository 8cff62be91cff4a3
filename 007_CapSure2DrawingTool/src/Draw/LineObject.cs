/*
 * Keeps one LineGeometry between the first two points, added to ShapesGeomGroup only when visible
 * is true; the parameterless constructor makes it visible.
 */
using System.Windows;
using CapSure2.Core.Annotation.Abstract;
using System.Windows.Media;

namespace CapSure2.DrawingTool.Draw
{
    public class LineObject : ObjectDraw
    {
        private LineGeometry line;

        public LineObject(bool visible)
            : base()
        {
            this.OnPointSetEvent += this.LineObject_OnPointSetEvent;

            this.line = new LineGeometry();
            if (visible)
            {
                this.ShapesGeomGroup.Children.Add(this.line);
            }
        }

        public LineObject() 
            : this(true)
        {
        }

        private void LineObject_OnPointSetEvent(int index)
        {
            Point pt = this.points[index];
            switch (index)
            {
                case 0:

                    {
                        // A new LineGeometry ends at (0,0). While the end is still there, setting
                        // the start moves the end too, so a single point draws a zero-length line.
                        // Indices above 1 are ignored.
                        if (line.EndPoint.X == 0)
                            if (line.EndPoint.Y == 0)
                                this.line.EndPoint = pt;

                        this.line.StartPoint = pt;
                    }
                    break;
                case 1:
                    this.line.EndPoint = pt;
                    break;
                default:
                    break;
            }
        }
    }
}
