/*
 * Patient identity step. The constructor caps field lengths and sets the required boxes to white.
 * Pasting replaces a box's whole text with clipboard text stripped of three characters. Each
 * visibility change repaints the three required boxes from the shared view model's error flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for WF_NewPatientInfo.xaml
    /// </summary>
    public partial class WF_NewPatientInfo : UserControl
    {
        public WF_NewPatientInfo()
        {
            InitializeComponent();
            this.Focus();

            // Birth dates later than the moment this control was built cannot be picked.
            dobDateTimePicker.DisplayDateEnd = DateTime.Now;

            txtLastName.Background = Brushes.White;
            txtFirstName.Background = Brushes.White;
            txtPatientID.Background = Brushes.White;

            // MaxLength limits typed input only, so text set through Text in the paste handler is
            // not cut to these lengths.
            txtFirstName.MaxLength = 64;
            txtLastName.MaxLength = 64;
            txtPatientID.MaxLength = 64;
            txtOtherPatientID.MaxLength = 255;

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
            // The clipboard text replaces the box's content rather than being inserted at the
            // caret.
            tb.Text = text.Replace("Œ", "").Replace("œ", "").Replace("Ÿ", "");
            e.Handled = true;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only empty required boxes turn pink, and a box filled since stays pink until the
            // flag is clear, when all three are reset to white.
            if (DicomPanelViewModel.Instance.WFNewPatientError)
            {
                if (string.IsNullOrEmpty(txtFirstName.Text))
                    txtFirstName.Background = Brushes.LightPink;

                if (string.IsNullOrEmpty(txtPatientID.Text))
                {
                    txtPatientID.Background = Brushes.LightPink;
                }

                if (string.IsNullOrEmpty(txtLastName.Text))
                {
                    txtLastName.Background = Brushes.LightPink;
                }
            }
            else
            {
                txtFirstName.Background = Brushes.White;
                txtPatientID.Background = Brushes.White;
                txtLastName.Background = Brushes.White;
            }
        }
    }
}
