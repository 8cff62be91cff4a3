/*
 * Gives config classes shared helpers. They build an XML document whose root holds one element per
 * value, turn it into indented text, pull typed values back from a parsed element, and find the
 * config file's folder from the project name. Every read helper returns a fixed fallback instead
 * of throwing when an element is missing or cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CSConfiguration
	{
	public class ConfigManager
		{
		/// <summary>
		/// The name starts with a backslash because callers add it directly onto GetDir's result.
		/// </summary>
		protected const string CONFIG_FILE = "\\config.dat";
		protected const string SERVER_FILE = "\\servers.dat";

		private string _projectName;

		public string ProjectName
			{
			set { _projectName = value;}
			}


		private string X_COMMAND = "Command";


		public ConfigManager () { }

		/// <summary>
		/// Adds the XML declaration and then the root element. Both references are returned through
		/// the ref parameters for the AddXmlElementLevel2 calls that follow.
		/// </summary>
		protected void CreateInitialXml(ref XmlDocument doc, ref XmlNode commandNode)
			{
			doc = new XmlDocument();
			XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
			doc.AppendChild( docNode );	
			commandNode = doc.CreateElement(X_COMMAND);
			doc.AppendChild(commandNode);

			}


		protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, string value)
			{
			XmlNode txt = doc.CreateElement(tag);
			txt.AppendChild(doc.CreateTextNode(value));
			commandNode.AppendChild(txt);
			}

		/// <summary>
		/// bool.ToString writes "True" or "False", which Convert.ToBoolean reads back
		/// case-insensitively.
		/// </summary>
		protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, bool value)
			{
			AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
			}

		protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, int value)
			{
			AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
			}

		protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode commandNode, string tag, decimal value)
			{
			AddXmlElementLevel2(ref doc, ref commandNode, tag, value.ToString());
			}
	

		protected string XmlDocument2String(XmlDocument doc)
			{
			System.IO.StringWriter sw = new System.IO.StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xw.Formatting = Formatting.Indented;
			doc.WriteTo(xw);
			return sw.ToString();
			}


		/// <summary>
		/// Combines a fixed data folder with a parent folder and the project name. If ProjectName
		/// was never set, the null adds nothing, so the path ends at the parent folder.
		/// </summary>
		public string GetDir()
			{
			string winDataDir = "C:\\ProgramData\\";
			string configDir = System.IO.Path.Combine(winDataDir, ("LANLEDEX GROUP LLC\\" + _projectName));

			return configDir;
			}
	

		/// <summary>
		/// Returns the text of the first direct child element with this tag, or null if there is
		/// none. An empty element returns "".
		/// </summary>
		protected string GetXmlValueString(XElement abstracts, string tag)
			{
			string value = null;
			IEnumerable<string> links =
						  from el in abstracts.Elements(tag)
						  select el.Value;

			List<string> linksList = links.ToList();

			if (linksList.Count > 0)
				value = linksList[0];
			
			return value;
			}

		/// <summary>
		/// A missing element and text that cannot be parsed, such as "12.5" or "abc", both give 0,
		/// so callers cannot tell them apart.
		/// </summary>
		protected int GetXmlValueInt(XElement abstracts, string tag)
			{
			int value = 0;
	
			string s = GetXmlValueString(abstracts, tag);
			if (s != null)
				{
				try
					{
					value = Convert.ToInt32 (s);
					}
				catch
					{
					value = 0;
					}
				}
			return value;
			}

		protected decimal GetXmlValueDecimal(XElement abstracts, string tag)
			{
			decimal value = 0;

			string s = GetXmlValueString(abstracts, tag);
			if (s != null)
				{
				try
					{
					value = Convert.ToDecimal (s);
					}
				catch
					{
					value = 0;
					}
				}
			return value;
			}
	

		protected bool GetXmlValueBool(XElement abstracts, string tag)
			{
			bool value = false;
	
			string s = GetXmlValueString(abstracts, tag);
			if (s != null)
				{
				try
					{
					value = Convert.ToBoolean (s);
					}
				catch
					{
					value = false;
					}
				}
			return value;
			}

		protected Guid GetXmlValueGuid(XElement abstracts, string tag)
			{
			Guid value = Guid.Empty;
	
			string s = GetXmlValueString(abstracts, tag);
			if (s != null)
				{
				try
					{
					value = new Guid(s);
					}
				catch
					{
					value = Guid.Empty;
					}
				}
			return value;
			}
	



		public bool DoesConfigFileExist()
			{
			bool retValue = false;
			string configDir = GetDir();
			string filespec = configDir + CONFIG_FILE;
			if (System.IO.File.Exists(filespec))
				retValue = true;
			
			return retValue;
			}	
		}
	}
