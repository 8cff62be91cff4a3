using System.Windows;
using System.Windows.Controls;
using CapSure2.Core.UserInterface.Panel;

namespace CapSure2.Dicom
{
    /// <summary>
    /// The module's tab in the right panel: user setup, DICOM configuration and the pending
    /// (saved, not uploaded) sessions.
    /// </summary>
    public class DicomTabPanel : UserControl, IPanelItem
    {
        public TabItem setup;
        public TabItem config;
        public TabItem pending;

        public DicomTabPanel()
        {
            TabControl tabs = new TabControl();
            setup = new TabItem { Header = "Setup", Content = new DicomUserSetup() };
            config = new TabItem { Header = "Config", Content = new DicomConfig() };
            pending = new TabItem { Header = "Pending", Content = new DicomNewPatient() };
            tabs.Items.Add(setup);
            tabs.Items.Add(config);
            tabs.Items.Add(pending);
            Content = tabs;
        }

        public string Header { get { return "DICOM"; } }

        public bool isVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool isEnabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public UIElement Control { get { return this; } }
    }
}
