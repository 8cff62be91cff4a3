/// <summary>
/// Names of the standard services.
/// </summary>
public sealed class eStdServices
{
    /// <summary>
    /// These are the names passed to ServiceManager lookups, as ModuleBase and ServiceBase do with
    /// Logging, SettingsPersistance and UserInterface. Each value begins with CapSure2.
    /// </summary>
    public const string Logging = "CapSure2.Logging";
    public const string SettingsPersistance = "CapSure2.SettingsPersistence";
    public const string SessionManager = "CapSure2.SessionManager";
    public const string StoreForward = "CapSure2.StoreForward";
    public const string ImageAcqusition = "CapSure2.ImageAcqusition";
    public const string VideoSources = "CapSure2.VideoSources";
    public const string Annotation = "CapSure2.Annotation";
    public const string UserInterface = "CapSure2.UserInterface";
    /// <summary>
    /// BasePictureInPictureContent uses this to find the service that its close button removes it
    /// from.
    /// </summary>
    public const string PictureInPicture = "CapSure2.PictureInPicture";
    public const string WelchAllynControl = "CapSure2.WelchAllynControl";
    public const string WelchAllynCardioControl = "CapSure2.WelchAllynCardioControl";
    public const string DicomModule = "CapSure2.Dicom";
    public const string DrawingTool = "CapSure2.DrawingTool";
}
