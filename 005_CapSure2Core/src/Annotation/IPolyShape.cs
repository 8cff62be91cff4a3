/*
 * Indexed, writable list of the points that make up a polygon-like shape.
 */
using System.Windows;


namespace CapSure2.Core.Annotation
{
    public interface IPolyShape
    {
		int Count { get; }

		Point this[int i] { get; set; }
    }
}
