namespace ZalsaNex
{
    /// <summary>
    /// Audiology device of a GM audiology session; sent as its number in XML and JSON.
    /// </summary>
    public enum AudiologyDeviceEnum
    {
        Unknown = 0,
    }
}
