using System;
using System.IO;
using System.Xml.Linq;

namespace GM_WAVitalsManager
{
    /// <summary>
    /// The vitals manager's settings: the EC hub address and the read interval.
    /// </summary>
    internal class ConfigData
    {
        public ConfigData()
        {
            EC_IP = "127.0.0.1";
            EC_Port = 9104;
            ReadInterval = 3000;
        }

        public string EC_IP { get; set; }

        public int EC_Port { get; set; }

        public int ReadInterval { get; set; }
    }

    /// <summary>
    /// Keeps ConfigData as XML (a Command root with one element per setting) in
    /// C:\ProgramData\LANLEDEX GROUP LLC\[project]\config.dat, as the other parts' ConfigManager.
    /// </summary>
    internal class ConfigManager
    {
        private const string CONFIG_FILE = @"\config.dat";
        private string _projectName;

        public ConfigManager(string projectName)
        {
            _projectName = projectName;
        }

        private string GetDir()
        {
            return Path.Combine("C:\\ProgramData\\", @"LANLEDEX GROUP LLC\" + _projectName);
        }

        public bool DoesConfigFileExist()
        {
            return File.Exists(GetDir() + CONFIG_FILE);
        }

        /// <summary>
        /// Any failure leaves no file; the caller then keeps the defaults.
        /// </summary>
        public void WriteConfigFile(ConfigData cd)
        {
            if (cd != null)
            {
                try
                {
                    XElement doc = new XElement("Command",
                        new XElement("EC_IP", cd.EC_IP),
                        new XElement("EC_Port", cd.EC_Port),
                        new XElement("ReadInterval", cd.ReadInterval));
                    Directory.CreateDirectory(GetDir());
                    File.WriteAllText(GetDir() + CONFIG_FILE, doc.ToString());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A missing or unreadable file gives the defaults; a missing or bad value keeps its default.
        /// </summary>
        public ConfigData ReadConfigFile()
        {
            ConfigData cd = new ConfigData();
            try
            {
                XElement doc = XElement.Parse(File.ReadAllText(GetDir() + CONFIG_FILE));
                int i;
                cd.EC_IP = (string)doc.Element("EC_IP") ?? cd.EC_IP;
                if (int.TryParse((string)doc.Element("EC_Port"), out i)) cd.EC_Port = i;
                if (int.TryParse((string)doc.Element("ReadInterval"), out i)) cd.ReadInterval = i;
            }
            catch (Exception)
            {
                cd = new ConfigData();
            }
            return cd;
        }
    }
}
