using System.Windows.Controls;

namespace CapSure2.Dicom
{
    /// <summary>
    /// On-screen patient display added to the workspace's patient info grid; shows the current
    /// patient name and ID of the panel view model.
    /// </summary>
    public class PatientOSD : UserControl
    {
        public PatientOSD()
        {
            TextBlock text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("WFPatientName") { Source = DicomPanelViewModel.Instance });
            Content = text;
        }
    }
}
