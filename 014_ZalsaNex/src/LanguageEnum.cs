namespace ZalsaNex
{
    /// <summary>
    /// User interface language; sent as its number in XML and JSON.
    /// </summary>
    public enum LanguageEnum
    {
        English = 0,
    }
}
