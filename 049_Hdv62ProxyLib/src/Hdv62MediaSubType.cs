/*
 * Holds three read-only GUID constants that identify media subtypes; the private constructor stops
 * instances, so the values are read through the type itself.
 */
using System;

namespace Hdv62ProxyLib
{
    public sealed class Hdv62MediaSubType
    {
        private Hdv62MediaSubType() { }

        static public readonly Guid BGR30 =
            new Guid(0x41524742, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
        static public readonly Guid YUV8 =
            new Guid(0x38555959, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
        static public readonly Guid YU10 =
            new Guid(0x30315559, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
    }
}
