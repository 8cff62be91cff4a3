/*
 * Saves one set of camera connection settings as a small XML file in a per-project folder and
 * reads it back. WriteConfigFile builds a document with one root element holding one child per
 * setting, writes enums as their integer values, and replaces any existing file. ReadConfigFile
 * parses that file with LINQ to XML, using typed helpers that fall back to zero, false, Guid.Empty
 * or null when a tag is missing or cannot be parsed. Both directions swallow exceptions: a failed
 * write returns silently, and a failed read returns default settings.
 */
using System;

using System.Xml;
using System.Xml.Linq;


using System.Linq;
using System.Collections.Generic;

using System.IO;

using System.Windows.Forms;

using ZalsaNex;


namespace CameraControlManager
{
	internal class ConfigData
	{

		/// <summary>
		/// ReadConfigFile returns these defaults when the file is missing, empty or fails to parse.
		/// </summary>
		public ConfigData()
		{
			Mode = CameraControlMode.Pelco;
			Protocol = CameraControlProtocol.Unknown;		
			CameraName = "";
			IP = "";
			Port = -1;
			Username = "";
			Password = "";
			COMPort = "";
		}

		public ConfigData(
			CameraControlMode mode,
			CameraControlProtocol protocol,		
			string cameraName,
			string ip,
			int port,
			string username,
			string password,
			string comport
		)
		{
			Mode = mode;
			Protocol = protocol;			
			CameraName = cameraName;
			IP = ip;
			Port = port;
			Username = username;
			Password = password;
			COMPort = comport;
		}

		public CameraControlMode Mode
		{
			get;
			set;
		}

		public CameraControlProtocol Protocol
		{
			get;
			set;
		}

		public string CameraName
		{
			get;
			set;
		}

		public string IP
		{
			get;
			set;
		}

		public int Port
		{
			get;
			set;
		}

		public string Username
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}

