/*
 * Plain value type holding pk, a name, two icon byte arrays and a Version number as
 * auto-properties, with no logic of its own.
 */
using System;

namespace ZalsaNex
{
    public struct Device_Struct
    {
        public decimal pk
        {
            get;
            set;
        }
        // name of device
        public string name
        {
            get;
            set;
        }
        // colored icon
        public Byte[] icon_normal
        {
            get;
            set;
        }

        // gray color icon
        public Byte[] icon_gray
        {
            get;
            set;
        }

        public int Version
        {
            get;
            set;
        }
    }
}
