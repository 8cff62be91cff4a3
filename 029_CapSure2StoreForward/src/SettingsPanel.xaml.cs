/*
 * A user control that lets the user choose a main store folder and a mirror folder and turn
 * mirroring on or off. The constructor loads the saved values from the settings persistence
 * service into the text boxes and check box. FolderLocation and BackupFolder are dependency
 * properties bound one-way to those text boxes, so they track what is shown. The store-forward
 * service reads these properties and the enable flags, and its SaveSettings writes them back.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using WPFLocalizeExtension.Engine;
using System.Resources;
using WPFLocalizeExtension;
using WPFLocalizeExtension.Extensions;

using CapSure2.Core;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.Panel;
using CapSure2.Core.Log;
using CapSure2.Core.SettingsPersistence;
using CapSure2.Core.StoreForward;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Timers;

namespace CapSure2.StoreForward
{
  /// <summary>
  /// Interaction logic for SettingsPanel.xaml
  /// </summary>
  public partial class SettingsPanel : UserControl, IPanelItem, INotifyPropertyChanged
  {
    private const string _panelHeader = "StoreForward";
    private LocExtension _locName;
    string Name { get { return "CapSure2.StoreForward"; } }
    private HeaderName _headerName = new HeaderName();

    ICore core;

    public static readonly DependencyProperty FolderLocationProperty =
      DependencyProperty.Register("FolderLocation", typeof(string), typeof(SettingsPanel), new UIPropertyMetadata(""));

    public static readonly DependencyProperty BackupFolderProperty =
      DependencyProperty.Register("BackupFolder", typeof(string), typeof(SettingsPanel), new UIPropertyMetadata(""));

    /// <summary>
    /// InitializeComponent must run before GetSettings, which writes to the named controls. The
    /// bindings are made after loading, but being one-way from each text box's Text, FolderLocation
    /// and BackupFolder still pick up the loaded text and follow later edits.
    /// </summary>
    public SettingsPanel(ICore _core)
    {
      InitializeComponent();
      core = _core;

      //Class type label injection
      _locName = new LocExtension("CapSure2:Translations:Store_Forward");
      // Binds the localized text to _headerName.Name, so Header returns the translated label
      // instead of a fixed string.
      _locName.SetBinding(_headerName, HeaderName.NameProperty);

      // Both flags start true. The store-forward service sets them false while a session with
      // patient details is locked, and back to true when it unlocks.
      RootStoreEnabled = true;
      MirrorStoreEnabled = true;

      GetSettings(_core);
      Binding b = new Binding();
      b.Source = this.folderLocation;
      b.Path = new PropertyPath(TextBox.TextProperty);
      b.Mode = BindingMode.OneWay;
      this.SetBinding(FolderLocationProperty, b);

      Binding c = new Binding();
      c.Source = this.backupTxt;
      c.Path = new PropertyPath(TextBox.TextProperty);
      c.Mode = BindingMode.OneWay;
      this.SetBinding(BackupFolderProperty, c);
    }

    public event PropertyChangedEventHandler PropertyChanged;
    void NotifyPropertyChanged(String info)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }

    private bool _mirrorStoreEnabled;
    private bool _useMirrorStore;

    /// <summary>
    /// Reads three keys stored under Name and fills the controls. Any exception ends the method
    /// silently, so the steps after the failing one are skipped.
    /// </summary>
    private void GetSettings(ICore _core)
    {
      try
      {
        ISettingsPersistence settings = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
        string localFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        // The store folder comes from the saved "store_folder" value; with none saved, it falls
        // back to this fixed path under the common application data folder.
        string folder = System.IO.Path.Combine(localFolder, "LANLEDEX GROUP LLC\\CapSure2.0\\Sessions");
        string store_folder = settings.GetDataRef<string>(Name, "store_folder");
        if (!string.IsNullOrWhiteSpace(store_folder))
        {
          folder = store_folder;
        }
        folderLocation.Text = folder;

        // With no saved mirror folder, the default is a subfolder of the current user's Pictures
        // folder.
        string dest_add = settings.GetDataRef<string>(Name, "mirror_folder");
        if (!string.IsNullOrWhiteSpace(dest_add))
        {
          backupTxt.Text = dest_add;
        }
        else
        {
          backupTxt.Text = Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) + "\\CapSure";
        }

        string chk_mirror = settings.GetDataRef<string>(Name, "mirror_checked");
        if (!string.IsNullOrWhiteSpace(chk_mirror))
        {
          // Only the exact text "Yes" checks the box. Any other saved text, or none, leaves it
          // unchecked, which matches the "Yes"/"No" the service writes.
          if (chk_mirror == "Yes")
          {
            this.chkMirror.IsChecked = true;
          }
          else
          {
            this.chkMirror.IsChecked = false;
          }
        }
        else
        {
          this.chkMirror.IsChecked = false;
        }
        // Copies the final check state into UseMirrorStore, so the property agrees with the box
        // once loading ends.
        UseMirrorStore = chkMirror.IsChecked.Value;
      }
      catch (Exception) { }
    }

    public string Header
    {
      get { return _headerName.Name; }
    }
    public Boolean isVisible
    {
      get;
      set;
    }

    public Boolean isEnabled
    {
      get;
      set;
    }

    public UIElement Control
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// Picks the main store folder. On OK it updates both the text box and FolderLocation.
    /// Cancelling changes neither.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {

      System.Windows.Forms.FolderBrowserDialog _folderDialog = new System.Windows.Forms.FolderBrowserDialog();
      _folderDialog.ShowNewFolderButton = true;      
      if (_folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
          folderLocation.Text = _folderDialog.SelectedPath;  
          FolderLocation = folderLocation.Text;            
      }      
    }

    /// <summary>
    /// Same as the store folder picker, but for the mirror folder and BackupFolder.
    /// </summary>
    private void Button_Click_1(object sender, RoutedEventArgs e)
    {

      System.Windows.Forms.FolderBrowserDialog _folderDialog = new System.Windows.Forms.FolderBrowserDialog();
      _folderDialog.ShowNewFolderButton = true;
      if (_folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        backupTxt.Text = _folderDialog.SelectedPath;
        BackupFolder = backupTxt.Text;
      }      
    }

    public string FolderLocation
    {
      get { return (string)GetValue(FolderLocationProperty); }
      set { SetValue(FolderLocationProperty, value); }
    }

    public string BackupFolder
    {
      get { return (string)GetValue(BackupFolderProperty); }
      set { SetValue(BackupFolderProperty, value); }
    }

    /// <summary>
    /// Plain property that raises PropertyChanged, so XAML bound to it refreshes when the service
    /// locks or unlocks the panel.
    /// </summary>
    public bool MirrorStoreEnabled
    {
      get
      {
        return _mirrorStoreEnabled;
      }
      set
      {
        _mirrorStoreEnabled = value;
        NotifyPropertyChanged("MirrorStoreEnabled");
      }
    }

    /// <summary>
    /// Follows the mirror check box through its Checked and Unchecked handlers. AddItem and the
    /// delete methods decide on mirroring from the copy the service takes of this value.
    /// </summary>
    public bool UseMirrorStore
    {
      get
      {
        return _useMirrorStore;
      }
      set
      {
        _useMirrorStore = value;
        NotifyPropertyChanged("UseMirrorStore");
      }
    }

    public bool RootStoreEnabled
    {
      get { return (bool)GetValue(RootStoreEnabledProperty); }
      set { SetValue(RootStoreEnabledProperty, value); }
    }
    /// <summary>
    /// Registered without metadata, so its default is false until the constructor sets it to true.
    /// </summary>
    public static DependencyProperty RootStoreEnabledProperty =
    DependencyProperty.Register("RootStoreEnabled", typeof(bool), typeof(SettingsPanel));

    private void chkMirror_Checked(object sender, RoutedEventArgs e)
    {
      UseMirrorStore = true;
    }

    private void chkMirror_Unchecked(object sender, RoutedEventArgs e)
    {
      UseMirrorStore = false;
    }

    /// <summary>
    /// Looks up the store-forward service by name and asks it to read this panel and persist the
    /// values. If the service is not found, nothing happens.
    /// </summary>
    private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
    {
      IStoreForward store = core.ServiceManager.GetService("CapSure2.StoreForward") as IStoreForward;
      if (store != null)
      {
        store.SaveSettings();
      }
    }
  }
}
