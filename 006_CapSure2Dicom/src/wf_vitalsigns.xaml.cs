/*
 * Implements a WPF user control for entering vital signs (blood pressure, temperature, SpO2,
 * pulse, plus height, weight and respirations), where the user chooses for each measurement
 * between a device source and manual entry. On construction it seeds default choices in the
 * current user's registry the first time the config key has to be created, then loads the stored
 * choices into the radio buttons and check boxes; SaveValsToRegistry writes them back. The public
 * get/set helpers marshal to the control's dispatcher thread when called from another thread, so
 * background code can read and write the controls. The per-measurement GetXManualEnteredData
 * methods build localized text lines from manually typed values, and GetAllManualEnteredVitalsData
 * joins them only when the device combo box is set to manual entry. Lock and show/hide flags are
 * kept here and reflected in the captions of their buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;

using Microsoft.Win32;

using NLog;

using CapSure2.Core;
using CapSure2.Core.WelchAllynService;
using CapSure2.Core.WelchAllynService.BaseClasses;

namespace CapSure2.Dicom
{
	/// <summary>
	/// Interaction logic for WF_VitalSigns.xaml
	/// </summary>
	public partial class WF_VitalSigns : UserControl
    {
        /// <summary>
        /// Delegate signatures matching the public accessors below, so each accessor can hand
        /// itself to Dispatcher.Invoke and run again on the control's own thread.
        /// </summary>
        public delegate CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice GetSelectedVitalsDeviceDelegate(ComboBox control);
        public delegate void SetSelectedVitalsDeviceDelegate(ComboBox control, CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev);
        public delegate bool GetRadioButtonIsCheckedDelegate(RadioButton control);
        public delegate void SetRadioButtonIsCheckedDelegate(RadioButton control, bool isChecked);
        public delegate void SetRadioButtonIsEnabledDelegate(RadioButton control, bool isEnabled);
        public delegate string GetTextBoxTextDelegate(TextBox control);
        public delegate void SetTextBoxTextDelegate(TextBox control, string txt);
        public delegate void SetTextBoxEnabledDelegate(TextBox control, bool enabled);
        public delegate void SetCheckBoxDelegate(CheckBox control, bool val);

        /// <summary>
        /// Degree sign, prefixed to the two temperature unit captions and inserted before F or C in
        /// the temperature text line.
        /// </summary>
        string degreeSym = string.Format("{0}", (char)176);
        private WPFLocalizeExtension.Extensions.LocExtension _locName;
        /// <summary>
        /// Lock flag reported by AreVitalsValuesLocked; SetLockedValuesState is the only place that
        /// changes it, and it updates the lock button at the same time.
        /// </summary>
        private bool _lockValues;
        /// <summary>
        /// Holds the button background captured at construction, so unlocking can restore it after
        /// the red locked look.
        /// </summary>
        private Brush _lockButtonDefaultBackground;
        /// <summary>
        /// Show flag; starts true and is set back to true each time the control becomes visible.
        /// </summary>
        private bool _showValues = true;
        private CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice vitalsDevice;

        #region public constructors.

        /// <summary>
        /// constructor
        /// </summary>
        public WF_VitalSigns()
        {
            // Must run first, because every later step reads or writes the named controls declared
            // in the XAML.
            InitializeComponent();
            _locName = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Vital_Signs");
            // Captured before any lock state is applied, so it holds the unlocked appearance.
            this._lockButtonDefaultBackground = this.btnLockValues.Background;
            
            // Starts unlocked, which also sets the lock button's caption and background.
            this.SetLockedValuesState(false);

            // Creating the key before reading lets PopulateValsFromRegistry find it; on a first
            // run this also writes the defaults that the next call then reads back into the
            // controls.
            this.CreateRegistryValues();
            this.PopulateValsFromRegistry();

            this.btnLockValues.Content = GetLocalizedString("Lock_Values");
            // Prefixes the degree sign to the unit captions taken from the XAML, so this may run
            // only once per instance or the sign is repeated.
            this.rbTempF.Content = degreeSym + this.rbTempF.Content;
            this.rbTempC.Content = degreeSym + this.rbTempC.Content;

        }
        #endregion
        
        /// <summary>
        /// Makes sure the vital-signs config key exists under HKEY_CURRENT_USER\Software and writes
        /// default values only when this call had to create that key; an existing key keeps
        /// whatever values it holds.
        /// </summary>
        private void CreateRegistryValues()
        {
            QuickRegistry reg = new QuickRegistry();
            // Stays false when the config key already exists, so choices saved earlier are not
            // overwritten by defaults.
            bool bRegSecureToInsert = false;
            if (reg.OpenKey("HKEY_CURRENT_USER", "Software", true))
            {
                bool bFoundPortKey = false;
                // Opens the vendor subkey for writing, or creates it when it is missing; the
                // config key is only looked for if this succeeds.
                if (reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", true))
                {
                    bFoundPortKey = true;
                }
                else
                {
                    bFoundPortKey = reg.CreateKey("HKEY_CURRENT_USER", "Software\\LANLEDEX GROUP,LLC");
                }
                if (bFoundPortKey)
                {
                    // An existing config key means defaults were written on an earlier run, so
                    // nothing is inserted.
                    if (reg.OpenKeyFromCurrentKey("VitalSignsConfig", true))
                    {
                        bRegSecureToInsert = false;
                    }
                    else
                       if (reg.CreateKey("HKEY_CURRENT_USER", "Software\\LANLEDEX GROUP,LLC\\VitalSignsConfig"))
                    {
                        bRegSecureToInsert = true;
                    }
                }
            }

            if (bRegSecureToInsert==true)
            {

                // Any exception while writing is swallowed; values written before the failure
                // remain in the registry.
                try
                {
                    reg.SetValue("BPFromDevice", "False");
                    reg.SetValue("TempFromDevice", "False");
                    // Fahrenheit is the default only for the en-US UI culture; every other culture
                    // starts with Celsius.
                    if (CultureInfo.CurrentUICulture.Name == "en-US")
                    {
                        reg.SetValue("TempF", "True"); 
                    }
                    else
                    {
                        reg.SetValue("TempF", "False"); 
                    }
                    // All four measurements start as manual entry and unchecked.
                    reg.SetValue("Spo2FromDevice", "False");
                    reg.SetValue("PulseFromDevice", "False");
                    reg.SetValue("BPEnabled", "False");
                    reg.SetValue("TempEnabled", "False");
                    reg.SetValue("Spo2Enabled", "False");
                    reg.SetValue("PulseEnabled", "False");
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Reads the stored choices and applies them to the radio buttons and check boxes; keys are
        /// opened read-only and never created here.
        /// </summary>
        private void PopulateValsFromRegistry()
        {
            QuickRegistry reg = new QuickRegistry();
            Boolean bSecureToRead = false;
            // Each key is opened only if its parent opened, so a missing key at any level leaves
            // bSecureToRead false and the defaults below are applied.
            if (reg.OpenKey("HKEY_CURRENT_USER", "Software", false))
                if (reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false))
                    if (reg.OpenKeyFromCurrentKey("VitalSignsConfig", false))
                        bSecureToRead = true;

            // Defaults used when the key is missing or a read fails: manual entry for every
            // measurement, Celsius, and nothing checked.
            bool bBPDevice = false, bTempDevice = false, bTempF=false, bSpO2Device = false, bPulseDevice = false;
            bool bBPActive = false, bTempActive = false, bSpO2Active = false, bPulseActive = false;
            if (bSecureToRead)
            {
                try
                {

                    // Values are stored as "True"/"False" strings; a missing value comes back as
                    // null, which Convert.ToBoolean turns into false, while a non-boolean string
                    // throws and the empty catch then leaves that flag and every one read after it
                    // at its default.
                    bTempF = Convert.ToBoolean((string)reg.GetValue("TempF"));
                    bBPDevice = Convert.ToBoolean((string)reg.GetValue("BPFromDevice"));
                    bTempDevice = Convert.ToBoolean((string)reg.GetValue("TempFromDevice"));
                    bSpO2Device = Convert.ToBoolean((string)reg.GetValue("Spo2FromDevice"));
                    bPulseDevice = Convert.ToBoolean((string)reg.GetValue("PulseFromDevice"));

                    bBPActive = Convert.ToBoolean((string)reg.GetValue("BPEnabled"));
                    bTempActive = Convert.ToBoolean((string)reg.GetValue("TempEnabled"));
                    bSpO2Active = Convert.ToBoolean((string)reg.GetValue("Spo2Enabled"));
                    bPulseActive = Convert.ToBoolean((string)reg.GetValue("PulseEnabled"));


                }
                catch
                {
                }
            }
            
            // Checks one button of each device/manual pair and unchecks the other, so the controls
            // always show a single source per measurement.
            SetRadioButtonGroup(this.rbBPFromDevice, this.rbBPManualEntry, bBPDevice);
            SetRadioButtonGroup(this.rbTempFromDevice, this.rbTempManualEntry, bTempDevice);
            SetRadioButtonGroup(this.rbSpO2FromDevice, this.rbSpo2ManualEntry, bSpO2Device);
            SetRadioButtonGroup(this.rbPulseFromDevice, this.rbPulseManualEntry, bPulseDevice);
            // For the unit pair, true selects Fahrenheit and false Celsius.
            SetRadioButtonGroup(this.rbTempF, this.rbTempC, bTempF);

            // Check boxes mark which measurements are included at all.
            SetCheckBox(this.cbBloodPressure, bBPActive);
            SetCheckBox(this.cbTemperature, bTempActive);
            SetCheckBox(this.cbSpO2Level, bSpO2Active);
            SetCheckBox(this.cbPulseRate, bPulseActive);
        }

        /// <summary>
        /// Persists the current choices; unlike CreateRegistryValues it writes both when the config
        /// key already existed and when it was just created.
        /// </summary>
        public void SaveValsToRegistry()
        {
            QuickRegistry reg = new QuickRegistry();
            // Becomes true only when the config key could be opened for writing or created, so a
            // failure at any level skips all writes.
            bool bRegSecureToInsert = false;
            if (reg.OpenKey("HKEY_CURRENT_USER", "Software", true))
            {
                bool bFoundPortKey = false;
                if (reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", true))
                {
                    bFoundPortKey = true;
                }
                else
                {
                    bFoundPortKey = reg.CreateKey("HKEY_CURRENT_USER", "Software\\LANLEDEX GROUP,LLC");
                }
                if (bFoundPortKey)
                {
                    if (reg.OpenKeyFromCurrentKey("VitalSignsConfig", true))
                    {
                        bRegSecureToInsert = true;
                    }
                    else
                        bRegSecureToInsert = reg.CreateKey("HKEY_CURRENT_USER", "Software\\LANLEDEX GROUP,LLC\\VitalSignsConfig");
                        
                }
            }

            if (bRegSecureToInsert)
            {
                // Reads the device through the thread-aware getter and stores it as the enum's
                // integer value rather than as a string.
                CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice p = GetSelectedVitalsDevice(cmbDevice);
                reg.SetValue("VitalsDevice", Convert.ToInt32(p));
                // Booleans are saved via ToString, giving "True" or "False", the same form
                // PopulateValsFromRegistry parses back.
                reg.SetValue("BPFromDevice", GetRadioButtonIsChecked(rbBPFromDevice).ToString());
                reg.SetValue("TempFromDevice", GetRadioButtonIsChecked(rbTempFromDevice).ToString());
                reg.SetValue("TempF", GetRadioButtonIsChecked(rbTempF).ToString());
                reg.SetValue("Spo2FromDevice", GetRadioButtonIsChecked(rbSpO2FromDevice).ToString());
                reg.SetValue("PulseFromDevice", GetRadioButtonIsChecked(rbPulseFromDevice).ToString());
                reg.SetValue("BPEnabled", GetCheckBoxValue(cbBloodPressure).ToString());
                reg.SetValue("TempEnabled", GetCheckBoxValue(cbTemperature).ToString());
                reg.SetValue("Spo2Enabled", GetCheckBoxValue(cbSpO2Level).ToString());
                reg.SetValue("PulseEnabled", GetCheckBoxValue(cbPulseRate).ToString());
            }
        }
        /// <summary>
        /// Maps a combo box caption to the device enum; any caption other than the two fixed device
        /// names, including the localized manual-entry text, gives ManualEntry.
        /// </summary>
        private CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice String2VitalsDevice(string sDev)
        {
            CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev = VitalsDevice.ManualEntry;

            if (sDev == "Criticare")
                dev = VitalsDevice.Criticare;
            else if (sDev == "Welch Allyn")
                dev = VitalsDevice.WelchAllyn;
            else
                dev = VitalsDevice.ManualEntry;

            return dev;
        }
        /// <summary>
        /// Inverse of String2VitalsDevice: the two device values map to their fixed captions,
        /// manual entry to its localized text, which is also the result for any other value.
        /// </summary>
        private string VitalsDevice2String(CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev)
        {
            string strDev = GetLocalizedString("Manual_Entry");

            if (dev == VitalsDevice.ManualEntry)
                strDev = GetLocalizedString("Manual_Entry");
            else if (dev == VitalsDevice.Criticare)
                strDev = "Criticare";
            else if (dev == VitalsDevice.WelchAllyn)
                strDev = "Welch Allyn";
            return strDev;
        }
        /// <summary>
        /// Get selected vitals device
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice GetSelectedVitalsDevice(ComboBox control)
        {
            CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice picFrom = VitalsDevice.ManualEntry;

            // When called off the UI thread, runs this same method synchronously on the combo
            // box's dispatcher and returns its result.
            if (!control.Dispatcher.CheckAccess())
            {
                GetSelectedVitalsDeviceDelegate d = new GetSelectedVitalsDeviceDelegate(GetSelectedVitalsDevice);
                return (CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice)control.Dispatcher.Invoke(d, control);
            }
            else
            {
                // Takes the caption of the selected item and maps it through String2VitalsDevice,
                // so the item texts in the XAML must match the names compared there.
                string sDev = (string)(control.SelectedValue as ComboBoxItem).Content;

                picFrom = String2VitalsDevice(sDev);

                return picFrom;
            }

        }

        /// <summary>
        /// Set selected vitals device
        /// </summary>
        /// <param name="control"></param>
        /// <param name="dev"></param>
        public void SetSelectedVitalsDevice(ComboBox control, CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev)
        {
            // Same marshalling as the getter: off the UI thread the call is re-issued through the
            // dispatcher and waits for it.
            if (!control.Dispatcher.CheckAccess())
            {
                SetSelectedVitalsDeviceDelegate d = new SetSelectedVitalsDeviceDelegate(SetSelectedVitalsDevice);
                control.Dispatcher.Invoke(d, control, dev);
            }
            else
            {
                ComboBoxItem cbiChoice = null;
                // Looks for the item whose caption equals the device's caption; if none matches,
                // the current selection is left as it is.
                foreach (ComboBoxItem cbi in control.Items)
                {
                    string cbDev = cbi.Content.ToString();
                    if (cbDev == VitalsDevice2String(dev))
                    {
                        cbiChoice = cbi;
                        break;
                    }
                }
                if (cbiChoice != null)
                {
                    control.SelectedItem = cbiChoice;
                }
            }
        }
        /// <summary>
        /// Sets a two-button group from one flag, e.g. false checks the secondary (manual or
        /// Celsius) button and unchecks the primary one.
        /// </summary>
        private void SetRadioButtonGroup(RadioButton rbPrimary, RadioButton rbSecondary, bool bPrimarySelected)
        {

            SetRadioButtonIsChecked(rbPrimary, bPrimarySelected);
            SetRadioButtonIsChecked(rbSecondary, !bPrimarySelected);

        }

        /// <summary>
        /// Clear button control click event handler method.
        /// Clears out any values entered in the vital signs controls.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearValues_Click(object sender, RoutedEventArgs e)
        {
            this.ClearVitalsValues(false);
        }

        /// <summary>
        /// Lock button control click event handler method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLockValues_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleLockValuesState();
        }

        /// <summary>
        /// Switching a measurement's source clears its value boxes, so a value typed for one source
        /// is not carried over to the other.
        /// </summary>
        private void rbBPFromDevice_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtBPSystolic, "");
            this.SetTextBoxText(txtBPDiastolic, "");
        }

        private void rbBPManualEntry_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtBPSystolic, "");
            this.SetTextBoxText(txtBPDiastolic, "");
        }

        /// <summary>
        /// Clears the temperature box and sets whether the unit buttons can be changed, depending
        /// on the value selected in the device combo box.
        /// </summary>
        private void rbTempFromDevice_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtTempValue, "");

            if (cmbDevice.SelectedValue == (object)"Criticare")
            {
                this.SetRadioButtonIsEnabled(rbTempF, false);
                this.SetRadioButtonIsEnabled(rbTempC, false);
            }
            else
            {
                this.SetRadioButtonIsEnabled(rbTempF, true);
                this.SetRadioButtonIsEnabled(rbTempC, true);
            }
        }

        /// <summary>
        /// Manual temperature entry always lets the user pick the unit.
        /// </summary>
        private void rbTempManualEntry_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtTempValue, "");
            this.SetRadioButtonIsEnabled(rbTempF, true);
            this.SetRadioButtonIsEnabled(rbTempC, true);
        }

        private void rbSpO2FromDevice_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtSpO2Value, "");
        }

        private void rbSpo2ManualEntry_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtSpO2Value, "");
        }

        private void rbPulseFromDevice_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtPulseValue, "");
        }

        private void rbPulseManualEntry_Checked(object sender, RoutedEventArgs e)
        {
            this.SetTextBoxText(txtPulseValue, "");
        }

        /// <summary>
        /// Clear any values entered
        /// </summary>
        public void ClearVitalsValues(bool clearLock)
        {
            //disable the lock
            if (clearLock) SetLockedValuesState(false);

            // Empties the measurement boxes; height and weight below are refilled from the shared
            // view model rather than blanked.
            this.SetTextBoxText(txtBPSystolic, "");
            this.SetTextBoxText(txtBPDiastolic, "");
            this.SetTextBoxText(txtTempValue, "");
            this.SetTextBoxText(txtSpO2Value, "");
            this.SetTextBoxText(txtPulseValue, "");

            // Height comes from the new-patient data in the shared view model; null, empty or "0"
            // shows as a blank box, while e.g. "172" is shown as is.
            if (string.IsNullOrEmpty(DicomPanelViewModel.Instance.NewPatientHeight)
                || DicomPanelViewModel.Instance.NewPatientHeight == "0")
            {
                this.SetTextBoxText(txtHeight, "");
            }
            else
            {
                this.SetTextBoxText(txtHeight, DicomPanelViewModel.Instance.NewPatientHeight);
            }

            // Weight follows the same rule as height: null, empty or "0" leaves the box blank.
            if (string.IsNullOrEmpty(DicomPanelViewModel.Instance.NewPatientWeight)
                || DicomPanelViewModel.Instance.NewPatientWeight == "0")
            {
                this.SetTextBoxText(txtWeight, "");
            }
            else
            {
                this.SetTextBoxText(txtWeight, DicomPanelViewModel.Instance.NewPatientWeight);
            }

            // Respirations have no stored source and are always cleared.
            this.SetTextBoxText(txtRespirations, "");
        }

        /// <summary>
        /// Determine if the vital signs control is locked.
        /// When the values are locked the user cannot change
        /// any of the displayed values.
        /// </summary>
        /// <returns></returns>
        public bool AreVitalsValuesLocked()
        {
            return this._lockValues;
        }

        /// <summary>
        /// Set the lock state for the vital signs control.
        /// </summary>
        /// <param name="lockValues"></param>
        private void SetLockedValuesState(bool lockValues)
        {
            // The button follows the flag: red with the unlock caption when locked, the captured
            // default background with the lock caption when not.
            this._lockValues = lockValues;

            if (_lockValues)
            {
                this.btnLockValues.Background = Brushes.Red;
                this.btnLockValues.Content = GetLocalizedString("Unlock_Values");
            }
            else
            {
                this.btnLockValues.Background = _lockButtonDefaultBackground;
                this.btnLockValues.Content = GetLocalizedString("Lock_Values");
            }
        }

        /// <summary>
        /// Toggle the lock state for the vital signs control.
        /// </summary>
        private void ToggleLockValuesState()
        {
            // Flips the flag through SetLockedValuesState so the button appearance changes with
            // it.
            if (this._lockValues)
            {
                this.SetLockedValuesState(false);
            }
            else
            {
                this.SetLockedValuesState(true);
            }
        }

        /// <summary>
        /// Set the show vital signs state for the vital signs control
        /// </summary>
        /// <param name="showValues"></param>
        private void SetShowValuesState(bool showValues)
        {
            // Updates the flag and the show/hide button caption; the caption names the action the
            // next click will take, e.g. while showing it reads as hide.
            _showValues = showValues;
            if (_showValues)
            {
                this.btnShowValues.Content = GetLocalizedString("Hide_Values");
            }
            else
            {
                this.btnShowValues.Content = GetLocalizedString("Show_Values");
            }
        }

        /// <summary>
        /// Return will true if the vital signs should be shown or false if they
        /// should not be shown.
        /// </summary>
        /// <returns></returns>
        public bool ShowVitalSigns()
        {
            // Returns the same flag as the ShowValues property.
            return ShowValues;
        }

        /// <summary>
        /// Properties for ShowVitals
        /// </summary>
        public bool ShowValues
        {
            // Setting the property changes only the flag, not the show/hide button caption that
            // SetShowValuesState maintains.
            set { _showValues = value; }
            get { return _showValues; }
        }

        /// <summary>
        /// Reconfigures the source choices for the picked device caption; captions other than the
        /// two compared below change nothing.
        /// </summary>
        private void cmbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox ctl = (ComboBox)sender;
            ComboBoxItem item = (ComboBoxItem)ctl.SelectedItem;
            string selection = item.Content.ToString();

            // For this device every source button is enabled, device source is checked for all
            // four measurements, and all four are marked for inclusion.
            if (selection == "Welch Allyn")
            {
                this.SetRadioButtonIsEnabled(rbTempF, true);
                this.SetRadioButtonIsEnabled(rbTempC, true);

                this.SetRadioButtonIsEnabled(rbBPFromDevice, true);
                this.SetRadioButtonIsEnabled(rbBPManualEntry, true);
                this.SetRadioButtonIsEnabled(rbTempFromDevice, true);
                this.SetRadioButtonIsEnabled(rbTempManualEntry, true);
                this.SetRadioButtonIsEnabled(rbSpO2FromDevice, true);
                this.SetRadioButtonIsEnabled(rbSpo2ManualEntry, true);
                this.SetRadioButtonIsEnabled(rbPulseFromDevice, true);
                this.SetRadioButtonIsEnabled(rbPulseManualEntry, true);

                this.SetRadioButtonIsChecked(rbBPFromDevice, true);
                this.SetRadioButtonIsChecked(rbTempFromDevice, true);
                this.SetRadioButtonIsChecked(rbSpO2FromDevice, true);
                this.SetRadioButtonIsChecked(rbPulseFromDevice, true);

                this.SetCheckBox(this.cbBloodPressure, true);
                this.SetCheckBox(this.cbTemperature, true);
                this.SetCheckBox(this.cbSpO2Level, true);
                this.SetCheckBox(this.cbPulseRate, true);

            }
            else if (selection == GetLocalizedString("Manual_Entry"))
            {
                // With manual entry the source buttons are disabled so the source cannot be
                // switched away from manual.
                this.SetRadioButtonIsEnabled(rbBPFromDevice, false);
                this.SetRadioButtonIsEnabled(rbBPManualEntry, false);
                this.SetRadioButtonIsEnabled(rbTempFromDevice, false);
                this.SetRadioButtonIsEnabled(rbTempManualEntry, false);
                this.SetRadioButtonIsEnabled(rbSpO2FromDevice, false);
                this.SetRadioButtonIsEnabled(rbSpo2ManualEntry, false);
                this.SetRadioButtonIsEnabled(rbPulseFromDevice, false);
                this.SetRadioButtonIsEnabled(rbPulseManualEntry, false);

                // Forces manual entry for all four measurements; the inclusion check boxes are
                // left as they were.
                this.SetRadioButtonIsChecked(rbBPManualEntry, true);
                this.SetRadioButtonIsChecked(rbTempManualEntry, true);
                this.SetRadioButtonIsChecked(rbSpo2ManualEntry, true);
                this.SetRadioButtonIsChecked(rbPulseManualEntry, true);

            }
        }

        /// <summary>
        /// Get if radio button is checked
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public bool GetRadioButtonIsChecked(RadioButton control)
        {
            bool bChecked = false;

            // Off the UI thread, re-invokes itself synchronously through the dispatcher and
            // returns that result.
            if (!control.Dispatcher.CheckAccess())
            {
                GetRadioButtonIsCheckedDelegate d = new GetRadioButtonIsCheckedDelegate(GetRadioButtonIsChecked);
                return (bool)control.Dispatcher.Invoke(d, control);
            }
            else
            {
                // An indeterminate (null) state counts as unchecked.
                bChecked = control.IsChecked ?? false;
            }

            return bChecked;
        }

        /// <summary>
        /// Set if radio button is checked
        /// </summary>
        /// <param name="control"></param>
        /// <param name="isChecked"></param>
        public void SetRadioButtonIsChecked(RadioButton control, bool isChecked)
        {
            // Same marshalling pattern as the getters; the assignment happens only on the
            // control's own thread.
            if (!control.Dispatcher.CheckAccess())
            {
                SetRadioButtonIsCheckedDelegate d = new SetRadioButtonIsCheckedDelegate(SetRadioButtonIsChecked);
                control.Dispatcher.Invoke(d, control, isChecked);
            }
            else
            {
                control.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Set if radio button is enabled
        /// </summary>
        /// <param name="control"></param>
        /// <param name="isEnabled"></param>
        public void SetRadioButtonIsEnabled(RadioButton control, bool isEnabled)
        {
            // Marshals to the UI thread when needed, then sets IsEnabled directly.
            if (!control.Dispatcher.CheckAccess())
            {
                SetRadioButtonIsEnabledDelegate d = new SetRadioButtonIsEnabledDelegate(SetRadioButtonIsEnabled);
                control.Dispatcher.Invoke(d, control, isEnabled);
            }
            else
            {
                control.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Get text of textbox
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public string GetTextBoxText(TextBox control)
        {
            string msg = "";

            // Off the UI thread the text is read through the dispatcher and returned; otherwise it
            // is read directly.
            if (!control.Dispatcher.CheckAccess())
            {
                GetTextBoxTextDelegate d = new GetTextBoxTextDelegate(GetTextBoxText);
                return (string)control.Dispatcher.Invoke(d, control);
            }
            else
            {
                msg = control.Text;
            }

            return msg;
        }

        /// <summary>
        /// Set text of textbox
        /// </summary>
        /// <param name="control"></param>
        /// <param name="txt"></param>
        public void SetTextBoxText(TextBox control, string txt)
        {
            // Marshals to the UI thread when needed so background callers can fill or clear the
            // box.
            if (!control.Dispatcher.CheckAccess())
            {
                SetTextBoxTextDelegate d = new SetTextBoxTextDelegate(SetTextBoxText);
                control.Dispatcher.Invoke(d, control, txt);
            }
            else
            {
                control.Text = txt;
            }
        }

        /// <summary>
        /// Set textbox enabled/disabled state
        /// </summary>
        /// <param name="control"></param>
        /// <param name="enabled"></param>
        public void SetTextBoxEnabled(TextBox control, bool enabled)
        {
            // Marshals to the UI thread when needed, then enables or disables the box.
            if (!control.Dispatcher.CheckAccess())
            {
                SetTextBoxEnabledDelegate d = new SetTextBoxEnabledDelegate(SetTextBoxEnabled);
                control.Dispatcher.Invoke(d, control, enabled);
            }
            else
            {
                control.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Get if checkbox is checked
        /// </summary>
        /// <param name="cb"></param>
        /// <returns></returns>
        public bool GetCheckBoxValue(CheckBox cb)
        {
            // Unlike the other accessors this always goes through Dispatcher.Invoke, which runs
            // the lambda directly when the caller is already on the UI thread.
            object obj = cb.Dispatcher.Invoke((Func<bool>)(() => cb.IsChecked.Value));
            return (bool)obj;
        }

        /// <summary>
        /// Set checkbox state
        /// </summary>
        /// <param name="control"></param>
        /// <param name="val"></param>
        public void SetCheckBox(CheckBox control, bool val)
        {
            // Marshals to the UI thread when needed, then sets the checked state.
            if (!control.Dispatcher.CheckAccess())
            {
                SetCheckBoxDelegate d = new SetCheckBoxDelegate(SetCheckBox);
                control.Dispatcher.Invoke(d, control, val);
            }
            else
            {
                control.IsChecked = val;
            }
        }

        /// <summary>
        /// Method returns a string representation of the manual entered blood pressure data
        /// </summary>
        /// <returns></returns>
        public string GetBPManualEnteredData()
        {
            // Returns one line only when blood pressure is checked, manual entry is selected and
            // both boxes are non-blank after trimming, e.g. "120" and "80" give "<BP label>:
            // 120/80 (<manual label>)" plus a newline; otherwise an empty string.
            string strBP = "";

            if (GetCheckBoxValue(cbBloodPressure))
            {
                if (GetRadioButtonIsChecked(rbBPManualEntry))
                {
                    string sys = GetTextBoxText(txtBPSystolic).Trim();
                    string dia = GetTextBoxText(txtBPDiastolic).Trim();
                    if ((sys != "") && (dia != ""))
                    {
                        // Labels are resolved from the translation resources on each call, so they
                        // follow the current UI language.
                        var loc_bp = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Blood_Pressure");
                        string bp;
                        loc_bp.ResolveLocalizedValue<string>(out bp);
                        var loc_manual_entry = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Manual_Entry");
                        string manual_entry;
                        loc_manual_entry.ResolveLocalizedValue<string>(out manual_entry);
                        strBP += bp + ": " + sys + "/" + dia + " (" + manual_entry + ")\n";
                    }
                }
            }
            return strBP;
        }

        /// <summary>
        /// Method returns a string representation of the manual entered temperature data
        /// </summary>
        /// <returns></returns>
        public string GetTempManualEnteredData()
        {
            // Produces a line such as "<label>: 98.6 °F (<manual label>)" plus a newline when
            // temperature is checked, manual entry is selected and the trimmed box is not empty.
            string strTemp = "";

            if (GetCheckBoxValue(cbTemperature))
            {
                if (GetRadioButtonIsChecked(rbTempManualEntry))
                {
                    string val = GetTextBoxText(txtTempValue).Trim();
                    if (val != "")
                    {
                        var loc_temperature = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Temperature");
                        string temperature;
                        loc_temperature.ResolveLocalizedValue<string>(out temperature);
                        var loc_manual_entry = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Manual_Entry");
                        string manual_entry;
                        loc_manual_entry.ResolveLocalizedValue<string>(out manual_entry);
                        strTemp += temperature + ": " + val + " ";
                        // The unit comes from the F/C radio button, not from the number typed.
                        if (GetRadioButtonIsChecked(rbTempF))
                            strTemp += this.degreeSym + "F";
                        else
                            strTemp += this.degreeSym + "C";
                        strTemp += " (" + manual_entry + ")\n";
                    }
                }
            }

            return strTemp;
        }

        /// <summary>
        /// Method returns a string representation of the manual entered SpO2 data
        /// </summary>
        /// <returns></returns>
        public string GetSpO2ManualEnteredData()
        {
            string strSpo2 = "";
            // The manual label is resolved before any check, even when no line is produced.
            var loc_manual_entry = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Manual_Entry");
            string manual_entry;
            loc_manual_entry.ResolveLocalizedValue<string>(out manual_entry);

            if (GetCheckBoxValue(cbSpO2Level))
            {
                if (GetRadioButtonIsChecked(rbSpo2ManualEntry))
                {
                    string val = GetTextBoxText(txtSpO2Value).Trim();
                    if (val != "")
                    {
                        var loc_SpO2_level = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Sp02_Level");
                        string SpO2_level;
                        loc_SpO2_level.ResolveLocalizedValue<string>(out SpO2_level);
                        // For example "97" gives "<label>: 97% (<manual label>)" followed by a
                        // newline.
                        strSpo2 += SpO2_level + ": " + val + "% (" + manual_entry + ")\n";
                    }
                }
            }

            return strSpo2;
        }

        /// <summary>
        /// Method returns a string representation of the manual entered pulse rate data
        /// </summary>
        /// <returns></returns>
        public string GetPulseRateManualEnteredData()
        {
            // Produces "<label>: <value> (<manual label>)" plus a newline when pulse is checked,
            // manual entry is selected and the trimmed box is not empty.
            string strPulse = "";

            if (GetCheckBoxValue(cbPulseRate))
            {
                if (GetRadioButtonIsChecked(rbPulseManualEntry))
                {
                    string val = GetTextBoxText(txtPulseValue).Trim();
                    if (val != "")
                    {
                        var loc_pulse_rate = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Pulse_Rate");
                        string pulse_rate;
                        loc_pulse_rate.ResolveLocalizedValue<string>(out pulse_rate);
                        var loc_manual_entry = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Manual_Entry");
                        string manual_entry;
                        loc_manual_entry.ResolveLocalizedValue<string>(out manual_entry);
                        strPulse += pulse_rate + ": " + val + " (" + manual_entry + ")\n";
                    }
                }
            }

            return strPulse;
        }

        /// <summary>
        /// Method returns a string representation of all the manual entered data
        /// </summary>
        /// <returns></returns>
        public string GetAllManualEnteredVitalsData()
        {
            string strVitStats = "";

            // Only when the combo box shows manual entry are the four lines joined, in the order
            // BP, temperature, SpO2, pulse; any device choice returns an empty string, and height,
            // weight and respirations are never included.
            if (GetSelectedVitalsDevice(cmbDevice) == CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice.ManualEntry)
            {
                strVitStats += GetBPManualEnteredData();
                strVitStats += GetTempManualEnteredData();
                strVitStats += GetSpO2ManualEnteredData();
                strVitStats += GetPulseRateManualEnteredData();
            }
            return strVitStats;
        }


        private string GetLocalizedString(string strName)
        {
            // Resolves a key under the translations prefix; any exception gives an empty string,
            // which the captions and caption comparisons then use.
            string strLocalized = "";
            try
            {
                var loc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:" + strName);
                loc.ResolveLocalizedValue<string>(out strLocalized);
            }
            catch
            {
                strLocalized = "";
            }

            return strLocalized;
        }

        private void btnHideValues_Click(object sender, RoutedEventArgs e)
        {
            // Flips the show flag and the button caption together through SetShowValuesState.
            this.ToggleShowValuesState();
        }

        public void ToggleShowValuesState()
        {
            if (_showValues)
            {
                this.SetShowValuesState(false);
            }
            else
            {
                this.SetShowValuesState(true);
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible resets the show flag to true through the property, which leaves the
            // button caption unchanged.
            if ((bool)e.NewValue)
            {
                ShowValues = true;
            }
        }

        private void txtBPSystolic_LostFocus(object sender, RoutedEventArgs e)
        {
            // Blood pressure is checked on focus loss only when both boxes have text, so clearing
            // either one unchecks it; there is no trimming here, so a space counts as text.
            cbBloodPressure.IsChecked = txtBPSystolic.Text != String.Empty && txtBPDiastolic.Text != String.Empty;
        }

        private void txtBPDiastolic_LostFocus(object sender, RoutedEventArgs e)
        {
            cbBloodPressure.IsChecked = txtBPSystolic.Text != String.Empty && txtBPDiastolic.Text != String.Empty;
        }

        private void txtTempValue_LostFocus(object sender, RoutedEventArgs e)
        {
            // The temperature check box follows whether its box has any text when focus leaves it.
            cbTemperature.IsChecked = txtTempValue.Text != String.Empty;
        }

        private void txtSpO2Value_LostFocus(object sender, RoutedEventArgs e)
        {
            // The SpO2 check box follows whether its box has any text when focus leaves it.
            cbSpO2Level.IsChecked = txtSpO2Value.Text != String.Empty;
        }

        private void txtPulseValue_LostFocus(object sender, RoutedEventArgs e)
        {
            // The pulse check box follows whether its box has any text when focus leaves it.
            cbPulseRate.IsChecked = txtPulseValue.Text != String.Empty;
        }

        private void txtBPSystolic_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyDown fires before the key changes the text, so the first key pressed in an empty
            // box switches the pair to manual entry while later keys in a filled box leave the
            // source alone.
            if (!(bool)rbBPManualEntry.IsChecked)
            {
                if (txtBPSystolic.Text.Length == 0)
                {
                    rbBPManualEntry.IsChecked = true;
                }
            }
        }

        private void txtBPDiastolic_KeyDown(object sender, KeyEventArgs e)
        {
            // Same rule for the diastolic box, switching the shared blood-pressure pair to manual
            // entry.
            if (!(bool)rbBPManualEntry.IsChecked)
            {
                if (txtBPDiastolic.Text.Length == 0)
                {
                    rbBPManualEntry.IsChecked = true;
                }
            }
        }

        private void txtTempValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Typing into the empty temperature box switches its pair to manual entry.
            if (!(bool)rbTempManualEntry.IsChecked)
            {
                if (txtTempValue.Text.Length == 0)
                {
                    rbTempManualEntry.IsChecked = true;
                }
            }
        }

        private void txtSpO2Value_KeyDown(object sender, KeyEventArgs e)
        {
            // Typing into the empty SpO2 box switches its pair to manual entry.
            if (!(bool)rbSpo2ManualEntry.IsChecked)
            {
                if (txtSpO2Value.Text.Length == 0)
                {
                    rbSpo2ManualEntry.IsChecked = true;
                }
            }
        }

        private void txtPulseValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Typing into the empty pulse box switches its pair to manual entry.
            if (!(bool)rbPulseManualEntry.IsChecked)
            {
                if (txtPulseValue.Text.Length == 0)
                {
                    rbPulseManualEntry.IsChecked = true;
                }
            }
        }
    }
}
