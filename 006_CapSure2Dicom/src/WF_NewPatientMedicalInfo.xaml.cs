/*
 * Medical info step that adds physicians picked in a combo box to the shared view model's
 * AuthorizedPhysicians collection and removes those selected in the assigned list. The Add button
 * is enabled only while the combo box has a selection, and adding skips names already in the
 * collection. Pasting replaces a box's whole text with clipboard text stripped of three
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for WF_NewPatientMedicalInfo.xaml
    /// </summary>
    public partial class WF_NewPatientMedicalInfo : UserControl
    {
        List<string> temp = new List<string>();

        public WF_NewPatientMedicalInfo()
        {
            InitializeComponent();

            txtKnownAllergies.MaxLength = 255;
            txtAlerts.MaxLength = 255;
            // Stays disabled until cboPhysician_SelectionChanged sees a selected item.
            btnAdd.IsEnabled = false;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Empty combo text means there is nothing to add.
            if (string.IsNullOrEmpty((string)cboPhysician.Text))
                return;

            if (cboPhysician.SelectedItem != (object)string.Empty) //If not the initial empty selection, then add physician
            {  // Could do this in the XAML - but - the second condition is easer to read here then having the initial empty selection as the first item.
                lbAssignedPhysicians.IsEnabled = true;

                // The Contains check keeps duplicate names out of the collection.
                if(!DicomPanelViewModel.Instance.AuthorizedPhysicians.Contains(cboPhysician.SelectedItem as string))
                    DicomPanelViewModel.Instance.AuthorizedPhysicians.Add((string)cboPhysician.SelectedItem);

                // Clearing the selection raises cboPhysician_SelectionChanged with a null item,
                // which disables Add again.
                cboPhysician.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Any selection change enables Remove, including one that clears the selection.
        /// </summary>
        private void lbAssignedPhysicians_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnRemove.IsEnabled = true;
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Each pass removes the current SelectedValue from the collection, so the loop ends
            // only once removing a name also drops it from the list's SelectedItems.
            while (lbAssignedPhysicians.SelectedItems.Count > 0)
            {
                DicomPanelViewModel.Instance.AuthorizedPhysicians.Remove(lbAssignedPhysicians.SelectedValue.ToString());
            }

            if (temp.Count == 0)
            {
                btnRemove.IsEnabled = false;
            }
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
            // As in the other patient steps, the pasted text replaces the box's content.
            tb.Text = text.Replace("Œ", "").Replace("œ", "").Replace("Ÿ", "");
            e.Handled = true;
        }

        private void cboPhysician_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboPhysician.SelectedItem == null)
            {
                btnAdd.IsEnabled = false;
                return;
            }

            btnAdd.IsEnabled = true;
        }
    }
}
