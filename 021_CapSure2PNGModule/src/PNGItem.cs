/*
 * Holds one bitmap as a session item and writes it as a PNG file into a session folder. The bitmap
 * comes from one of three places: a frame snapped from the acquisition service in PNGModule's
 * static field, the first frame of a TIFF file re-encoded as PNG (and also written to "new.png" in
 * the working directory), or a stored file read back by URI. Save writes the item only while its
 * folder is marked dirty and then clears that mark. Delete removes the file at the same path, and
 * setting Thumbnail hands the bitmap to the thumbnail.
 */
using System;
using System.IO;

using System.Windows.Media.Imaging;

namespace CapSure2.PNGModule
{
    class PNGItem : CapSure2.Core.Session.Modules.ModuleItem
    {
        protected BitmapSource _bitmap;
        private string fileName;
        public PNGItem()
            : base()
        {

            // With no acquisition service found at module init, the item gets no bitmap and
            // DefaultDirtyValue is left unset.
            if (PNGModule.acqusition != null)
            {
                // Save falls back to "new.png" when _bitmap is null, so removing any leftover copy
                // keeps an earlier image from being used; a failed delete is ignored.
                if (File.Exists("new.png")) { try { File.Delete("new.png"); } catch { } }
                _bitmap = PNGModule.acqusition.SnapFrame();
                DefaultDirtyValue = true;
            }
        }
        public PNGItem(string fileName)
            : base()
        {
            if (File.Exists("new.png")) { try { File.Delete("new.png"); } catch { } }
           

            using (FileStream stream = new FileStream(fileName, FileMode.Open,
                              FileAccess.Read, FileShare.Read))
            {
                
                // OnLoad caching decodes the whole image while the stream is open, so the frame
                // stays usable after the using block closes the file.
                TiffBitmapDecoder originalImage
          = new TiffBitmapDecoder(stream,
              BitmapCreateOptions.PreservePixelFormat,
              BitmapCacheOption.OnLoad);

                // Only the first frame is kept; any further TIFF pages are dropped.
                var firstFrame = originalImage.Frames[0];

                try
                {
                    using (FileStream pngStream = new FileStream("new.png", FileMode.Create))
                    {
                        PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                        pngEncoder.Frames.Add(BitmapFrame.Create(firstFrame));
                        // _bitmap is set before the file is written, so if saving "new.png" fails
                        // (the exception is caught and ignored below), the item still has its
                        // image.
                        _bitmap = pngEncoder.Frames[0];
                        pngEncoder.Save(pngStream);
                    }
                }
                catch (Exception ex)
                {

                }
            }
            DefaultDirtyValue = true;


        }

        /// <summary>
        /// An item already stored in a session folder: its bitmap is read back from the file,
        /// which is not written again.
        /// </summary>
        public PNGItem(Uri storedFile)
        {
            // OnLoad reads the file fully here, so the stored file is not held open afterwards.
            _bitmap = BitmapFrame.Create(storedFile, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        public override void Save(string folderName, bool useMirror)
        {
            Uri uri = new Uri("new.png", UriKind.RelativeOrAbsolute);
         
                if (IsDirtyFolder(folderName))
                {
                   
                    try
                    {
                        {
                            // For example, folder "C:\s" and Name "img1" give "C:\s\img1.png";
                            // Delete builds the same path.
                            fileName = folderName + "\\" + Name + Extension;
                            using (FileStream stream = new FileStream(fileName, FileMode.Create))
                            {
                                PngBitmapEncoder encoder = new PngBitmapEncoder();
                                // "new.png" is only used when this item has no bitmap of its own.
                                if (_bitmap == null && File.Exists("new.png"))
                                {
                                    encoder.Frames.Add(BitmapFrame.Create(uri));
                                }
                                else
                                {
                                    encoder.Frames.Add(BitmapFrame.Create(_bitmap));
                                }
                                encoder.Save(stream);
                                // The dirty mark is cleared only after the encoder has written the
                                // file; an exception is rethrown and leaves the mark set, so a
                                // later Save tries again.
                                SetDirtyFolder(folderName, false);
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        throw;
                    }

            }

        }

        public override void Delete(string folder)
        {
            try
            {
                // Any failure while deleting is swallowed, so the caller cannot tell whether the
                // file is gone.
                fileName = folder + "\\" + Name + Extension;
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
            }

        }

        public override string Extension
        {
            get
            {
                return ".png";
            }
        }

        public override CapSure2.Core.Session.Service.ItemThumbnail Thumbnail
        {
            get
            {
                return base.Thumbnail;
            }
            set
            {
                base.Thumbnail = value;
                // _bitmap may be null, for example when no acquisition service was available, in
                // which case the thumbnail gets a null image.
                if (Thumbnail != null)
                {
                    Thumbnail.Image = _bitmap;
                }
            }
        }
    }
}
