/*
 * Personal info step that caps the contact fields at 255 characters and starts both the blood type
 * and the Rh choices at unknown. The Rh group is disabled while blood type is unknown. Pasting
 * replaces a box's whole text with clipboard text stripped of three characters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for WF_NewPatientPersonalInfo.xaml
    /// </summary>
    public partial class WF_NewPatientPersonalInfo : UserControl
    {
        public WF_NewPatientPersonalInfo()
        {
            InitializeComponent();

            txtAddress1.MaxLength = 255;
            txtAddress2.MaxLength = 255;
            txtCity.MaxLength = 255;
            txtState.MaxLength = 255;
            txtZip.MaxLength = 255;
            txtCountry.MaxLength = 255;
            txtEmail.MaxLength = 255;
            txtPhoneNumber.MaxLength = 255;

            rBtnBloodTypeUnknown.IsChecked = true;
            rBtnRhUnknown.IsChecked = true;
        }

        private void BloodTypeClicked(object sender, RoutedEventArgs e)
        {
            // Any other blood type button, or unknown left unchecked, falls through and re-enables
            // the Rh group.
            if (sender == rBtnBloodTypeUnknown)
            {
                if (rBtnBloodTypeUnknown.IsChecked == true && rBtnBloodTypeUnknown.IsChecked != null)
                {
                    gbxRh.IsEnabled = false;
                    return;
                }
            }

            gbxRh.IsEnabled = true;
        }

        private void Can_Execute_Paste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true; // the paste runs through Paste_PreviewExecuted
            e.Handled = true;
        }

        private void Paste_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            string text = Clipboard.GetText();
            // The clipboard text replaces the box's content, and MaxLength does not cut it.
            tb.Text = text.Replace("Œ", "").Replace("œ", "").Replace("Ÿ", "");
            e.Handled = true;
        }
    }
}
