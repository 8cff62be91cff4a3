/*
 * Settings panel that maps each workflow check box onto a visibility flag of the shared
 * DicomPanelViewModel singleton and lets the user pick a vitals device, a language and a colour
 * theme. On construction it fills the language list, reads the stored vitals device from the
 * current user's registry and selects the matching combo entry. Selection changes are passed to
 * the view model's user interface object or to the vitals tab's device combo. Each time the
 * control becomes visible it re-syncs the language and colour combos to the active skin before the
 * language handler is first attached, so that first sync does not hide the workflow window.
 */
using System;
using System.Xaml;
using System.Security.Principal;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Serialization;
using CapSure2.Core;
using CapSure2.Core.UserInterface.Skin;
using CapSure2.Core.WelchAllynService;
using WPFLocalizeExtension.Extensions;
using WPFLocalizeExtension.Engine;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for DicomUserSetup.xaml
    /// </summary>
    public partial class DicomUserSetup : UserControl
    {
        #region Constructor
        /// <summary>
        /// Default construcutor
        /// </summary>
        public DicomUserSetup()
        {
            InitializeComponent();
            // Cleared before the handler is attached, so this reset is not copied to the vitals
            // tab; the handler is attached before the registry read, so the stored device is
            // copied there.
            this.vitalsCombo.SelectedIndex = -1;
            this.vitalsCombo.SelectionChanged += new SelectionChangedEventHandler(this.vitalsCombo_SelectionChanged);
            this.PopulateValsFromRegistry();
            InitializeLanguageCombobox();
            InitializeThemeCombobox();
        }
        #endregion



        /// <summary>
        /// Opens the registry path one key at a time, and each open must succeed. If any key is
        /// missing the device stays NONE, and a missing or non-integer value is caught and also
        /// falls back to NONE. In every case the result is passed to SetSelectedVitalsDevice.
        /// </summary>
        private void PopulateValsFromRegistry()
        {
            CapSure2.Core.QuickRegistry quickRegistry = new CapSure2.Core.QuickRegistry();
            CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice vitalsDevice = CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice.NONE;
            if (quickRegistry.OpenKey("HKEY_CURRENT_USER", "Software", false) && quickRegistry.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false) && quickRegistry.OpenKeyFromCurrentKey("VitalSignsConfig", false))
            {
                try
                {
                    //Get the vitals device type
                    vitalsDevice = (CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice)(int)(object)quickRegistry.GetValue("VitalsDevice");
                }
                catch
                {
                    vitalsDevice = CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice.NONE;
                }
            }
            SetSelectedVitalsDevice(this.vitalsCombo, vitalsDevice);
        }

        /// <summary>
        /// Lets SetSelectedVitalsDevice run itself again on the combo's dispatcher thread.
        /// </summary>
        private delegate void SetSelectedVitalsDeviceDelegate(ComboBox control, CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev);

        /// <summary>
        /// On the UI thread it selects the first item whose text equals the device's display string
        /// and leaves the selection as is when none matches, so -1 from the constructor stays. On
        /// any other thread it re-invokes itself through Dispatcher.Invoke and waits for it.
        /// </summary>
        private void SetSelectedVitalsDevice(ComboBox control, CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev)
        {
            if (control.Dispatcher.CheckAccess())
            {
                ComboBoxItem item = null;
                // Every item must be a ComboBoxItem, or the foreach cast throws.
                foreach (ComboBoxItem i in control.Items)
                {
                    string itemtext = i.Content.ToString();
                    if (itemtext == VitalsDevice2String(dev)) { item = i; break; }
                }
                if (item != null) control.SelectedItem = item;
            }
            else
            {
                SetSelectedVitalsDeviceDelegate method = new SetSelectedVitalsDeviceDelegate(SetSelectedVitalsDevice);
                control = (ComboBox)control.Dispatcher.Invoke(method, new object[] { control, dev });
            }
        }

        /// <summary>
        /// NONE and any value not listed here map to the localized manual-entry text, and the
        /// wireless device maps to a fixed untranslated name. If localization fails, the result is
        /// an empty string and only an item with empty content would match.
        /// </summary>
        private string VitalsDevice2String(CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev)
        {
            string result = GetLocalizedString("Manual_Entry");
            if (dev == CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice.NONE) result = GetLocalizedString("Manual_Entry");
            else if (dev == CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice.WELCH_WIRELESS_SPOT_PAM) result = "Welch Allyn";
            return result;
        }



        #region Handle Check Box Events
        /// <summary>
        /// Each check box pair sets one workflow step flag to Visible when checked and Collapsed
        /// when unchecked.
        /// </summary>
        private void ckPatientSelection_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFPatientSelection = Visibility.Visible;
        }

        private void ckPatientSelection_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFPatientSelection = Visibility.Collapsed;
        }

        private void ckWorklistSelection_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFWorklistSelection = Visibility.Visible;
        }

        private void ckWorklistSelection_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFWorklistSelection = Visibility.Collapsed;
        }

        private void ckVitalSigns_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFVitalSigns = Visibility.Visible;
        }

        private void ckVitalSigns_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFVitalSigns = Visibility.Collapsed;
        }

        private void ckImaging_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFImaging = Visibility.Visible;
        }

        private void ckImaging_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFImaging = Visibility.Collapsed;
        }

        private void ckEKG_Checked(object sender, RoutedEventArgs e)
        {
           DicomPanelViewModel.Instance.WFEKG = Visibility.Visible;
        }

        private void ckEKG_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFEKG = Visibility.Collapsed;
        }

        private void ckStethoscope_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFStethoscope = Visibility.Visible;
        }

        private void ckStethoscope_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFStethoscope = Visibility.Collapsed;
        }

        private void ckDictation_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFDictation = Visibility.Visible;
        }

        private void ckDictation_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFDictation = Visibility.Collapsed;
        }

        private void ckSOAPReport_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFSOAPReport = Visibility.Visible;
        }

        private void ckSOAPReport_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFSOAPReport = Visibility.Collapsed;
        }

        private void ckGenerateReport_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFGenerateReport = Visibility.Visible;
        }

        private void ckGenerateReport_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WFGenerateReport = Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Copies the index rather than the item, so both combos must list their devices in the
        /// same order.
        /// </summary>
        private void vitalsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DicomPanelViewModel.Instance.vitalsTab.cmbDevice.SelectedIndex = this.vitalsCombo.SelectedIndex;
        }


        #region Language Settings Methods

        /// <summary>
        /// SupportedLanguages is a two-column array: column 0 holds the internal name and column 1
        /// the visible name, so three rows give three items. An exception is swallowed and leaves
        /// the list partly filled.
        /// </summary>
        private void InitializeLanguageCombobox()
        {
            try
            {
                languageCombo.Items.Clear();

                for (int i = 0; i < WindowLanguageTemplate.SupportedLanguages.GetLength(0); i++)
                {
                    WindowLanguageTemplate handle = new WindowLanguageTemplate();
                    handle.InternalName = WindowLanguageTemplate.SupportedLanguages[i, 0];
                    handle.VisibleName = WindowLanguageTemplate.SupportedLanguages[i, 1];

                    languageCombo.Items.Add(handle);
                }
            }
            catch (System.Exception)
            {
            }

        }
        /// <summary>
        /// Passes the change on when a user interface object exists, then always hides the workflow
        /// window and gives activation and focus back to its owner.
        /// </summary>
        private void languageCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ( DicomPanelViewModel.Instance.UserInterface != null )
            {
                DicomPanelViewModel.Instance.UserInterface.LanguageComboChanged(sender);
            }
            DicomPanelViewModel.Instance.wfWin.Hide();
            DicomPanelViewModel.Instance.wfWin.Owner.Activate();
            DicomPanelViewModel.Instance.wfWin.Owner.Focus();
        }
        #endregion

        #region Window Skin Methods

        /// <summary>
        /// Unlike the language combo, this handler is attached at construction, so UpdateCombos
        /// changing the colour index also calls ThemeComboChanged.
        /// </summary>
        private void InitializeThemeCombobox()
        {
            colorCombo.SelectionChanged += new SelectionChangedEventHandler(this.colorCombo_SelectionChanged);
        }
        private void colorCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DicomPanelViewModel.Instance.UserInterface != null)
            {
                DicomPanelViewModel.Instance.UserInterface.ThemeComboChanged(sender);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Get the value from the localization engine by passing in a string name and it returns a localized string value
        /// <param name="strName">The registered localized tag name in the localization engine</param>
        /// </summary>
        private string GetLocalizedString(string strName)
        {
            string translation = "";
            try
            {
                // WPFLocalizeExtension resolves the key in assembly:dictionary:key form, so
                // "Manual_Entry" looks up CapSure2:Translations:Manual_Entry.
                LocExtension locExt = new LocExtension("CapSure2:Translations:" + strName);
                locExt.ResolveLocalizedValue(out translation);
            }
            catch
            {
                // Any resolution failure yields an empty string instead of throwing.
                translation = "";
            }

            return translation;
        }

        #endregion Private methods
        #region Combobox finder
        /// <summary>
        /// Runs on both showing and hiding; only showing re-syncs the combos. The language handler
        /// is attached once, after the first sync, because attaching it earlier would let that sync
        /// hide the workflow window.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                UpdateCombos();
            }
            if (!initialized)
            {
                languageCombo.SelectionChanged += new SelectionChangedEventHandler(this.languageCombo_SelectionChanged);
                initialized = true;
            }
            if (DicomPanelViewModel.Instance.ECGManagerLoaded)
            {
                ckEKG.Visibility = Visibility.Visible;
            }
            else
            {
                // Unchecking before collapsing raises the Unchecked handler if the box was
                // checked, so the ECG step flag is cleared and not left on while its box is
                // hidden.
                ckEKG.IsChecked = false;
                ckEKG.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Set on the first visibility change so the language handler is attached only once.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Selects the first language item whose visible name equals the active skin's language and
        /// the first colour item whose name equals the active style. A name that is not found
        /// selects index 0; for example, an active language in the third row gives index 2.
        /// UserInterface and ActiveSkin must not be null here.
        /// </summary>
        public void UpdateCombos()
        {
            // Update the name
            string visibleName = DicomPanelViewModel.Instance.UserInterface.ActiveSkin.ActiveLanguage.VisibleName;
            int index = 0;

            for (int i = 0; i < languageCombo.Items.Count; i++)
            {
                WindowLanguageTemplate handle = (WindowLanguageTemplate)languageCombo.Items[i];
                if (handle.VisibleName.Equals(visibleName))
                {
                    index = i;
                    break;
                }
            }
            // Once the language handler is attached, a different index raises
            // languageCombo_SelectionChanged and hides the workflow window; the same index raises
            // nothing.
            languageCombo.SelectedIndex = index;

            // Update the Colour
            string colorName = DicomPanelViewModel.Instance.UserInterface.ActiveSkin.ActiveStyle.Name;
            int colorIndex = 0;

            for (int i = 0; i < colorCombo.Items.Count; i++)
            {
                // Every colour item must be a WindowColorTemplate, or the cast throws.
                WindowColorTemplate handle2 = (WindowColorTemplate)colorCombo.Items[i];
                if (handle2.Name.Equals(colorName))
                {
                    colorIndex = i;
                    break;
                }
            }
            colorCombo.SelectedIndex = colorIndex;
        }
        #endregion
        /// <summary>
        /// Switches the workflow window's visibility flag on the view model, Visible when checked
        /// and Collapsed when unchecked.
        /// </summary>
        private void ckShowWorkflowWindow_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WorkflowWindowVisibilty = Visibility.Visible;
        }

        private void ckShowWorkflowWindow_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WorkflowWindowVisibilty = Visibility.Collapsed;
        }

        /// <summary>
        /// Only asks the view model to save its settings; this handler does not close or hide
        /// anything itself.
        /// </summary>
        private void btnSaveExit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.SaveSettings();
        }
    }
}
