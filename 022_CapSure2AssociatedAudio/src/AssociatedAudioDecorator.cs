/*
 * Adds associated audio to a session module item. A button on the item's thumbnail opens a
 * recorder that writes to a temporary .wav path kept by this instance, and an accepted recording
 * marks every folder dirty. Save then copies the temporary file into each dirty folder, named
 * after the item with a .wav ending. Delete removes that file from a folder, and the finalizer
 * removes the temporary file.
 */
using System;
using System.IO;
using System.Windows;
using CapSure2.AssociatedAudio;
using CapSure2.Core.Session.Modules;

namespace Capsure2.AssociatedAudio
{
    public class AssociatedAudioDecorator : ModuleItemDecorator
    {
        private const string fileExtension = ".wav";
        private string fileName;
        private readonly string tempPath;

        private AAButton button = new AAButton();

        public AssociatedAudioDecorator(ModuleItem item)
            : base(item)
        {
            // GetTempFileName creates an empty file to reserve a unique name; that file is deleted
            // and .wav appended, so nothing exists at the path until a recording is written there.
            tempPath = Path.GetTempFileName();
            File.Delete(tempPath);
            tempPath += fileExtension;

            button.Click += button_Click;
            Thumbnail.AddButton(button);
            DefaultDirtyValue = false;
        }

        ~AssociatedAudioDecorator()
        {
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
        }


        void button_Click(object sender, RoutedEventArgs e)
        {
            Recorder recorder;
            try
            {
                recorder = new Recorder(tempPath);
            }
            catch (Exception ex)
            {
                // The recorder could not be set up (e.g. the earlier recording is locked), so no
                // window opens.
                MessageBox.Show(ex.Message);
                return;
            }
            if (recorder.ShowDialog().Value)
            {
                SetAllFoldersDirty(true);
            }
        }
        

        public override void Save(string folder, bool useMirror)
        {
            base.Save(folder, useMirror);
            if (IsDirtyFolder(folder))
                try
                {
                    // For folder C:\S and Name Item1 this gives C:\S\Item1.wav, and Delete builds
                    // the same path.
                    fileName = folder + "\\" + Name + fileExtension;
                    if (File.Exists(tempPath))
                    {
                        File.Copy(tempPath, fileName, true);
                    }
                }
                catch (Exception)
                {
                }
        }

        public override void Delete(string folder)
        {
            base.Delete(folder);
            try
            {
                fileName = folder + "\\" + Name + fileExtension;
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception)
            {
            }
        }




    }
}
