namespace GM_WAVitalsService
{
    using System;

    internal class ReadXML
    {
        public static string GetValueStr(string xml, string tag)
        {
            string str = "";
            try
            {
                string str2 = "<" + tag + ">";
                string str3 = "</" + tag + ">";
                int index = xml.IndexOf(str2);
                if (index >= 0)
                {
                    int num2 = xml.IndexOf(str3);
                    int num3 = index + str2.Length;
                    str = xml.Substring(num3, num2 - num3);
                }
                return str;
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
