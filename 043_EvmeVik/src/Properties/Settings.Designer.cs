namespace EvmeVik.Properties
{
    /// <summary>
    /// Settings of EvmeVik; the host's config file (GMAppManager.exe.config, section
    /// applicationSettings/EvmeVik.Properties.Settings) can override the defaults.
    /// The default licence service is the stand-in licence server on this machine.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:9120/LicenseService.asmx")]
        public string EvmeVik_LicensingService_LicenseService
        {
            get { return ((string)(this["EvmeVik_LicensingService_LicenseService"])); }
        }
    }
}
