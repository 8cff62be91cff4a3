using System.Windows;
using System.Windows.Controls;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.Panel;

namespace CapSure2.Core.BaseClasses
{
    /// <summary>
    /// This class is the base class to use if you want to create an instance of a panel.
    /// </summary>
    public class PanelBase : UserControl, IPanelItem, IWpfControl
    {
        /// <summary>
        /// The Header of the Panel.
        /// </summary>			
        public static readonly DependencyProperty PanelHeaderProperty = DependencyProperty.Register("PanelHeader", typeof(string), typeof(PanelBase), new UIPropertyMetadata("PanelBase"));

        /// <summary>
        /// Visible, isVisible and isEnabled are plain auto-properties. Setting them does not change
        /// UIElement.Visibility or IsEnabled.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or Sets the Header.
        /// </summary>
        /// <value>The Header.</value>
        public string PanelHeader
        {
            get { return (string)GetValue(PanelHeaderProperty); }
            set { SetValue(PanelHeaderProperty, value); }
        }
        #region IPanelItem Member

        /// <summary>
        /// Gets the header of the Wpf Control.
        /// </summary>
        /// <value>The header.</value>
        public string Header
        {
            // Returns "PanelBase" until a derived panel or XAML sets PanelHeader.
            get { return PanelHeader; }
        }

        /// <summary>
        /// Gets or sets the visibility of the user interface element.
        /// </summary>	
        public bool isVisible { get; set; }

        /// <summary>
        /// Gets or sets whether the interface is enabled or disabled.
        /// </summary>
        public bool isEnabled { get; set; }

        /// <summary>
        /// User this Propertie to get the UserControl.
        /// </summary>
        public UIElement Control
        {
            // The panel is its own control.
            get { return this; }
        }

        #endregion
    }
}
