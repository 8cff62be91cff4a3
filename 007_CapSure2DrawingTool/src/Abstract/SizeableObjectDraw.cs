using System.Windows;
using CapSure2.Core.Annotation.Abstract;

namespace CapSure2.DrawingTool.Abstract
{
    /// <summary>
    /// A drawing object with an area (rectangle, ellipse) whose width and height SizeTextDecorator
    /// can show.
    /// </summary>
    public abstract class SizeableObjectDraw : ObjectDraw
    {
        public SizeableObjectDraw() : base()
        {
        }

        public abstract Size BoundingSize { get; }
    }
}
