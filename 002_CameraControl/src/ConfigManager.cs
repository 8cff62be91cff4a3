using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using ZalsaNex;

namespace CameraControl
{
	/// <summary>
	/// Settings of the camera pad's Cisco and Polycom tabs (passwords are kept as typed).
	/// </summary>
	class ConfigData
	{
		public ConfigData()
		{
			Cisco_Protocol = CameraControlProtocol.Unknown;
			Cisco_IP = "";
			Cisco_Port = -1;
			Cisco_Username = "";
			Cisco_Password = "";
			Polycom_IP = "";
			Polycom_Port = -1;
			Polycom_Username = "";
			Polycom_Password = "";
		}

		public CameraControlProtocol Cisco_Protocol { get; set; }
		public string Cisco_IP { get; set; }
		public int Cisco_Port { get; set; }
		public string Cisco_Username { get; set; }
		public string Cisco_Password { get; set; }
		public string Polycom_IP { get; set; }
		public int Polycom_Port { get; set; }
		public string Polycom_Username { get; set; }
		public string Polycom_Password { get; set; }
	}

	/// <summary>
	/// Reads and writes ConfigData as XML (root "Command", one element per field, enums as ints) in
	/// C:\ProgramData\LANLEDEX GROUP LLC\&lt;project&gt;\config.dat, the same layout as 003's ConfigManager.
	/// </summary>
	class ConfigManager
	{
		private const string CONFIG_FILE = @"\config.dat";
		private const string X_COMMAND = "Command";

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

		public void WriteConfigFile(ConfigData cd)
		{
			if (cd == null)
				return;

			try
			{
				XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
					new XElement(X_COMMAND,
						new XElement("Cisco_Protocol", (int)cd.Cisco_Protocol),
						new XElement("Cisco_IP", cd.Cisco_IP),
						new XElement("Cisco_Port", cd.Cisco_Port),
						new XElement("Cisco_Username", cd.Cisco_Username),
						new XElement("Cisco_Password", cd.Cisco_Password),
						new XElement("Polycom_IP", cd.Polycom_IP),
						new XElement("Polycom_Port", cd.Polycom_Port),
						new XElement("Polycom_Username", cd.Polycom_Username),
						new XElement("Polycom_Password", cd.Polycom_Password)));

				Directory.CreateDirectory(GetDir());
				using (StreamWriter sw = File.CreateText(GetDir() + CONFIG_FILE))
				{
					doc.Save(sw);
				}
			}
			catch
			{
			}
		}

		public ConfigData ReadConfigFile()
		{
			ConfigData cd = new ConfigData();
			try
			{
				if (DoesConfigFileExist())
				{
					XElement x = XElement.Parse(File.ReadAllText(GetDir() + CONFIG_FILE));
					cd.Cisco_Protocol = (CameraControlProtocol)GetInt(x, "Cisco_Protocol");
					cd.Cisco_IP = GetString(x, "Cisco_IP");
					cd.Cisco_Port = GetInt(x, "Cisco_Port");
					cd.Cisco_Username = GetString(x, "Cisco_Username");
					cd.Cisco_Password = GetString(x, "Cisco_Password");
					cd.Polycom_IP = GetString(x, "Polycom_IP");
					cd.Polycom_Port = GetInt(x, "Polycom_Port");
					cd.Polycom_Username = GetString(x, "Polycom_Username");
					cd.Polycom_Password = GetString(x, "Polycom_Password");
				}
			}
			catch (Exception)
			{
				cd = new ConfigData();
			}
			return cd;
		}

		private static string GetString(XElement x, string tag)
		{
			return x.Elements(tag).Select(el => el.Value).FirstOrDefault();
		}

		private static int GetInt(XElement x, string tag)
		{
			int val;
			return int.TryParse(GetString(x, tag), out val) ? val : 0;
		}
	}
}
