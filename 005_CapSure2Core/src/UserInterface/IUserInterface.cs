/*
 * Contract for the main user interface: the master window, the bottom and right panels, the
 * workspace manager, the active skin and an interjected image. It also covers cursor, panel,
 * button, language and theme changes, and closing the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CapSure2.Core.UserInterface
{
    /// <summary>
    /// Service interface for interacting with the UserInterface.
    /// </summary>
    public interface IUserInterface
    {
        Window MasterWindow { get; }

        ContentControl BottomPanel { get; }

        Panel.IPanel RightPanel { get; }

        IWorkSpaceManagerControl WorkSpaceManagerControl { get; }

        Skin.WindowTemplatesManager ActiveSkin { get; }

        BitmapSource InterjectImage { get; set; }

        void ChangeCursor(Cursor cursor);
        void BottomPanelOpen(bool open);
        void RightPanelOpen(bool open);
        void DiscontinueButtonEnabled(bool isEnabled);
        void EndSessionButtonEnabled(bool isEnabled);
        void AddWFButton(Button btn, bool add);
        void LanguageComboChanged(object sender);
        void ThemeComboChanged(object sender);
        void ShowPanelSliders(bool show);
        /// <summary>
        /// The default of false is compiled into each caller, so changing it here affects callers
        /// only once they are recompiled.
        /// </summary>
        void SaveSettings(bool clear = false);
        void CloseMainWindow();
    }
}
