/*
 * Mutable value pair holding a decimal pk and a string desc.
 */
namespace ZalsaNex
{
    public struct PacsUserProfile_Struct
    {
        public decimal pk { get; set; }
        public string desc { get; set; }
    }
}
