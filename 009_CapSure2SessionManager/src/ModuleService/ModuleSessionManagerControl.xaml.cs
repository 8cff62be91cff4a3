/*
 * Provides the session settings panel. It lists registered base-module factories in a combo box
 * and shows decorator factories as checkboxes, and it turns the user's choices into a
 * ModuleSessionSettings object on request. The constructor loads saved options from a key under
 * HKEY_CURRENT_USER into the checkboxes and radio buttons. The change handlers write each option
 * back to that key as soon as it changes, and the high-resolution choice also resets the video
 * sources. Decorator factories registered without a checkbox are kept aside and added to every
 * settings object. UpdatePanel relabels the checkboxes for the current language.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

using WPFLocalizeExtension.Extensions;
using CapSure2.Core.UserInterface.Panel;
using System.IO;
using CapSure2.Core;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using CapSure2.Core.Session.Modules;
using System.Globalization;
using CapSure2.Core.UserInterface.Skin;
using CapSure2.Core.VideoService.Interfaces;
using CapSure2.Core.Session.Service;

namespace CapSure2.SessionManager.ModuleService
{
    /// <summary>
    /// Interaction logic for ModuleSessionManagerControl.xaml
    /// </summary>
    public partial class ModuleSessionManagerControl : UserControl, IPanelItem,  IModuleSessionManager
    {
        #region Fields
        /// <summary>
        /// Target of the localization binding made in the constructor; Header reads its Name, so
        /// the panel title follows the resolved translation of the Session key.
        /// </summary>
        private HeaderName _headerName = new HeaderName();
        private LocExtension _locName;
        #endregion

        #region Deligates
        public delegate void UpdateInfo(string info);
        /// <summary>
        /// Called with the chosen or typed base file name by the combo box handlers; while it is
        /// null, both handlers do nothing.
        /// </summary>
        public UpdateInfo UpdateBaseFileName { get; set; }

        public delegate void UpdateSession();
        public UpdateSession UpdateSessingSettings { get; set; }
        #endregion

        /// <summary>
        /// Decorator factories registered with show set to false. They get no checkbox, and
        /// GetCurrentModuleSessionSetting puts them in every settings object ahead of the checked
        /// ones.
        /// </summary>
        private List<ISessionItemDecoratorFactory> defaultDecorators = new List<ISessionItemDecoratorFactory>();

        public ModuleSessionManagerControl()
        {
            this.InitializeComponent();

            _locName = new LocExtension("CapSure2:Translations:Session");
            // Binds the resolved Session translation to HeaderName.NameProperty so Header returns
            // the localized text.
            _locName.SetBinding(_headerName, HeaderName.NameProperty);

            this.AspectRatio.Visibility = Visibility.Collapsed;

            // The optional features group appears when at least one of the two decorator
            // assemblies exists under Modules; File.Exists resolves this relative path against the
            // current working directory.
            if (System.IO.File.Exists("Modules\\Capsure2.AssociatedAudio.dll") ||
                System.IO.File.Exists("Modules\\CapSure2.AssociatedTextDecorator.dll"))
            {
                grpOptFeatures.Visibility = Visibility.Visible;
            }
            else
            {
                grpOptFeatures.Visibility = Visibility.Collapsed;
            }
            QuickRegistry qrRegistry = new QuickRegistry();
            // If CreateKey returns false, no value is read and the controls keep the state set by
            // InitializeComponent. Each value is read in its own try block, so a missing or
            // differently typed value skips only that option.
            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    int val = (int)qrRegistry.GetValue("HiResAspectRatio");
                }
                catch (Exception ex) { }
                
                try
                {
                    // The value must be a boxed int to unbox; anything else throws, is caught, and
                    // leaves the checkbox unchanged.
                    int val = (UInt16)((int)qrRegistry.GetValue("AutoSaveHiRes"));
                    if (val == 1)
                    {
                        checkboxAutoSaveHiRes.IsChecked = true;
                    }
                }
                catch (Exception ex) { /* Do nothing */ }

                try
                {
                    int type = (UInt16)((int)qrRegistry.GetValue("UseHiRes"));
                    // A stored 0 selects radioButton3 and a 1 selects radioButton4; any other
                    // number leaves both alone, while a failed read falls back to radioButton3.
                    if (type == 0)
                    {
                        radioButton3.IsChecked = true;
                    }
                    else if (type == 1)
                    {
                        radioButton4.IsChecked = true;
                    }
                }
                catch (Exception ex)
                {
                    radioButton3.IsChecked = true;
                }
                try
                {
                    int val = (UInt16)((int)qrRegistry.GetValue("PatientlessSnapshots"));
                    
                    // Any stored number other than 1 leaves the box unchecked.
                    checkboxAllowPatientlessSnaps.IsChecked = val == 1;
                    
                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }


        #region IPanelItem Members

        public string Header
        {
            get
            {
                return this._headerName.Name;
            }
        }

        public bool isEnabled { get; set; }

        /// <summary>
        /// Returns the control itself, so the panel host embeds this very instance.
        /// </summary>
        public UIElement Control
        {
            get
            {
                return this;
            }
        }

        public bool isVisible { get; set; }


        #endregion
        #region IModuleSessionManager Members

        /// <summary>
        /// Factories go straight into the combo's Items, so SelectedItem is the factory object
        /// itself.
        /// </summary>
        public void RegisterItemBaseFactory(ISessionItemBaseFactory factory)
        {
            ActiveBaseModulesCombo.Items.Add(factory);
        }

        public void UnregisterItemBaseFactory(ISessionItemBaseFactory factory)
        {
            ActiveBaseModulesCombo.Items.Remove(factory);
        }

        /// <summary>
        /// With show true, a new unchecked checkbox labeled with factory.Name is appended to
        /// DecoratorsPanel. The factory is stored in the checkbox's Tag so that
        /// GetCurrentModuleSessionSetting can recover it. With show false, the factory is applied
        /// to every session.
        /// </summary>
        public void RegisterItemDecoratorFactory(ISessionItemDecoratorFactory factory, bool show)
        {
            if (show)
            {
                System.Windows.Controls.CheckBox cb = new System.Windows.Controls.CheckBox();
                cb.Content = factory.Name;
                cb.Tag = factory;
                cb.IsChecked = false;
                cb.Margin = new System.Windows.Thickness(10, 5, 5, 0);
                DecoratorsPanel.Children.Add(cb);
            }
            else
            {
                defaultDecorators.Add(factory);
            }

        }
        public void UnregisterItemDecoratorFactory(ISessionItemDecoratorFactory factory)
        {
        }

        /// <summary>
        /// Builds a new settings object on each call. It takes the selected base factory (null when
        /// nothing is selected), then every default decorator, then each checked decorator in panel
        /// order. Example: defaults [A], with checkbox B checked and C unchecked, gives
        /// DecoratorsFactory [A, B].
        /// </summary>
        public IModuleSessionSettings GetCurrentModuleSessionSetting()
        {         
            IModuleSessionSettings settings = new ModuleSessionSettings();

            settings.ModuleItemFactory = ActiveBaseModulesCombo.SelectedItem as ISessionItemBaseFactory;
            settings.DecoratorsFactory.AddRange(defaultDecorators);
            
            foreach (var item in DecoratorsPanel.Children)
            {
                if (item is CheckBox)
                {
                    if ((item as System.Windows.Controls.CheckBox).IsChecked.Value == true)
                    {
                        settings.DecoratorsFactory.Add((item as CheckBox).Tag as ISessionItemDecoratorFactory);
                    }
                }
            }

            return settings;
        }
        /// <summary>
        /// Matches by Name instead of by reference, so an equal-named factory instance selects the
        /// registered entry. If no entry matches, SelectedItem becomes null and the selection is
        /// cleared. A null factory leaves the selection as it is.
        /// </summary>
        public void SetItemBaseFactory(ISessionItemBaseFactory factory)
        {
            var ModuleCollection = ActiveBaseModulesCombo.Items.OfType<ISessionItemBaseFactory>().ToList();

            if (ModuleCollection != null && factory != null)
            {
                var newSelectedItem = ModuleCollection.Where(it => it.Name.Equals(factory.Name)).FirstOrDefault();
                ActiveBaseModulesCombo.SelectedItem = newSelectedItem;          
            }
        }
        #endregion

        /// <summary>
        /// Reads and writes the combo box's editable Text, not its selected item.
        /// </summary>
        public string BaseFile
        {
            get
            {
                return this.BaseFileName.Text;
            }
            set
            {
                this.BaseFileName.Text = value;
            }
        }

        /// <summary>
        /// Stores aspect ratio choice 1 under HiResAspectRatio; write failures are ignored.
        /// </summary>
        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("HiResAspectRatio", 1);
                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }

        /// <summary>
        /// Stores aspect ratio choice 2 under HiResAspectRatio; write failures are ignored.
        /// </summary>
        private void radioButton2_Checked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("HiResAspectRatio", 2);
                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }

        /// <summary>
        /// Stores 0 for the resolution choice, then resets the sources of the video service looked
        /// up by name. If that service is not registered, only the registry is written.
        /// </summary>
        private void radioButton3_Checked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("UseHires", 0);

                    IVideoService videoService = BaseSessionManager.Core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;
                    if (videoService != null)
                    {
                        videoService.ResetVideoSources();
                    }
                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }

        /// <summary>
        /// Stores 1 under UseHiRes, the name the constructor reads back, then resets the video
        /// sources in the same way as radioButton3.
        /// </summary>
        private void radioButton4_Checked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("UseHiRes", 1);

                    IVideoService videoService = BaseSessionManager.Core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;
                    if (videoService != null)
                    {
                        videoService.ResetVideoSources();
                    }
                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }

        /// <summary>
        /// Stores 1 under PatientlessSnapshots, which the constructor reads back to restore the
        /// checkbox.
        /// </summary>
        private void checkboxAllowPatientlessSnaps_Checked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("PatientlessSnapshots", 1);

                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }

        /// <summary>
        /// Stores 0 under PatientlessSnapshots, so the next construction leaves the checkbox
        /// unchecked.
        /// </summary>
        private void checkboxAllowPatientlessSnaps_Unchecked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("PatientlessSnapshots", 0);
                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }
        /// <summary>
        /// Reports the content of the selected ComboBoxItem and returns without calling the
        /// delegate when nothing is selected. It requires a combo with at least one item whose
        /// items are ComboBoxItem instances, or the cast or GetItemAt(0) throws.
        /// </summary>
        private void BaseFileName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(UpdateBaseFileName != null)
            {
                ComboBoxItem item = (ComboBoxItem)(sender as ComboBox).SelectedItem;
                string str = (sender as ComboBox).Items.GetItemAt(0).ToString();
                if (item != null)
                {
                    str = item.Content.ToString();
                }
                else
                {
                    return;
                }
                
                UpdateBaseFileName(str);
            }
        }
        /// <summary>
        /// Runs on every key release, so the delegate receives each intermediate edit of the typed
        /// text. Like the selection handler, it needs at least one item for GetItemAt(0).
        /// </summary>
        private void BaseFileName_KeyUp(object sender, KeyEventArgs e)
        {
            if (UpdateBaseFileName != null)
            {
                ComboBox item = (sender as ComboBox);
                string str = (sender as ComboBox).Items.GetItemAt(0).ToString();
                if (item != null)
                {
                    str = item.Text;
                    UpdateBaseFileName(str);
                }
            }
        }

        /// <summary>
        /// Stores 1 under AutoSaveHiRes, restored by the constructor.
        /// </summary>
        private void checkboxAutoSaveHiRes_Checked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("AutoSaveHiRes", 1);

                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }
        /// <summary>
        /// Stores 0 under AutoSaveHiRes.
        /// </summary>
        private void checkboxAutoSaveHiRes_Unchecked(object sender, RoutedEventArgs e)
        {
            QuickRegistry qrRegistry = new QuickRegistry();

            if (qrRegistry.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try
                {
                    qrRegistry.SetValue("AutoSaveHiRes", 0);
                }
                catch (Exception ex) { /* Do nothing */ }
            }
        }

        /// <summary>
        /// Unlike the registry-backed options, this one is pushed straight to the session manager
        /// service; nothing happens if that service is absent.
        /// </summary>
        private void checkboxOneImageSerie_Unchecked(object sender, RoutedEventArgs e)
        {
            ISessionManager sessionManager = BaseSessionManager.Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            if (sessionManager != null)
            {
                sessionManager.SingleImagePerSeries = false;
            }
        }
        /// <summary>
        /// Turns SingleImagePerSeries on in the session manager service, if it is registered.
        /// </summary>
        private void checkboxOneImageSerie_Checked(object sender, RoutedEventArgs e)
        {
            ISessionManager sessionManager = BaseSessionManager.Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
            if (sessionManager != null)
            {
                sessionManager.SingleImagePerSeries = true;
            }
        }

        /// <summary>
        /// A checkbox label may already be in any supported language. So each label is first mapped
        /// back to a fixed English tag, then replaced with the current-culture translation. The
        /// checkbox is also unchecked and disabled when its assembly is missing. The foreach casts
        /// every child to CheckBox, so DecoratorsPanel must hold only checkboxes.
        /// </summary>
        void UpdatePanel(object sender, DependencyPropertyChangedEventArgs e)
        {
        
            foreach (CheckBox checkbox in DecoratorsPanel.Children)
            {
                var str = string.Empty;
                if (checkbox != null)
                {
                    str = FindCheckboxByCulture((string)checkbox.Content);

                    // These fixed tags are the only values FindCheckboxByCulture returns besides
                    // the empty string; other decorator labels are left untouched.
                    if (str == "Associated Text")
                    {
                        checkbox.Content = GetLocalizedString("Associated_Text");
                        if (!System.IO.File.Exists("Modules\\CapSure2.AssociatedTextDecorator.dll"))
                        {
                            checkbox.IsChecked = false;
                            checkbox.IsEnabled = false;
                        }
                    }
                    
                    if (str == "Associated Audio")
                    {
                        checkbox.Content = GetLocalizedString("Associated_Audio");
                        if (!System.IO.File.Exists("Modules\\Capsure2.AssociatedAudio.dll"))
                        {
                            checkbox.IsChecked = false;
                            checkbox.IsEnabled = false; 
                        }
                    }
                }
            }

            // Requires the auto-save checkbox's Content to be a TextBlock, or the cast throws.
            TextBlock txtBox = (TextBlock)this.checkboxAutoSaveHiRes.Content;
            txtBox.Text = GetLocalizedString("Automatically_save_HD_snapshots");
            txtBox.TextWrapping = TextWrapping.Wrap;
     
        }

        /// <summary>
        /// Resolves a key under CapSure2:Translations for the current culture; any exception yields
        /// an empty string.
        /// </summary>
        private string GetLocalizedString(string strName)
        {
            string formatInfo = "";
            try
            {
                LocExtension loc = new LocExtension("CapSure2:Translations:" + strName);
                loc.ResolveLocalizedValue(out formatInfo);
            }
            catch
            {
                formatInfo = "";
            }

            return formatInfo;
        }

        /// <summary>
        /// Looks for the culture in which the label matches a translation. For each supported
        /// language (first column of SupportedLanguages), it resolves both decorator translations
        /// in that culture and compares them with inStr. It stops at the first language with a
        /// match, returning "Associated Text" or "Associated Audio", or returns an empty string
        /// when no language matches. Audio is compared after text, so if both translations equal
        /// inStr in one culture, "Associated Audio" wins.
        /// </summary>
        private string FindCheckboxByCulture(string inStr)
        {
            string returnVal = string.Empty;

            for (int i = 0; i < WindowLanguageTemplate.SupportedLanguages.GetLength(0); i++)
            {
                // CreateSpecificCulture turns a neutral name into a specific culture, so resource
                // lookup gets a full culture.
                CultureInfo culture = CultureInfo.CreateSpecificCulture(WindowLanguageTemplate.SupportedLanguages[i, 0]);

                var formatInfo = string.Empty;
                try
                {
                    LocExtension loc = new LocExtension("CapSure2:Translations:Associated_Text");
                    loc.ResolveLocalizedValue(out formatInfo, culture);
                }
                catch
                {
                    formatInfo = "";
                }

                if (formatInfo == inStr)
                {
                    returnVal = "Associated Text";
                }

                try
                {
                    LocExtension loc = new LocExtension("CapSure2:Translations:Associated_Audio");
                    loc.ResolveLocalizedValue(out formatInfo, culture);
                }
                catch
                {
                    formatInfo = "";
                }

                if (formatInfo == inStr)
                {
                    returnVal = "Associated Audio";
                }

                if (returnVal != string.Empty)
                {
                    break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Asks the session manager service to save its settings and does nothing if the service is
        /// not registered. The registry-backed options were already written by their own handlers.
        /// </summary>
        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            ISessionManager sessionManager = BaseSessionManager.Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;

            if (sessionManager != null)
            {
                sessionManager.SaveSettings();
            }
            
        }
    }
}
