/*
 * Code-behind for the DICOM settings panel. Nearly every control handler writes its value straight
 * into the shared DicomPanelViewModel.Instance, and Save & Exit calls SaveSettings to store what
 * was gathered. Port, retry and interval boxes are parsed on each keystroke: values that are out
 * of range or can't be parsed are replaced with a fixed fallback rather than rejected. Name boxes
 * trim characters that aren't allowed. The PACS mode radio buttons set one mode flag each and
 * enable or disable the station and network groups. When IsNotVistA is false, the panel hides the
 * query/retrieve, PACS-type and HL7 controls and forces the PACS-only mode.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for DicomConfig.xaml
    /// </summary>
    public partial class DicomConfig : System.Windows.Controls.UserControl
    {

        public DicomConfig()
        {
            this.InitializeComponent();
            // TLS stays disabled until chkModifySettings unlocks the settings through the password
            // prompt.
            chkUseTLS.IsEnabled = false;
            // setting max length for the textboxes of AE and station and institute name
            txtStationName.MaxLength = 16;
            // The limits of 16 and 64 characters are the DICOM value lengths for Station Name (SH)
            // and Institution Name (LO).
            txtInstitution.MaxLength = 64;
            UploadSlider.Value = Convert.ToDouble(DicomPanelViewModel.Instance.UploadSpeed);

            // With IsNotVistA false, the query/retrieve fields, the PACS type group and the HL7
            // option are hidden, so their handlers get no input from the user.
            if (DicomPanelViewModel.Instance.IsNotVistA == false)
            {
                lblQRAet.Visibility = Visibility.Hidden;
                txtQRAet.Visibility = Visibility.Hidden;
                lblQRIP.Visibility = Visibility.Hidden;
                txtQRIP.Visibility = Visibility.Hidden;
                lblQRPort.Visibility = Visibility.Hidden;
                txtQRPort.Visibility = Visibility.Hidden;
                lblQREcho.Visibility = Visibility.Hidden;
                btnQREcho.Visibility = Visibility.Hidden;
                grbxPACSType.Visibility = Visibility.Hidden;
                chkUseHL7.Visibility = Visibility.Hidden;
            }
        }

        private void chkModifySettings(object sender, RoutedEventArgs e)
        {
            SettingsPasswordPrompt w = new SettingsPasswordPrompt();

            // Settings unlock only when the prompt returns true and the Norrotro.dat file is
            // absent from CapSurePath; otherwise the box is forced back to unchecked.
            if (w.ShowDialog() == true)
            {
                enableCheck.IsChecked = (System.IO.File.Exists(DicomPanelViewModel.Instance.CapSurePath + "Norrotro.dat") == false);
            }
            else
            {
                enableCheck.IsChecked = false;
            }
            // TLS is enabled only while the unlock box ends up checked, whichever branch ran
            // above.
            chkUseTLS.IsEnabled = enableCheck.IsChecked == true;
        }

        private void setBorder(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The storage commitment option is hidden before the early return below, so it is also
            // hidden on a change to invisible.
            if (CapSure2.Dicom.DicomPanelViewModel.Instance.IsNotVistA == false 
                || CapSure2.Dicom.DicomPanelViewModel.Instance.NoPACSMode == true)
            {
                enableStorageCmmtWithStorageAET.Visibility = Visibility.Hidden;
            }
            // When the control becomes invisible, the border is left as it was.
            if (e.Property.Name == "IsVisible" && (bool)e.NewValue == false) return;

            // A 10-unit border appears only in a PACS mode while ConnectionToPACS is false, which
            // marks an unconnected PACS; in No PACS mode or when connected, the border is 0.
            if (CapSure2.Dicom.DicomPanelViewModel.Instance.NoPACSMode == true)
            {
                this.configBorder.BorderThickness = new Thickness(0);
            }
            else
            {
                if (CapSure2.Dicom.DicomPanelViewModel.Instance.ConnectionToPACS == true)
                {
                    this.configBorder.BorderThickness = new Thickness(0);
                }
                else
                {
                    this.configBorder.BorderThickness = new Thickness(10);
                }
            }
        }

        private void enableCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            chkUseTLS.IsEnabled = false;
        }

        private void HL7Port_TextChanged(object sender, TextChangedEventArgs e)
        {
            string HL7Port = txtHL7Port.Text;
            try
            {
                // Int32.Parse accepts surrounding whitespace and a sign, so " +104 " gives 104.
                // "70000", "0" and "-5" fail the range test, and "" or "abc" throw; all of these
                // store 0.
                int iPort = Int32.Parse(HL7Port);
                if ((iPort > 0) && (iPort <= 65535))
                {
                    DicomPanelViewModel.Instance.HL7Port = iPort;
                }
                else
                {
                    // Invalid Port range
                    DicomPanelViewModel.Instance.HL7Port = 0;
                }
            }
            catch (Exception)
            {
                DicomPanelViewModel.Instance.HL7Port = 0;
            }
        }

        private void MPPSPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            string MPPSPort = txtMPPSPort.Text;
            try
            {
                // The same rule as the HL7 port: only 1 through 65535 is stored, and anything
                // else, including text that can't be parsed, becomes 0.
                int iPort = Int32.Parse(MPPSPort);
                if ((iPort > 0) && (iPort <= 65535))
                {
                    DicomPanelViewModel.Instance.MppsPort = iPort;
                }
                else
                {
                    // Invalid Port range
                    DicomPanelViewModel.Instance.MppsPort = 0;
                }
            }
            catch (Exception)
            {
                DicomPanelViewModel.Instance.MppsPort = 0;
            }
        }

        private void StoragePort_TextChanged(object sender, TextChangedEventArgs e)
        {
            string StoragePort = txtStoragePort.Text;
            try
            {
                // Only 1 through 65535 is stored; any other value, or text that can't be parsed,
                // stores 0 as the storage port.
                int iPort = Int32.Parse(StoragePort);
                if ((iPort > 0) && (iPort <= 65535))
                {
                    DicomPanelViewModel.Instance.StoragePort = iPort;
                }
                else
                {
                    // Invalid Port range
                    DicomPanelViewModel.Instance.StoragePort = 0;
                }
            }
            catch (Exception)
            {
                DicomPanelViewModel.Instance.StoragePort = 0;
            }
        }

        private void MWLPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            string MWLPort = txtMWLPort.Text;
            try
            {
                // The worklist port follows the same rule: 1 to 65535 is kept, and anything else
                // becomes 0.
                int iPort = Int32.Parse(MWLPort);
                if ((iPort > 0) && (iPort <= 65535))
                {
                    DicomPanelViewModel.Instance.MwlPort = iPort;
                }
                else
                {
                    // Invalid Port range
                    DicomPanelViewModel.Instance.MwlPort = 0;
                }
            }
            catch (Exception)
            {
                DicomPanelViewModel.Instance.MwlPort = 0;
            }
        }

        private void LocalPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            string LocalPort = txtLocalPort.Text;
            try
            {
                // The local listening port follows the same rule: 1 to 65535 is kept, and anything
                // else becomes 0.
                int iPort = Int32.Parse(LocalPort);
                if ((iPort > 0) && (iPort <= 65535))
                {
                    DicomPanelViewModel.Instance.LocalPort = iPort;
                }
                else
                {
                    // Invalid Port range
                    DicomPanelViewModel.Instance.LocalPort = 0;
                }
            }
            catch (Exception)
            {
                DicomPanelViewModel.Instance.LocalPort = 0;
            }
        }

        private void QRPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            string QRPort = txtQRPort.Text;
            try
            {
                // The query/retrieve port follows the same rule: 1 to 65535 is kept, and anything
                // else becomes 0.
                int iPort = Int32.Parse(QRPort);
                if ((iPort > 0) && (iPort <= 65535))
                {
                    DicomPanelViewModel.Instance.QRPort = iPort;
                }
                else
                {
                    // Invalid Port range
                    DicomPanelViewModel.Instance.QRPort = 0;
                }
            }
            catch (Exception)
            {
                DicomPanelViewModel.Instance.QRPort = 0;
            }
        }

        private void NumberOfRetries_TextChanged(object sender, TextChangedEventArgs e)
        {
            string Retries;
            Retries = txtAutoRetryTimes.Text;

            try
            {
                // A negative count and text that can't be parsed both store 0 retries; "3" stores
                // 3, and no upper limit is applied.
                int Numofretries = Int32.Parse(Retries);
                if (Numofretries < 0)
                {
                    CapSure2.Dicom.DicomPanelViewModel.Instance.NumberOfRetrials = 0;
                    return;
                }

                else
                {
                    CapSure2.Dicom.DicomPanelViewModel.Instance.NumberOfRetrials = Numofretries;
                }

            }
            catch (Exception)
            {
                CapSure2.Dicom.DicomPanelViewModel.Instance.NumberOfRetrials = 0;
            }

        }

        private void RetryIntervals_TextChanged(object sender, TextChangedEventArgs e)
        {
            string RetryInterval;
            RetryInterval = txtIntervals.Text;

            try
            {
                // The value is clamped into [MINIMUM_INTERVAL, MAXIMUM_INTERVAL]: below the
                // minimum stores the minimum, and above the maximum stores the maximum. Text that
                // can't be parsed, including an empty box, also stores the minimum.
                int Retries = Int32.Parse(RetryInterval);
                if (Retries < CapSure2.Dicom.DicomPanelViewModel.Instance.MINIMUM_INTERVAL)
                {
                    CapSure2.Dicom.DicomPanelViewModel.Instance.RetryIntervals = CapSure2.Dicom.DicomPanelViewModel.Instance.MINIMUM_INTERVAL;
                    return;
                }
                else if (Retries > CapSure2.Dicom.DicomPanelViewModel.Instance.MAXIMUM_INTERVAL)
                {
                    CapSure2.Dicom.DicomPanelViewModel.Instance.RetryIntervals = CapSure2.Dicom.DicomPanelViewModel.Instance.MAXIMUM_INTERVAL;
                }
                else
                {
                    CapSure2.Dicom.DicomPanelViewModel.Instance.RetryIntervals = Retries;
                }

            }

            catch (Exception)
            {
                CapSure2.Dicom.DicomPanelViewModel.Instance.RetryIntervals = CapSure2.Dicom.DicomPanelViewModel.Instance.MINIMUM_INTERVAL;
            }

        }

        private void txtStationName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only letters, digits, space, hyphen, U+00A1 and U+00BF to U+00FF are allowed. When
            // the whole text fails, the last character is cut, and setting Text raises this
            // handler again. Cutting therefore repeats until the text matches or is empty: "AB#"
            // becomes "AB", while "A#B" becomes "A#" and then "A".
            if (this.txtStationName.Text.Length > 0 &&
                !Regex.IsMatch(this.txtStationName.Text, @"^[a-zA-Z0-9 \-\u00A1\u00BF-\u00FF]+$"))
            {
                this.txtStationName.Text = this.txtStationName.Text.Substring(0, this.txtStationName.Text.Length - 1);
                // Moves the caret to the end so that typing continues after the trimmed text.
                this.txtStationName.CaretIndex = this.txtStationName.Text.Length;
            }

            return;
        }

        private void txtInstitution_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.txtInstitution.Text.Length > 0 &&
                !Regex.IsMatch(this.txtInstitution.Text, @"^[a-zA-Z0-9 \-\u00A1\u00BF-\u00FF]+$"))
            {
                // Same allowed set and same repeated trimming from the end as the station name;
                // for example, pasting "X%Y" leaves "X".
                this.txtInstitution.Text = this.txtInstitution.Text.Substring(0, this.txtInstitution.Text.Length - 1);
                this.txtInstitution.CaretIndex = this.txtInstitution.Text.Length;
            }

            return;
        }

        private void rbNoPACS_Checked(object sender, RoutedEventArgs e)
        {
            // If IsNotVistA is false, No PACS cannot stay selected and the choice jumps to PACS
            // only. The station and network groups are then left as PACS only sets them.
            if (!DicomPanelViewModel.Instance.IsNotVistA)
            {
                rbNonCapSureCloud.IsChecked = true;
                return;
            }
            else
            {
                DicomPanelViewModel.Instance.NoPACSMode = true;
            }
            grpStatic.IsEnabled = false;
            grpIpConfig.IsEnabled = false;
        }

        private void rbNoPACS_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.NoPACSMode = false;
        }

        private void rbCapSureCloud_Checked(object sender, RoutedEventArgs e)
        {
            // With IsNotVistA false, the cloud mode is refused: the selection moves to PACS only
            // and WebServicesMode is not set, yet the groups below are still enabled.
            if (!DicomPanelViewModel.Instance.IsNotVistA)
            {
                rbNonCapSureCloud.IsChecked = true;
            }
            else
            {
                DicomPanelViewModel.Instance.WebServicesMode = true;
            }

            grpStatic.IsEnabled = true;
            grpIpConfig.IsEnabled = true;
        }

        private void rbCapSureCloud_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clearing on Unchecked keeps each mode flag tied to its radio button, so a switch
            // leaves only the newly checked mode set.
            DicomPanelViewModel.Instance.WebServicesMode = false;
        }

        private void rbNonCapSureCloud_Checked(object sender, RoutedEventArgs e)
        {
            // PACS-only mode enables the station and network groups, which No PACS mode disables.
            DicomPanelViewModel.Instance.PACSOnlyMode = true;

            grpStatic.IsEnabled = true;
            grpIpConfig.IsEnabled = true;
        }

        private void rbNonCapSureCloud_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.PACSOnlyMode = false;
        }

        private void chkUseHL7_Checked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.HL7Mode = true;
        }

        private void chkUseHL7_Unchecked(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.HL7Mode = false;
        }

        private void UploadSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds half to even, so a slider value of 2.5 stores 2 and 3.5
            // stores 4.
            DicomPanelViewModel.Instance.UploadSpeed = Convert.ToInt32(e.NewValue);
        }

        private void btnSaveExit_Click(object sender, RoutedEventArgs e)
        {
            // The handlers above have already written each value into the view model; this call is
            // where they are saved.
            DicomPanelViewModel.Instance.SaveSettings();
        }
    }
}