		public string COMPort
		{
			get;
			set;
		}

	}




	internal class ConfigManager
	{

		/// <summary>
		/// The leading backslash lets this be appended to GetDir's result by plain string
		/// concatenation.
		/// </summary>
		private const string CONFIG_FILE = @"\config.dat";

		//----------------------------------------------------------------
		//  PRIVATE DATA MEMBERS
		//----------------------------------------------------------------
		private string _projectName;
	
		//	XML TAGS
		private string X_COMMAND = "Command";			
		/// <summary>
		/// WriteConfigFile and ReadConfigFile share these tag names. Changing one makes files
		/// already on disk read back a missing value for that field.
		/// </summary>
		private string X_MODE = "Mode";
		private string X_CAMERANAME = "CameraName";		
		private string X_PROTOCOL = "Protocol";
		private string X_IP = "IP";
		private string X_PORT = "Port";
		private string X_USERNAME = "Username";
		private string X_PASSWORD = "Password";
		private string X_COMPORT = "COMPort";


		//----------------------------------------------------------------
		//  CLASS CONSTRUCTOR
		//----------------------------------------------------------------
		public ConfigManager(string projectName)
		{
			_projectName = projectName;
		}

		//----------------------------------------------------------------
		//  PRIVATE METHODS
		//----------------------------------------------------------------
		private void CreateInitialXml(ref XmlDocument doc, ref XmlNode commandNode)
		{
			// Replaces whatever the caller passed with a new document. The ref parameters hand the
			// new document and its root element back to the caller.
			doc = new XmlDocument();

			XmlNode declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
			doc.AppendChild(declaration);

			commandNode = doc.CreateElement(X_COMMAND);
			doc.AppendChild(commandNode);

		}

		/// <summary>
		/// Appends one element with a text child under the root, so the document escapes the value
		/// when it is written. The bool, int and decimal overloads below convert with ToString and
		/// delegate here.
		/// </summary>
		private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, string value )
		{
			XmlNode childNode = doc.CreateElement(tag);
			childNode.AppendChild(doc.CreateTextNode(value));
			commandNode.AppendChild(childNode);
		}

		private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, bool value )
		{
			AddXmlElementLevel2 (ref doc, ref commandNode, tag, value.ToString ());
		}

		private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, int value )
		{
			AddXmlElementLevel2 (ref doc, ref commandNode, tag, value.ToString ());
		}

		private void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, decimal value )
		{
			AddXmlElementLevel2 (ref doc, ref commandNode, tag, value.ToString ());
		}


		/// <summary>
		/// Serializes the whole document, declaration included, into an indented string.
		/// </summary>
		private string XmlDocument2String(XmlDocument doc)
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xw.Formatting = System.Xml.Formatting.Indented;
			doc.WriteTo(xw);
			return sw.ToString();
		}


		/// <summary>
		/// Joins a fixed folder under ProgramData with the project name given to the constructor,
		/// so each project keeps its own config file.
		/// </summary>
		private string GetDir()
		{			
			return Path.Combine ( "C:\\ProgramData\\", @"LANLEDEX GROUP LLC\" + _projectName);
		}


		/// <summary>
		/// Only direct children of the element are searched, and only the first match counts. A
		/// missing tag gives null, not an empty string.
		/// </summary>
		private string GetXmlValueString( XElement abstracts, string tag )
		{

			string val = null;

			List<string> result = abstracts.Elements (tag).Select(el => el.Value).ToList();
			if (result.Count > 0) {
				val = result [0];
			}

			return val;
		}


		/// <summary>
		/// A missing tag and unparseable text both give 0. For example, "abc" or "" yields 0 and
		/// "80" yields 80. For Mode and Protocol this 0 becomes whichever enum member has value 0.
		/// </summary>
		private int GetXmlValueInt( XElement abstracts, string tag )
		{
			int val = 0;

			string strVal = GetXmlValueString (abstracts, tag);
			if (strVal != null) {
				try {
					val = Convert.ToInt32 (strVal);
				} catch {
					val = 0;
				}
			}
			return val;
		}
			
		/// <summary>
		/// Follows the same fallback rule as GetXmlValueInt. Convert.ToDecimal parses with the
		/// current culture.
		/// </summary>
		private decimal GetXmlValueDecimal( XElement abstracts, string tag )
		{
			decimal val = 0;

			string strVal = GetXmlValueString (abstracts, tag);
			if (strVal != null) {
				try {
					val = Convert.ToDecimal (strVal);
				} catch {
					val = 0;
				}
			}
			return val;
		}


		/// <summary>
		/// Accepts only text that Convert.ToBoolean understands, such as "True" or "false". Any
		/// other text, or a missing tag, gives false.
		/// </summary>
		private bool GetXmlValueBool( XElement abstracts, string tag )
		{
			bool val = false;

			string strVal = GetXmlValueString (abstracts, tag);
			if (strVal != null) {
				try {
					val = Convert.ToBoolean (strVal);
				} catch {
					val = false;
				}
			}
			return val;
		}

		/// <summary>
		/// Missing or malformed GUID text gives Guid.Empty.
		/// </summary>
		private Guid GetXmlValueGuid( XElement abstracts, string tag )
		{
			Guid val = Guid.Empty;

			string strVal = GetXmlValueString (abstracts, tag);
			if (strVal != null) {
				try {
					val = new Guid ( strVal );
				} catch {
					val = Guid.Empty;
				}
			}
			return val;
		}


		//----------------------------------------------------------------
		//	PUBLIC METHODS
		//----------------------------------------------------------------
		public void WriteConfigFile(ConfigData cd)
		{				
			// A null argument writes nothing.
			if (cd != null) 
			{
				XmlDocument doc = null;				
				XmlNode commandNode = null;			

				// Any exception from building the XML, creating the folder or writing the file is
				// swallowed, so callers cannot tell whether the file was saved.
				try 
				{
					CreateInitialXml (ref doc, ref commandNode);

					// Enums are stored as numbers and cast back by ReadConfigFile, so renumbering
					// enum members would change what existing files mean.
					AddXmlElementLevel2 (ref doc, ref commandNode, X_MODE, (int)cd.Mode);
					AddXmlElementLevel2 (ref doc, ref commandNode, X_CAMERANAME, cd.CameraName);
					AddXmlElementLevel2 (ref doc, ref commandNode, X_PROTOCOL, (int)cd.Protocol);
					AddXmlElementLevel2 (ref doc, ref commandNode, X_IP, cd.IP);
					AddXmlElementLevel2 (ref doc, ref commandNode, X_PORT, cd.Port);
					AddXmlElementLevel2 (ref doc, ref commandNode, X_USERNAME, cd.Username);
					AddXmlElementLevel2 (ref doc, ref commandNode, X_PASSWORD, cd.Password);
					AddXmlElementLevel2 (ref doc, ref commandNode, X_COMPORT, cd.COMPort);


					string xmlStr = XmlDocument2String (doc);



					string dir = GetDir ();
					if (!Directory.Exists (dir)) {
						Directory.CreateDirectory (dir);
					}

					string filepath = dir + CONFIG_FILE;

					// The old file is deleted and a new one created, so the file holds only the
					// latest settings.
					if (File.Exists (filepath)) {
						File.Delete (filepath);
					}

					using (StreamWriter sw = File.CreateText (filepath)) {
					
						sw.WriteLine (xmlStr);

					}

				} 
				catch 
				{
				}
			}
		}


		/// <summary>
		/// Starts from defaults and replaces fields only when the file exists and has content. Any
		/// exception resets every field to defaults, so a half-read file never gets through. Tags
		/// missing from a valid file leave string fields null rather than empty.
		/// </summary>
		public ConfigData ReadConfigFile()
		{
			ConfigData cd = new ConfigData();
				
			string filepath = GetDir () + CONFIG_FILE;

			if( File.Exists (filepath) )
			{
				try {
					string fl = "";

					using (StreamReader sr = new StreamReader(filepath))
					{
						fl = sr.ReadToEnd ();
					}

					// An empty file keeps the defaults.
					if (fl != null && fl != "") {

						// Parse skips the XML declaration and returns the root element, whose
						// children are then read by tag.
						XElement abstracts = XElement.Parse (fl);

						cd.Mode = (CameraControlMode)GetXmlValueInt (abstracts, X_MODE);
						cd.CameraName = GetXmlValueString ( abstracts, X_CAMERANAME);
						cd.Protocol = (CameraControlProtocol)GetXmlValueInt (abstracts, X_PROTOCOL);
						cd.IP = GetXmlValueString ( abstracts, X_IP);
						cd.Port = GetXmlValueInt (abstracts, X_PORT);
						cd.Username = GetXmlValueString ( abstracts, X_USERNAME);
						cd.Password = GetXmlValueString ( abstracts, X_PASSWORD);
						cd.COMPort = GetXmlValueString ( abstracts, X_COMPORT);
					}

				} 
				catch (Exception) {
					cd = new ConfigData();
				}
			} 

			return cd;			
		}

        /// <summary>
        /// Checks only whether the file exists at the path ReadConfigFile uses, not whether it
        /// parses.
        /// </summary>
        public bool DoesConfigFileExist()
        {
            bool fileExists = false;

            string filepath = GetDir() + CONFIG_FILE;

            if( File.Exists (filepath))
                fileExists = true;

            return fileExists;
        }





	}
}
