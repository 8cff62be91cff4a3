/*
 * Holds one image as a session item and writes it as a JPEG at quality 100 into a session folder.
 * The bitmap comes from one of three constructors: a frame snapped through the acquisition service
 * that JPGModule keeps statically, the first frame of a TIFF file (also written to new.jpg in the
 * working directory), or an already stored file read back. Save writes only for a folder marked
 * dirty and then clears that mark. Delete removes the file at the same folder, Name and Extension
 * path. Setting Thumbnail hands it the bitmap.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;

using CapSure2.Core.Session.Modules;
using CapSure2.Core.Session.Service;

namespace CapSure2.JPGModule
{
    public class JPGItem : ModuleItem
    {
        protected BitmapSource _bitmap;
        
        string fileName;

        /// <summary>
        /// Relies on JPGModule.Init having set the acquisition service; without it, _bitmap stays
        /// null and the dirty default is left unset.
        /// </summary>
        public JPGItem()
        {
            if (JPGModule.acqusition != null)
            {
                // A leftover new.jpg from an earlier conversion is cleared first; a failed delete
                // is ignored.
                if (File.Exists("new.jpg")) { try { File.Delete("new.jpg"); } catch { } }
                
                // The snapped frame is the image that Save writes.
                _bitmap = JPGModule.acqusition.SnapFrame();

                // Set only when a frame was actually snapped.
                DefaultDirtyValue = true;
            }
        }

        /// <summary>
        /// Reads fileName as a TIFF, whatever its extension.
        /// </summary>
        public JPGItem(string fileName)
        {
            if (File.Exists("new.jpg")) { try { File.Delete("new.jpg"); } catch { } }
            
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {

                // OnLoad decodes the whole image now, so the stream can close at the end of the
                // using block.
                TiffBitmapDecoder tiffDecoder = new TiffBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                // Only the first frame is kept; a multi-page TIFF loses the rest.
                BitmapSource bitmapSource = tiffDecoder.Frames[0];

                try
                {
                    using (FileStream stream1 = new FileStream("new.jpg", FileMode.Create))
                    {
                        JpegBitmapEncoder encoder1 = new JpegBitmapEncoder();
                        encoder1.QualityLevel = 100;
                        encoder1.Frames.Add(BitmapFrame.Create(bitmapSource));

                        // Taken from the encoder before writing, so _bitmap is set even if the
                        // write below throws.
                        _bitmap = encoder1.Frames[0];
                        // If writing new.jpg fails, the error is swallowed; Save writes from
                        // _bitmap.
                        encoder1.Save(stream1);

                    }
                }
                catch (Exception)
                {
                }

            }


            // Set whether or not new.jpg was written.
            DefaultDirtyValue = true;
        }


        /// <summary>
        /// An item already stored in a session folder: its bitmap is read back from the file,
        /// which is not written again.
        /// </summary>
        public JPGItem(Uri storedFile)
        {
            // OnLoad reads the file fully here, so it is not held open afterwards.
            _bitmap = BitmapFrame.Create(storedFile, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        public override void Save(string folderName, bool useMirror)
        {
            if (IsDirtyFolder(folderName))
            {
                try
                {
                    // For example, folder "C:\S" and Name "img1" give "C:\S\img1.jpg".
                    fileName = folderName + "\\" + Name + Extension;
                    using (FileStream stream = new FileStream(fileName, FileMode.Create))
                    {
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.QualityLevel = 100;
                        encoder.Frames.Add(BitmapFrame.Create(_bitmap));

                        encoder.Save(stream);
                        // Cleared only after the encoder wrote successfully; if it throws, the
                        // folder stays dirty and a later Save writes again.
                        SetDirtyFolder(folderName, false);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported in a message box, not passed to the caller.
                    MessageBox.Show("JPGItem.Save Exception:  " + ex.Message);
                }
            }
        }


        public override void Delete(string folder)
        {
            try
            {
                // Uses the same path rule as Save; if the file does not exist, nothing happens.
                fileName = folder + "\\" + Name + Extension;
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch (Exception)
            {
                // ignored
            }
        }


        public override ItemThumbnail Thumbnail
        {
            get
            {
                return base.Thumbnail;
            }
            set
            {
                base.Thumbnail = value;

                // Checks the value just stored by the base setter; assigning null leaves nothing
                // to fill.
                if (Thumbnail != null)
                    Thumbnail.Image = _bitmap;
            }
        }


        public override string Extension
        {
            get
            {
                return ".jpg";
            }
        }
    }
}
