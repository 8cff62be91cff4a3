/*
 * Declares enums that name output pixel formats, input sources and per-source capture timings,
 * plus a dual COM interface that writes and reads the sensor format, a cropping rectangle and a
 * horizontal delay. The interface takes the format as a plain UInt32, so an enum value must be
 * cast to pass it, and nothing here ties that value to the selected source.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Hdv62ProxyLib
{
    /// <summary>
    /// Values count up from 0 in declaration order, so FORMAT_YU10_OUTPUT is 6; inserting a member
    /// shifts every later numeric value.
    /// </summary>
    public enum OutputFormat
    {
        FORMAT_RGB24_OUTPUT = 0,
        FORMAT_BGR30_OUTPUT,
        FORMAT_RGB32_OUTPUT,
        FORMAT_Y8_OUTPUT,
        FORMAT_YUV8_OUTPUT,
        FORMAT_YUY2_OUTPUT,
        FORMAT_YU10_OUTPUT,
    }

    public enum SourceList
    {
        ANALOG_RGB_SOURCE = 0,
        YPBPR_SOURCE,
        HDMI_SOURCE,
    }

    /// <summary>
    /// With no explicit start this also begins at 0. The list is not sorted by resolution or
    /// refresh rate, so numeric order cannot rank modes; for example, XGA at 75 fps follows WSXGA+
    /// at 60 fps.
    /// </summary>
    public enum FORMAT_RGB
    {
        FORMAT_RGB_VGA_60FPS,
        FORMAT_RGB_SVGA_60FPS,
        FORMAT_RGB_XGA_60FPS,
        FORMAT_RGB_SXGA_60FPS,
        FORMAT_RGB_UXGA_60FPS,
        FORMAT_RGB_WXGA_PLUS_60FPS,
        FORMAT_RGB_WSXGA_PLUS_60FPS,
        FORMAT_RGB_XGA_75FPS,
        FORMAT_RGB_XGA_85FPS,
        FORMAT_RGB_SXGA_75FPS,
        FORMAT_RGB_VGA_75FPS,
        FORMAT_RGB_VGA_85FPS,
        FORMAT_RGB_SVGA_75FPS,
        FORMAT_RGB_SVGA_85FPS,
        FORMAT_RGB_WXGA_PLUS_75FPS,
        FORMAT_RGB_WXGA2_PLUS_60FPS,
        FORMAT_RGB_WXGA2_PLUS_75FPS,
    }

    public enum FORMAT_YPBPR
    {
        FORMAT_YPBPR_525i_30FPS = 0,
        FORMAT_YPBPR_625i_25FPS,
        FORMAT_YPBPR_525p_60FPS,
        FORMAT_YPBPR_625p_50FPS,
        FORMAT_YPBPR_720p_30FPS,
        FORMAT_YPBPR_720p_50FPS,
        FORMAT_YPBPR_720p_60FPS,
        FORMAT_YPBPR_1080i_25FPS,
        FORMAT_YPBPR_1080i_30FPS,
        FORMAT_YPBPR_1080p_50FPS,
        FORMAT_YPBPR_1080p_60FPS,
    }

    /// <summary>
    /// Suffixes mark the input color encoding, but the members are interleaved rather than grouped
    /// by it. FORMAT_HDMI_VGA_60FPS at 8 carries no suffix at all.
    /// </summary>
    public enum FORMAT_HDMI
    {
        FORMAT_HDMI_720p_50FPS_YCRCB_IN = 0,
        FORMAT_HDMI_720p_60FPS_YCRCB_IN,
        FORMAT_HDMI_1080i_25FPS_YCRCB_IN,
        FORMAT_HDMI_1080i_30FPS_YCRCB_IN,
        FORMAT_HDMI_1080p_25FPS_YCRCB_IN,
        FORMAT_HDMI_1080p_30FPS_YCRCB_IN,
        FORMAT_HDMI_1080p_50FPS_YCRCB_IN,
        FORMAT_HDMI_1080p_60FPS_YCRCB_IN,
        FORMAT_HDMI_VGA_60FPS,
        FORMAT_HDMI_SVGA_60FPS,
        FORMAT_HDMI_XGA_60FPS,
        FORMAT_HDMI_SXGA_60FPS,
        FORMAT_HDMI_UXGA_60FPS,
        FORMAT_HDMI_720p_50FPS_RGB_IN,
        FORMAT_HDMI_720p_60FPS_RGB_IN,
        FORMAT_HDMI_1080i_25FPS_RGB_IN,
        FORMAT_HDMI_1080i_30FPS_RGB_IN,
        FORMAT_HDMI_1080p_25FPS_RGB_IN,
        FORMAT_HDMI_1080p_30FPS_RGB_IN,
        FORMAT_HDMI_1080p_50FPS_RGB_IN,
        FORMAT_HDMI_1080p_60FPS_RGB_IN,
        FORMAT_HDMI_1080p_24FPS_YCRCB_IN,
        FORMAT_HDMI_1080p_48FPS_YCRCB_IN,
        FORMAT_HDMI_WXGA_60FPS_YCRCB_IN,
        FORMAT_HDMI_1200p_50FPS_YCRCB_IN,
        FORMAT_HDMI_1200p_60FPS_YCRCB_IN,
        FORMAT_HDMI_1080p_24FPS_RGB_IN,
        FORMAT_HDMI_1080p_48FPS_RGB_IN,
        FORMAT_HDMI_WXGA_60FPS_RGB_IN,
        FORMAT_HDMI_1200p_50FPS_RGB_IN,
        FORMAT_HDMI_1200p_60FPS_RGB_IN,
        FORMAT_HDMI_525i_30FPS_YCRCB_IN,
        FORMAT_HDMI_625i_25FPS_YCRCB_IN,
        FORMAT_HDMI_525i_30FPS_RGB_IN,
        FORMAT_HDMI_625i_25FPS_RGB_IN,
        FORMAT_HDMI_WXGA_PLUS_60FPS_RGB_IN,
        FORMAT_HDMI_WSXGA_PLUS_60FPS_RGB_IN,

        /// <summary>
        /// Numbering runs on across the blank line, so this member is 37, directly after
        /// FORMAT_HDMI_WSXGA_PLUS_60FPS_RGB_IN at 36.
        /// </summary>
        FORMAT_HDMI_VGA_60FPS_YCRCB_IN,
        FORMAT_HDMI_SVGA_60FPS_YCRCB_IN,
        FORMAT_HDMI_XGA_60FPS_YCRCB_IN,
        FORMAT_HDMI_WXGA_PLUS_60FPS_YCRCB_IN,
        FORMAT_HDMI_WXGA2_60FPS_YCRCB_IN,
        FORMAT_HDMI_SXGA_60FPS_YCRCB_IN,
        FORMAT_HDMI_UXGA_60FPS_YCRCB_IN,
        FORMAT_HDMI_WSXGA_PLUS_60FPS_YCRCB_IN,
    }

    /// <summary>
    /// The six methods take vtable slots in declared order after the dual-interface base methods,
    /// so their order must stay as written.
    /// </summary>
    [ComImport()]
    [Guid("65611C3E-DF12-416d-9F1D-610F0A1761EB")]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IVideoFormat
    {
        [PreserveSig]
        Int32 WriteSensorFormat([In] UInt32 Format);
        [PreserveSig]
        Int32 ReadSensorFormat(out UInt32 Format);
        /// <summary>
        /// RECT is passed by value as four ints in left, top, right, bottom order, and ReadCropping
        /// fills the same layout.
        /// </summary>
        [PreserveSig]
        Int32 WriteCropping([In] RECT Rt);
        [PreserveSig]
        Int32 ReadCropping(out RECT Rt);
        /// <summary>
        /// The delay is a signed Int32, unlike the UInt32 format, so negative values can be
        /// expressed at this interface.
        /// </summary>
        [PreserveSig]
        Int32 WriteHDelay([In] Int32 Delay);
        [PreserveSig]
        Int32 ReadHDelay(out Int32 Delay);
    }
}
