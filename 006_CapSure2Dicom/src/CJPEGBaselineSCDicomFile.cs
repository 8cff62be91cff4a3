/*
 * Holds one DICOM dataset together with the bytes of one baseline JPEG image, and writes them out
 * as a DICOM file whose pixel data is that JPEG. Each constructor gathers the pair in its own way:
 * from bytes, from a JPEG file, or from a DICOM file. It then checks that the dataset is non-null
 * and that the bytes decode as JPEG. Decoding also records the image width and height, which
 * SaveToFile later writes as the image size. If any step of a constructor throws, both fields are
 * cleared and the exception passes on to the caller.
 */
using Dicom;
using Dicom.Codec;
using Dicom.Data;
using Dicom.Imaging;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using CapSure2.Core;

namespace CapSure2.Dicom
{
    partial class CJPEGBaselineSCDicomFile
    {
        /// <summary>
        /// Taken as given, except for the null check; SaveToFile changes its transfer syntax and
        /// pixel attributes in place.
        /// </summary>
        private DcmDataset _dataset;
        /// <summary>
        /// Stored unchanged and later added as the single compressed frame, so the bytes must
        /// already be baseline JPEG.
        /// </summary>
        private byte[] _jpegBytes;
        /// <summary>
        /// Set only as a side effect of ValidateJpegBytes, from the first decoded frame.
        /// </summary>
        private int _width;
        private int _height;

        public CJPEGBaselineSCDicomFile(DcmDataset dataset, byte[] jpegBytes)
        {
            try
            {
                // Both checks run before the fields are assigned, so on bad input nothing is
                // stored, and ValidateJpegBytes fills _width and _height on success.
                ValidateDicomDataset(dataset);
                ValidateJpegBytes(jpegBytes);

                _dataset = dataset;
                _jpegBytes = jpegBytes;
            }
            catch (Exception)
            {
                _dataset = null;
                _jpegBytes = null;
                throw;
            }

        }

        public CJPEGBaselineSCDicomFile(DcmDataset dataset, string jpegFile)
        {
            try
            {
                _dataset = dataset;
                // The file is read before validation, so a missing or unreadable file throws from
                // ReadAllBytes rather than from the JPEG check.
                GetJpegBytesFromFile(jpegFile);

                ValidateDicomDataset(_dataset);
                ValidateJpegBytes(_jpegBytes);
            }
            catch (Exception)
            {
                _dataset = null;
                _jpegBytes = null;
                throw;
            }
        }

        public CJPEGBaselineSCDicomFile(string dicomFile)
        {
            try
            {
                // The checks below read _dataset and _jpegBytes, so this call must set both; if
                // either is left null, the matching ArgumentNullException is thrown.
                GetJpegBytesAndDatasetFromDicomFile(dicomFile);

                ValidateDicomDataset(_dataset);
                ValidateJpegBytes(_jpegBytes);
            }
            catch (Exception)
            {
                _dataset = null;
                _jpegBytes = null;
                throw;
            }
        }

        public DcmDataset DicomDataset { get { return _dataset; } }
        public byte[] JpegBytes { get { return _jpegBytes; } }

        private void GetJpegBytesFromFile(string jpegFile)
        {
            _jpegBytes = System.IO.File.ReadAllBytes(jpegFile);
        }

        private void ValidateJpegBytes(byte[] jpegBytes)
        {
            try
            {
                if (jpegBytes == null)
                {
                    throw new ArgumentNullException("jpegBytes");
                }

                System.IO.MemoryStream ms = new System.IO.MemoryStream(jpegBytes);
                // The decoder throws when the bytes are not a readable JPEG, and that is the
                // actual content check; PreservePixelFormat keeps the decoder from converting
                // pixels while it reads the size.
                JpegBitmapDecoder decoder = new JpegBitmapDecoder(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                _width = decoder.Frames[0].PixelWidth;
                _height = decoder.Frames[0].PixelHeight;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ValidateDicomDataset(DcmDataset dataset)
        {
            if (dataset == null)
            {
                throw new ArgumentNullException("dataset");
            }
        }

        public void SaveToFile(String filename)
        {
            try
            {
                // The dataset's transfer syntax must be JPEG Process 1 before the pixel data is
                // built, so that the encapsulated frame matches the syntax written to the file.
                _dataset.ChangeTransferSyntax(DicomTransferSyntax.JPEGProcess1, null);
                DcmPixelData pixelData = new DcmPixelData(DicomTransferSyntax.JPEGProcess1);
                // Three samples per pixel with planar configuration 0 describe interleaved colour;
                // together with 8 bits allocated and stored, high bit 7 and unsigned
                // representation, this is what baseline 8-bit JPEG holds.
                pixelData.SamplesPerPixel = 3;

                // The photometric value depends only on IsCapSure2Vista(): RGB when it returns
                // true, YBR_FULL_422 otherwise. The JPEG bytes are the same in both cases.
                if (CapSure2.Core.Utilities.Instance.IsCapSure2Vista())
                {
                    pixelData.PhotometricInterpretation = PhotometricInterpretation.Rgb.Value;
                }
                else
                {
                    pixelData.PhotometricInterpretation = PhotometricInterpretation.YbrFull422.Value;
                }
                pixelData.PlanarConfiguration = 0;
                pixelData.ImageWidth  = (ushort)_width;
                pixelData.ImageHeight = (ushort)_height;
                pixelData.BitsAllocated = 8;
                pixelData.BitsStored = 8;
                pixelData.HighBit = 7;
                pixelData.PixelRepresentation = 0;
                // The JPEG is added as one frame as is, with no re-encoding, and UpdateDataset
                // then writes these pixel attributes and the frame into _dataset.
                pixelData.AddFrame(_jpegBytes);
                pixelData.UpdateDataset(_dataset);
                // The source AE title is set on the shared Implementation before the file format
                // object is created and saved.
                Implementation.SourceAET = DicomPanelViewModel.Instance.LocalAET;
                DicomFileFormat dfffile = new DicomFileFormat(_dataset);
                if(DicomPanelViewModel.Instance.UseBackupStore)
                {
                    // Backup saving needs all three conditions. Example: with backup "D:\Backup",
                    // root "C:\Store" and file "D:\Backup\a.dcm", the flag is true. With root
                    // "d:\backup", the case-folded folders match and the flag is false. The
                    // StartsWith test on the file name is case-sensitive.
                    if(!String.IsNullOrEmpty(DicomPanelViewModel.Instance.BackupStoreFolder) 
                        && filename.StartsWith(DicomPanelViewModel.Instance.BackupStoreFolder)
                        && !DicomPanelViewModel.Instance.RootStoreFolder.ToLower().Equals(DicomPanelViewModel.Instance.BackupStoreFolder.ToLower()))
                    {
                        dfffile.SaveToBackup = true;
                    }
                    else
                    {
                        dfffile.SaveToBackup = false;
                    }
                }
                else
                {
                    dfffile.SaveToBackup = false;
                }
                dfffile.Save(filename, DicomWriteOptions.None, false);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
