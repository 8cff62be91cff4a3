/*
 * Code-behind for a WPF worklist entry panel. It fills the modality combo, toggles an
 * advanced-settings section, and copies each workflow checkbox into a Visibility property on the
 * shared DicomPanelViewModel singleton. When the control's visibility changes, the view model's
 * WFNewWorklistError flag decides whether an empty description or modality is highlighted pink.
 * The advanced-settings toggles keep their state in the label's own localized text and compare it
 * with the localized "Show" string to choose a direction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GMSECommon.GMServices;
using GMSECommon;
using System.Net.NetworkInformation;
using CommonUI;

using System.ComponentModel.Composition.Hosting;

using System.ComponentModel.Composition.Primitives; 
using CommonInterfaces;

namespace CapSure2.Dicom
{
    public partial class WF_NewWorklist : UserControl
    {
        /// <summary>
        /// Read only by the constructor's modality loop; while it is false, Modalities.US is left
        /// out of the combo.
        /// </summary>
        private bool _ultrasoundAvailable = false;
       
        public WF_NewWorklist()
        {
            // InitializeComponent has to run first, because every later step uses controls that it
            // creates.
            InitializeComponent();
            InitializeCheckboxes();
            txtProcedureStepDescription.Background = Brushes.White;
            
            txtProcedureStepDescription.MaxLength = 64;
            // The combo takes the referring-physician combo's background, which is the colour
            // UserControl_IsVisibleChanged restores when it clears the error highlight.
            cmbSPSModality.Background = cmbReferringPhysician.Background;

            // The label starts with the localized Show text, and both toggle handlers compare
            // against that text to decide whether to open or close the section.
            lblAdvancedSettings.Content = GetLocalizedString("Show_Advanced_Settings");
            AdvancedSettings.Visibility = Visibility.Collapsed;

            // The boxed enum values are added as they are, so the combo shows each member's enum
            // name.
            foreach (var mod in Enum.GetValues(typeof(Modalities)))
            {
                if (!_ultrasoundAvailable && (Modalities)mod == Modalities.US)
                
                    continue;
                
                // The member whose numeric value is 0 is not offered as a choice.
                if ((int)(Modalities)mod != 0)
                    cmbSPSModality.Items.Add(mod);
            }
        }

        private void InitializeCheckboxes()
        {
            // Dictation starts disabled, so the user cannot tick it until something enables the
            // box.
            ckDictation.IsEnabled = false;

            // The view model's workflow buttons are reset each time this control is constructed.
            DicomPanelViewModel.Instance.ResetWorkflowButtons();
        }


        private void spsStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Runs on both show and hide. With the error flag set, an empty required field turns pink
        /// and a filled one gets its normal background back; without the flag, both fields are
        /// reset.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DicomPanelViewModel.Instance.WFNewWorklistError == true)
            {
                if (string.IsNullOrEmpty(txtProcedureStepDescription.Text)) 
                    txtProcedureStepDescription.Background = Brushes.LightPink; 
                else
                    txtProcedureStepDescription.Background = Brushes.White; 

                // For the modality combo, Text stays empty until a modality is selected.
                if (string.IsNullOrEmpty(cmbSPSModality.Text))
                    cmbSPSModality.Background = Brushes.LightPink; 
                else
                    cmbSPSModality.Background = cmbReferringPhysician.Background; 
          
            }
            else
            {
                txtProcedureStepDescription.Background = Brushes.White; 
                cmbSPSModality.Background = cmbReferringPhysician.Background; 
            }



            
        }


        /// <summary>
        /// Each Checked/Unchecked pair below sets one view-model property: Visible when the box is
        /// ticked, Collapsed when it is cleared.
        /// </summary>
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
         

        /// <summary>
        /// Uses the same label-text state as lblExpander_MouseLeftButtonUp, but does not change the
        /// [+]/[-] marker on lblExpander.
        /// </summary>
        private void Label_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((string)lblAdvancedSettings.Content == GetLocalizedString("Show_Advanced_Settings"))
            {
                lblAdvancedSettings.Content = GetLocalizedString("Hide_Advanced_Settings");
                AdvancedSettings.Visibility = Visibility.Visible;
            }
            else
            {
                lblAdvancedSettings.Content = GetLocalizedString("Show_Advanced_Settings");
                AdvancedSettings.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Red on hover and black on leave mark the label as clickable; lblExpander does the same.
        /// </summary>
        private void lblAdvancedSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            lblAdvancedSettings.Foreground = Brushes.Red;
        }

        private void lblAdvancedSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            lblAdvancedSettings.Foreground = Brushes.Black;
        }

        private void lblExpander_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void lblExpander_MouseEnter(object sender, MouseEventArgs e)
        {
            lblExpander.Foreground = Brushes.Red;
        }

        private void lblExpander_MouseLeave(object sender, MouseEventArgs e)
        {
            lblExpander.Foreground = Brushes.Black;
        }



        /// <summary>
        /// Builds a WPFLocalizeExtension LocExtension for the key "CapSure2:Translations:" plus the
        /// name and resolves it at once. Any exception yields "", so a failed lookup compares equal
        /// to every other failed lookup.
        /// </summary>
        private string GetLocalizedString(string strName)
        {
            String sRet = "";

            try
            {
                WPFLocalizeExtension.Extensions.LocExtension locExt = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:" + strName);

                locExt.ResolveLocalizedValue(out sRet);
            }
            catch
            {
                sRet = "";
            }

            return sRet;
        }

        /// <summary>
        /// Also switches the expander between [-] (open) and [+] (closed). State is still read from
        /// lblAdvancedSettings' text, so this handler and Label_MouseLeftButtonUp stay in step.
        /// </summary>
        private void lblExpander_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((string)lblAdvancedSettings.Content == GetLocalizedString("Show_Advanced_Settings"))
            {
                lblAdvancedSettings.Content = GetLocalizedString("Hide_Advanced_Settings");
                lblExpander.Content = "[-]";
                AdvancedSettings.Visibility = Visibility.Visible;

            }
            else
            {
                lblAdvancedSettings.Content = GetLocalizedString("Show_Advanced_Settings");
                lblExpander.Content = "[+]";
                AdvancedSettings.Visibility = Visibility.Collapsed;

            }

        }


    }

}
