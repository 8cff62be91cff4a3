/*
 * Holds one application's name, id string and install flag, defaulting to empty strings and false.
 */
namespace EvmeVik
{
  public class LicenseAppData
  {
    public LicenseAppData()
    {
      AppName = "";
      AppGuid = "";
      Installable = false;
    }

    public string AppName { get; set; }
    public string AppGuid { get; set; }
    public bool Installable { get; set; }
  }
}
