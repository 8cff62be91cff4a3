using Dicom;
using Dicom.Data;

namespace CapSure2.Dicom
{
    partial class CJPEGBaselineSCDicomFile
    {
        /// <summary>
        /// Reads a saved JPEG-baseline DICOM file: its dataset and the JPEG bytes of its first
        /// frame.
        /// </summary>
        private void GetJpegBytesAndDatasetFromDicomFile(string dicomFile)
        {
            DicomFileFormat dff = new DicomFileFormat();
            dff.Load(dicomFile, DicomReadOptions.Default);
            _dataset = dff.Dataset;
            DcmPixelData pixelData = new DcmPixelData(_dataset);
            _jpegBytes = pixelData.GetFrameDataU8(0);
        }
    }
}
