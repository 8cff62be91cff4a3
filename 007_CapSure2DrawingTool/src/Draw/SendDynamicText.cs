/*
 * Callback signature that hands a single text string to its handler.
 */
namespace CapSure2.DrawingTool.Draw
{
    public delegate void SendDynamicText(string text);
}
