using System;
using System.Xml;

namespace CapSure2.Core
{
    public class AppConfigManager
    {
        // Set an AppSetting value.
        public static bool SetAttribute(string heading, string setting, string newValue)
        {
            bool isModified = false;

            // Load the document and set the value on the key
            XmlDocument document = new XmlDocument();
            // With no resolver, DTDs or external entities named in the file are not fetched while
            // loading.
            document.XmlResolver = null;
            // Reads the running application's .config file from disk on every call, so each call
            // sees the file's current contents.
            document.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

            foreach (XmlNode xElement in document.DocumentElement)
            {
                if (xElement.Name.Equals(heading))
                {
                    foreach (XmlNode xNode in xElement.ChildNodes)
                    {
                        // Matched by position: children without attributes are skipped; a matching
                        // child must carry at least two attributes, the first being the key and the
                        // second the value.
                        if (xNode.Attributes != null && xNode.Attributes.Count > 0 && xNode.Attributes[0].Value.Equals(setting))
                        {
                            xNode.Attributes[1].Value = newValue;
                            isModified = true;
                            break;
                        }
                    }
                    // Only the first element named heading is searched; later elements with the
                    // same name are ignored.
                    break;
                }
            }

            // Save the document if found.
            if (isModified)
            {
                // The file is rewritten only when a key matched, so an unknown setting leaves it
                // untouched and returns false.
                document.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            }

            return isModified;
        }

        // Get an AppSetting value.
        public static string GetAttribute(string heading, string setting)
        {
            // Load the document
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

            foreach (XmlNode xElement in document.DocumentElement)
            {
                if (xElement.Name.Equals(heading))
                {
                    foreach (XmlNode xNode in xElement.ChildNodes)
                    {
                        if (xNode.Attributes != null && xNode.Attributes.Count > 0 && xNode.Attributes[0].Value.Equals(setting))
                        {
                            return xNode.Attributes[1].Value;
                        }
                    }
                    break;
                }
            }

            // A missing heading or key returns the same empty string as a key whose value is
            // empty.
            return string.Empty;
        }
    }
}
