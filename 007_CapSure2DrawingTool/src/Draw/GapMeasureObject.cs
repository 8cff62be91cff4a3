/*
 * Declares an internal class holding only an empty constructor.
 */
using CapSure2.Core.Annotation.Abstract;

namespace CapSure2.DrawingTool.Draw
{
    class GapMeasureObject
    {
        public GapMeasureObject()
        {
        }
    }
}
