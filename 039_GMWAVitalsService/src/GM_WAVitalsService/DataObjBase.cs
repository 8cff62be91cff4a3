/*
 * Provides the shared tag names and string builders that each vitals data class uses to turn its
 * properties into XML fragments. A subclass overrides BuildXML and appends one BuildTag result per
 * property to a plain string; the base version returns an empty string. The fragments are joined
 * as siblings, with no enclosing root element.
 */
using GM_WAMessage;

namespace GM_WAVitalsService
{
  public class DataObjBase
  {
    public DataObjBase()
    {
    }

    /// <summary>
    /// Tag names are public instance fields rather than constants, so assigning one changes the
    /// element name only in that object's output.
    /// </summary>
    public string Command_Tag = "Command";
    public string Result_Tag = "Result";
    public string DT_Tag = "DT";
    public string DeviceGUID_Tag = "DeviceGUID";
    public string ModelName_Tag = "ModelName";
    public string ModelNumber_Tag = "ModelNumber";
    public string RunTime_Tag = "RunTime";
    public string SerialNumber_Tag = "SerialNumber";
    public string Description_Tag = "Description";
    public string Version_Tag = "Version";
    public string Location_Tag = "Location";
    public string IsConnected_Tag = "IsConnected";
    public string ExtStatus_Tag = "ExtStatus";
    public string Method_Tag = "Method";
    public string Mode_Tag = "Mode";
    public string Source_Tag = "Source";
    public string Status_Tag = "Status";
    public string STime_Tag = "STime";
    public string Temperature_Tag = "Temperature";
    public string HR_Tag = "HR";
    public string Sat_Tag = "Sat";
    public string Enabled_Tag = "Enabled";
    public string InstalledModule_Tag = "InstalledModule";
    public string Diastolic_Tag = "Diastolic";
    public string Map_Tag = "Map";
    public string Systolic_Tag = "Systolic";
    public string DisplayUnits_Tag = "DisplayUnits";
    public string MAPDisplay_Tag = "MAPDisplay";
    public string Height_Tag = "Height";
    public string HeightDefault_Tag = "HeightDefault";
    public string ManualHeight_Tag = "ManualHeight";
    public string Stabilization_Tag = "Stabilization";
    public string Weight_Tag = "Weight";
    public string ManualWeight_Tag = "ManualWeight";
    public string WeightDefault_Tag = "WeightDefault";
    public string Identifier_Tag = "Identifier";
    public string ErrClassID_Tag = "ErrClassID";
    public string ErrorCode_Tag = "ErrorCode";
    public string ErrorText_Tag = "ErrorText";

    public string OpenTag(string tag)
    {
      return "<" + tag + ">";
    }

    public string CloseTag(string tag)
    {
      return "</" + tag + ">";
    }

    /// <summary>
    /// The value is placed between the tags verbatim, with no escaping. For example, BuildTag("HR",
    /// "72") yields &lt;HR&gt;72&lt;/HR&gt;, and a null value gives an empty element.
    /// </summary>
    public string BuildTag(string tag, string value)
    {
      return OpenTag(tag) + value + CloseTag(tag);
    }

    public string BuildTag(string tag, int value)
    {
      return OpenTag(tag) + value.ToString() + CloseTag(tag);
    }

    public string BuildTag(string tag, long value)
    {
      return OpenTag(tag) + value.ToString() + CloseTag(tag);
    }
    /// <summary>
    /// bool.ToString writes True or False with a capital first letter.
    /// </summary>
    public string BuildTag(string tag, bool value)
    {
      return OpenTag(tag) + value.ToString() + CloseTag(tag);
    }
    /// <summary>
    /// Formats the value with the current culture's default date and time pattern.
    /// </summary>
    public string BuildTag(string tag, System.DateTime value)
    {
      return OpenTag(tag) + value.ToString() + CloseTag(tag);
    }

    /// <summary>
    /// Returns an empty string for any type that does not override it.
    /// </summary>
    public virtual string BuildXML(GM_WAStatusResult result)
    {
      return "";
    }
  }
}
