/*
 * Builds a run of separate arrow-decorated lines from its points. Each even index added starts a
 * new ArrowDecorator around a fresh LineObject. The next odd index set becomes that line's second
 * point, so points 0-1, 2-3 and so on each form one segment. Each child's shape and text groups
 * are nested into this object's ShapesGeomGroup.
 */
using System.Collections.Generic;
using CapSure2.Core.Annotation.Abstract;
using System.Windows.Media;
using CapSure2.DrawingTool.Decorators;

namespace CapSure2.DrawingTool.Draw
{
    public class PathMeasureObject : ObjectDraw
    {
        PathGeometry path;
        ArrowDecoratorSettings settings;
        List<ObjectDraw> lines = new List<ObjectDraw>();

        public PathMeasureObject(ArrowDecoratorSettings settings): base()
        {
            this.OnPointSetEvent += PathMeasureObject_OnPointSetEvent;
            this.OnPointAddedEvent += PathMeasureObject_OnPointAddedEvent;
            path = new PathGeometry();
            this.settings = settings;
        }

        void PathMeasureObject_OnPointAddedEvent(int index)
        {
            if (index % 2 == 0)
            {
                ObjectDraw obj = new ArrowDecorator(new LineObject(), this.settings);

                this.lines.Add(obj);

                obj.AddPoint(points[index]);
                this.ShapesGeomGroup.Children.Add((obj as PathDT).ShapesGeomGroup);
                this.ShapesGeomGroup.Children.Add((obj as PathDT).TextGeomGroup);
            }
        }

        void PathMeasureObject_OnPointSetEvent(int index)
        {
            if (index % 2 != 0)
            {
                // An even-index point must have been added first, or lines is empty; index 3
                // writes point 1 of lines[1].
                this.lines[this.lines.Count - 1][1] = points[index];
            }
        }

       
    }
}
