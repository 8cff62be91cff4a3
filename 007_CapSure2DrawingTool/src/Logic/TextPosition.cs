/*
 * Placement choice for text: none, above or below.
 */
namespace CapSure2.DrawingTool.Logic
{
    public enum TextPosition
    {
        None,
        Above,
        Below
    }
}
