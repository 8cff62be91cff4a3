namespace CapSure2.UserInterface.Resources.Templates
{
    using CapSure2.Core.UserInterface.Skin;

    /// <summary>
    /// The one skin manager of the main window (IUserInterface.ActiveSkin). Its ActiveStyle and
    /// ActiveLanguage follow the colorCombo / languageCombo selections of the window template
    /// (MainWindowTemplate.xaml binds them).
    /// </summary>
    public class WindowTemplateManagerSingleton : WindowTemplatesManager
    {
        private static readonly WindowTemplateManagerSingleton _instance = new WindowTemplateManagerSingleton();

        private WindowTemplateManagerSingleton()
        {
        }

        public static WindowTemplateManagerSingleton Instance
        {
            get { return _instance; }
        }
    }
}
