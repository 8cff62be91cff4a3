/*
 * Lets the user pick worklist search filters and hands each choice to the shared
 * DicomPanelViewModel singleton. The constructor fills the modality combo box from the Modalities
 * enum and sets which buttons show, and selection changes are mapped back to enum values on the
 * view model. Clearing the from-date box resets the search dates, and the new-worklist button
 * opens its tab through the same singleton.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using NLog;
using WPFLocalizeExtension.Extensions;


namespace CapSure2.Dicom
{
    public partial class WF_WorklistSelection
        : UserControl
    {
        /// <summary>
        /// While false, the constructor leaves the US value out of the modality combo box.
        /// </summary>
        private bool _ultrasoundAvailable = false;

        public WF_WorklistSelection()
        {
            InitializeComponent();
            // Gives the no-results message the grid's background so it blends into the results
            // area.
            wlNoFind.Background = this.resultsDataGrid.Background;

            foreach (var modality in Enum.GetValues(typeof(Modalities)))
            {
                if (_ultrasoundAvailable == true || (Modalities)modality != Modalities.US)
                {
                    // The enum member with value 0 is added as the text "OT/XC" rather than its
                    // name, so the list mixes one string with enum values.
                    if ((int)(Modalities)modality == 0)
                    {
                        this.cmbWLModality.Items.Add("OT/XC");
                    }
                    else
                    {
                        this.cmbWLModality.Items.Add(modality);
                    }
                }
            }

            // The CVL demo button is hidden on both branches, and the new-worklist button is
            // hidden as well when IsNotVistA is false.
            if(DicomPanelViewModel.Instance.IsNotVistA == true)
            {
                this.btnCVLDemo.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btnCVLDemo.Visibility = Visibility.Hidden;
                this.btnNewWorklist.Visibility = Visibility.Hidden;
            }

        }

        private void WLChangeSelection(object sender, SelectionChangedEventArgs e)
        {
            // The combined "OT/XC" entry maps to ALL on the request, and UpdateModalitySelection
            // below also sends it to ALL through its last branch.
            if(cmbWLModality.SelectedValue.ToString() == "OT/XC")
            {
                DicomPanelViewModel.Instance.WorklistRequest.Modality = Modalities.ALL;
            }
            UpdateModalitySelection();
        }

        private void wlFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if(string.IsNullOrEmpty(wlFromDate.Text) == true)
            {
                DicomPanelViewModel.Instance.ResetSearchDates();
            }
        }

        private void wlToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(wlFromDate.Text) == true)
            {
                DicomPanelViewModel.Instance.ResetSearchDates();
            }
        }

        /// <summary>
        /// Looks up the key under the CapSure2:Translations prefix and returns an empty string if
        /// the lookup throws.
        /// </summary>
        private string GetLocalizedString(string strName)
        {
            string localVal = "";

            try
            {
                LocExtension locExtension = new LocExtension("CapSure2:Translations:" + strName);
                locExtension.ResolveLocalizedValue(out localVal);
            }
            catch
            {
                localVal = "";
            }

            return localVal;

        }//End of GetLocalizedString



        /// <summary>
        /// Compares the item's text, so an enum item such as Modalities.XC reads as "XC", and any
        /// other text, "OT/XC" included, falls through to ALL.
        /// </summary>
        private void UpdateModalitySelection()
        {
            if (this.cmbWLModality.SelectedValue.ToString() == "OT")
            {
                DicomPanelViewModel.Instance.SelectedModality = Modalities.OT;
            }
            else if (this.cmbWLModality.SelectedValue.ToString() == "XC")
            {
                DicomPanelViewModel.Instance.SelectedModality = Modalities.XC;
            }
            else if (this.cmbWLModality.SelectedValue.ToString() == "US")
            {
                DicomPanelViewModel.Instance.SelectedModality = Modalities.US;
            }
            else
            {
                DicomPanelViewModel.Instance.SelectedModality = Modalities.ALL;
            }            
        }

        private void wlNoFind_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The message is shown only while it holds text.
            if (this.wlNoFind.Text == string.Empty)
            {
                this.wlNoFind.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.wlNoFind.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void btnNewWorklist_Click(object sender, RoutedEventArgs e)
        {
            // A new worklist starts with "OT" as its scheduled step modality before its tab opens.
            DicomPanelViewModel.Instance.NewWorklistSPSModality = "OT";

            DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_NewWorklist);
        }
    }
}
