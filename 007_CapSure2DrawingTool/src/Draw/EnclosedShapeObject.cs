/*
 * Declares an ObjectDraw subtype that adds no geometry or handlers.
 */
using CapSure2.Core.Annotation.Abstract;

namespace CapSure2.DrawingTool.Draw
{
    public class EnclosedShapeObject : ObjectDraw
    {
        public EnclosedShapeObject()
        {

        }
    }
}
