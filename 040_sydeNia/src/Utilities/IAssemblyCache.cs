using System.Runtime.InteropServices;

namespace sydeNia.Utilities
{
    /// <summary>
    /// Fusion's assembly-cache COM interface, returned by WinAPI.CreateAssemblyCache (no member is called).
    /// </summary>
    [ComImport, Guid("E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyCache
    {
    }
}
