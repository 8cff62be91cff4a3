namespace ZalsaNex
{
    /// <summary>
    /// User interface language; sent as its number in XML and JSON.
    /// </summary>
    public enum LanguageEnum
    {
        English = 0,
        Portuguese = 1,
        Spanish = 2,
        French = 3,
        German = 4,
    }
}
