/*
 * Holds one bitmap image for a session, taken from one of three sources: a frame snapped from the
 * acquisition service, the first frame of a TIFF file converted to BMP, or a bitmap file already
 * stored in a session folder. Each constructor fills _bitmap. Save encodes _bitmap as a BMP into a
 * folder, and the Thumbnail setter shows it as the preview. Save and Delete build the same path,
 * the folder plus Name plus ".bmp", and Save writes only while that folder is marked dirty.
 */
using System;
using CapSure2.Core.Session.Modules;
using System.Windows.Media.Imaging;

using System.IO;

namespace CapSure2.BMPModule
{
    public class BMPItem : ModuleItem
    {
        /// <summary>
        /// The image for Save and the thumbnail. It stays null when the parameterless constructor
        /// runs before the acquisition service is set.
        /// </summary>
        protected BitmapSource _bitmap;
        /// <summary>
        /// The last path built by Save or Delete.
        /// </summary>
        string fileName;

        public BMPItem()
            : base()
        {
            // The static service is set by BMPModule.Init. If it is null, no frame is snapped and
            // the item is not marked dirty.
            if (BMPModule.acqusition != null)
            {
                // A leftover "new.bmp" is removed so that Save does not fall back to an image from
                // an earlier conversion. A failed delete is ignored.
                if (File.Exists("new.bmp"))
                {

                    try
                    {
                        File.Delete("new.bmp");
                    }
                    catch { }
                }
                _bitmap = BMPModule.acqusition.SnapFrame();
                this.DefaultDirtyValue = true;
            }
        }


        public BMPItem(string fileName)
           
        {
            if (File.Exists("new.bmp"))
            {

                try
                {
                    File.Delete("new.bmp");
                }
                catch { }
            }
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // OnLoad reads all the pixels before the stream is disposed, so the file is not
                // kept locked. Only the first frame of a multi-page TIFF is used, and a decoding
                // error is not caught here.
                TiffBitmapDecoder decoder = new TiffBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                BitmapSource frame = decoder.Frames[0];
                _bitmap = frame;

                try
                {
                    // The converted image is also written to "new.bmp" in the working directory,
                    // which Save uses only when the item holds no in-memory bitmap.
                    using (System.IO.FileStream file = new System.IO.FileStream("new.bmp", System.IO.FileMode.Create))
                    {

                        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(frame));
                        // _bitmap now points to the BMP encoder's frame instead of the decoded
                        // TIFF frame.
                        _bitmap = encoder.Frames[0];
                        encoder.Save(file);
                       
                    }
                }
                catch (Exception exp) { }
            }
            this.DefaultDirtyValue = true; 
        }

        public override string Extension
        {
            get
            {
                return ".bmp";
            }
        }

        /// <summary>
        /// An item already stored in a session folder: its bitmap is read back from the file,
        /// which is not written again.
        /// </summary>
        public BMPItem(Uri storedFile)
        {
            // OnLoad loads the whole image at once, so the stored file stays free to be
            // overwritten or deleted later. No dirty default is set here.
            _bitmap = BitmapFrame.Create(storedFile, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        public override void Save(string folderName, bool useMirror)
        {
            Uri source = new Uri("new.bmp", UriKind.RelativeOrAbsolute);
            if (IsDirtyFolder(folderName))
            {
                try
                {
                    fileName = folderName + "\\" + this.Name + this.Extension;
                    
                    using (System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                    {
                        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                        if (_bitmap == null && File.Exists("new.bmp"))
                        {
                            encoder.Frames.Add(BitmapFrame.Create(source));
                        }
                        else
                        {
                            encoder.Frames.Add(BitmapFrame.Create(_bitmap));
                        }
                        encoder.Save(file);
                        // This runs only after encoder.Save succeeds. If the write fails, the
                        // folder stays dirty and the exception is rethrown.
                        SetDirtyFolder(folderName, false);
                        encoder = null;
                    }
                  
                }
                catch (Exception exp) { throw; }
            }
        }
        public override void Delete(string folder)
        {
            try
            {
                // This matches the path that Save writes, so it removes the file for this item in
                // that folder. A missing file or a failed delete is silently skipped.
                fileName = folder + "\\" + this.Name + this.Extension;
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception exp) { }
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
                // This reads the value back through the getter, so a null thumbnail skips the
                // image assignment.
                if (Thumbnail != null)
                {
                    Thumbnail.Image = _bitmap;
                }
            }
        }
    }
}
