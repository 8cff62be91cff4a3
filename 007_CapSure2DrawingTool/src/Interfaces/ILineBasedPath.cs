/*
 * Contract for shapes defined by a settable start and end point.
 */
namespace CapSure2.DrawingTool.Interfaces
{
    using System.Windows;

    public interface ILineBasedPath
    {
        Point StartPoint { get; set; }
        Point EndPoint { get; set; }
    }
}
