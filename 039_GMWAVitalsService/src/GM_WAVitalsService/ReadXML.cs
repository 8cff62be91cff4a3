/*
 * Extracts the text between the first <tag> and the next </tag> in a string, as text or as an int;
 * every failure gives "" or 0 instead of an exception.
 */
namespace GM_WAVitalsService
{
    using System;

    internal class ReadXML
    {
        public static string GetValueStr(string xml, string tag)
        {
            string value = "";
            try
            {
                string openTag = "<" + tag + ">";
                string closeTag = "</" + tag + ">";
                int index = xml.IndexOf(openTag);
                if (index >= 0)
                {
                    // Both searches start at index 0, so a missing or earlier close tag gives a
                    // negative length, which Substring rejects and the catch turns into "".
                    // Example: "<Command>3</Command>" gives valueIndex 9, closeIndex 10, value
                    // "3".
                    int closeIndex = xml.IndexOf(closeTag);
                    int valueIndex = index + openTag.Length;
                    value = xml.Substring(valueIndex, closeIndex - valueIndex);
                }
                return value;
            }
            catch
            {
                return "";
            }
        }

        public static int GetValueInt(string xml, string tag)
        {
            try
            {
                string valueStr = GetValueStr(xml, tag);
                if (valueStr != "")
                {
                    return Convert.ToInt32(valueStr);
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }
    }
}
