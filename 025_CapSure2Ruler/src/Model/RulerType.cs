/*
 * Names the edge of the adorned area a ruler runs along.
 */
namespace CapSure2.Ruler.Model
{
    public enum RulerType
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
