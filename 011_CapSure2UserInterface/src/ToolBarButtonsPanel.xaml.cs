/*
 * Lists the available toolbar buttons for selection, keeps the chosen one in selectedButton, and
 * on save asks the core's user-interface service to store its settings. Its header is a localized
 * string bound into HeaderName.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CapSure2.Core.UserInterface.ListBoxSettings;
using CapSure2.Core.UserInterface.Panel;
using WPFLocalizeExtension.Extensions;

namespace CapSure2.UserInterface
{
  /// <summary>
  /// Interaction logic for ToolBarButtonsPanel.xaml
  /// </summary>
  public partial class ToolBarButtonsPanel : UserControl, IPanelItem, CapSure2.Core.UserInterface.IWpfControl
  {
    private HeaderName _headerName = new HeaderName();
    private LocExtension _locName;
    public CapSure2.Core.ICore core;

    public string Header
    {
      get { return _headerName.Name; }
    }

    public bool Visible{get;set;}

    public bool isEnabled{get;set;}

    public UIElement Control
    {
      get { return this; }
    }

    public bool isVisible{get;set;}

    public ButtonBase selectedButton;

    public ToolBarButtonsPanel()
    {
      InitializeComponent();
      selectedButton = null;
      // Binds the translated TopButtons text to HeaderName.Name, which Header reads.
      _locName = new LocExtension("CapSure2:Translations:TopButtons");
      _locName.SetBinding(_headerName, HeaderName.NameProperty);
    }

    private void lbAllButtons_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      // Null when the selection is cleared or the item is not a ButtonBase.
      selectedButton = lbAllButtons.SelectedItem as ButtonBase;
    }

    private void Instance_OnListBoxButtonsSetupChangeEvent(ListBoxButtonsSetup sender, IList<ButtonBase> btns)
    {
      FillAvailableButtonTypes(btns);
    }

    private void FillAvailableButtonTypes(IList<ButtonBase> btns)
    {
      // Clearing first makes the list rebuild its items even when the same list object is passed
      // again.
      lbAllButtons.ItemsSource = null;
      lbAllButtons.ItemsSource = btns;
    }

    private void DragImage(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
    }

    private void btnSaveExit_Click(object sender, RoutedEventArgs e)
    {
      // core must be set before this runs; when the service found is not an IUserInterface,
      // nothing is saved.
      CapSure2.Core.UserInterface.IUserInterface ui = core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
      if (ui != null) ui.SaveSettings(true);
    }

    
  }
}
