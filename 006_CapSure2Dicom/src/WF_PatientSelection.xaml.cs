/*
 * Code-behind for a patient search panel that checks name and ID input and passes searches and
 * clears to the DicomPanelViewModel singleton. A search runs only when one of the view model's
 * last-name, first-name or ID values is non-empty; otherwise all three boxes turn pink and an
 * error message appears. Typing in any box removes that highlight, and each TextChanged handler
 * drops trailing characters until the text matches the allowed pattern. Pasted text is cleaned
 * separately by the paste command handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.Text.RegularExpressions;


namespace CapSure2.Dicom
{
    public partial class WF_PatientSelection : System.Windows.Controls.UserControl
    {
        public WF_PatientSelection()
        {
            InitializeComponent();
            // The no-find label takes the grid's background so that it blends into the grid.
            patNoFind.Background = patientDataGrid.Background;
        }


        /// <summary>
        /// Paste is replaced: CanExecute is true and the paste itself is handled in PreviewExecuted, so the
        /// TextBox never runs its own paste. The whole field is overwritten with the clipboard text
        /// minus Œ, œ and Ÿ. Those three lie outside the allowed ranges used by the TextChanged
        /// checks.
        /// </summary>
        private void Can_Execute_Paste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true; // the paste runs through Paste_PreviewExecuted
            e.Handled = true;
        }

        private void Paste_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TextBox tbInput = (TextBox)sender;
            String clipBoard = System.Windows.Clipboard.GetText();
            tbInput.Text = clipBoard.Replace("Œ", "").Replace("œ", "").Replace("Ÿ", "");
            e.Handled = true; // mark the event as handled, so TextBox's native Paste handler is not called.
        }


        /// <summary>
        /// Hidden, rather than Collapsed, keeps the label's layout space while it is empty.
        /// </summary>
        private void patNoFind_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (patNoFind.Text == string.Empty)
                patNoFind.Visibility = Visibility.Hidden;

            else
                patNoFind.Visibility = Visibility.Visible;
        }



        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // The view model clears its own data first; the rest only resets the error highlight.
            DicomPanelViewModel.Instance.PatientClearCmd.Execute(null);

            txtPSLastName.Background = Brushes.White;
            txtPSFirstName.Background = Brushes.White;
            txtPSPatientID.Background = Brushes.White;
            txtErrormessage.Visibility = Visibility.Hidden;


        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The check reads the view model's values, not the text boxes. A null value is not
            // equal to string.Empty, so it counts as filled.
            if (DicomPanelViewModel.Instance.WFNewPatientLastName != string.Empty ||
              DicomPanelViewModel.Instance.WFNewPatientFirstName != string.Empty ||
              DicomPanelViewModel.Instance.WFNewPatientID != string.Empty)
            {
                DicomPanelViewModel.Instance.PatientSearch(null);
            }
            else
            {
                txtPSLastName.Background = Brushes.Pink;
                txtPSFirstName.Background = Brushes.Pink;
                txtPSPatientID.Background = Brushes.Pink;
                txtErrormessage.Visibility = Visibility.Visible;

            }
        }

        private void txtPSLastName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Empty text skips both the highlight reset and the validation, so clearing a box
            // leaves any pink error state in place.
            if (txtPSLastName.Text.Length > 0)
            {
                txtPSLastName.Background = Brushes.White;
                txtPSFirstName.Background = Brushes.White;
                txtPSPatientID.Background = Brushes.White;
                txtErrormessage.Visibility = Visibility.Hidden;
                // Allowed characters are ASCII letters, digits, space, hyphen, U+00A1 and
                // U+00BF–U+00FF. On a mismatch only the last character is removed, and setting
                // Text raises TextChanged again, so "Sm!th" becomes "Sm!t", then "Sm!", then "Sm".
                if (!System.Text.RegularExpressions.Regex.IsMatch(txtPSLastName.Text, "^[a-zA-Z0-9 \\-\\u00A1\\u00BF-\\u00FF]+$"))
                {
                    txtPSLastName.Text = txtPSLastName.Text.Substring(0, txtPSLastName.Text.Length - 1);
                    // The caret is moved to the end so that typing continues after the trimmed
                    // text.
                    txtPSLastName.CaretIndex = txtPSLastName.Text.Length;
                }
            }
        }

        private void txtPSFirstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtPSFirstName.Text.Length > 0)
            {
                txtPSLastName.Background = Brushes.White;
                txtPSFirstName.Background = Brushes.White;
                txtPSPatientID.Background = Brushes.White;
                txtErrormessage.Visibility = Visibility.Hidden;
                // Same pattern and trimming as the last-name box.
                if (!System.Text.RegularExpressions.Regex.IsMatch(txtPSFirstName.Text, "^[a-zA-Z0-9 \\-\\u00A1\\u00BF-\\u00FF]+$"))
                {
                    txtPSFirstName.Text = txtPSFirstName.Text.Substring(0, txtPSFirstName.Text.Length - 1);
                    txtPSFirstName.CaretIndex = txtPSFirstName.Text.Length;
                }
            }

        }

        private void txtPSPatientID_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtPSPatientID.Text.Length > 0)
            {
                txtPSLastName.Background = Brushes.White;
                txtPSFirstName.Background = Brushes.White;
                txtPSPatientID.Background = Brushes.White;
                txtErrormessage.Visibility = Visibility.Hidden;
                // Same pattern and trimming as the name boxes, so an ID is limited to the same
                // character set.
                if (!System.Text.RegularExpressions.Regex.IsMatch(txtPSPatientID.Text, "^[a-zA-Z0-9 \\-\\u00A1\\u00BF-\\u00FF]+$"))
                {

                    txtPSPatientID.Text = txtPSPatientID.Text.Substring(0, txtPSPatientID.Text.Length - 1);
                    txtPSPatientID.CaretIndex = txtPSPatientID.Text.Length;
                }
            }



        }
    }
}
