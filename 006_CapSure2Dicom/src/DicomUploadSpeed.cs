namespace CapSure2.Dicom
{
    /// <summary>
    /// Upload speed values compared with DicomPanelViewModel.UploadSpeed (0 slow, 1 moderate,
    /// 2 normal): CStore throttles for Fast and Veryfast, not otherwise.
    /// </summary>
    public enum DicomUploadSpeed
    {
        Fast = 0,
        Veryfast = 1
    }
}
