// Stand-in for DirectShowLib (the DirectShow .NET interop library, not served by any registry here).
// Holds only the names its callers use; it drives no DirectShow graph.
namespace DirectShowLib
{
    /// <summary>State of a filter graph (as DirectShow's FILTER_STATE).</summary>
    public enum FilterState
    {
        Stopped,
        Paused,
        Running
    }

    /// <summary>A DirectShow filter.</summary>
    public partial interface IBaseFilter
    {
    }

    /// <summary>A DirectShow filter graph.</summary>
    public partial interface IFilterGraph
    {
    }
}
