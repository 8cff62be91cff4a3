using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CapSure2.Core.Session.Modules;
using CapSure2.Core.Session.Service;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.WorkSpace;
using CapSure2.Core.VideoService.Interfaces;

namespace CapSure2.SessionManager
{
    /// <summary>
    /// The capture session: creates its items through the selected image-format factory and the
    /// decorator factories of its settings, shows their thumbnails in the session panel and
    /// stores them through the store-and-forward service.
    /// </summary>
    public class ModuleSession : BaseSession, IBaseSession
    {
        /// <summary>
        /// The session created last.
        /// </summary>
        public static ModuleSession Instance { get; private set; }

        private List<ModuleItem> items = new List<ModuleItem>();
        private int selected = -1;
        private int itemCount;
        private bool hd;
        private bool vlModality;

        public ModuleSession()
        {
            Instance = this;
        }

        public string BaseFileName { get; set; }

        public IModuleSessionSettings Settings { get; set; }

        public void UpdateBaseFileName(string info)
        {
            BaseFileName = info;
        }

        /// <summary>
        /// Notes whether the main workspace shows an HD source.
        /// </summary>
        public void DetectHD()
        {
            IVideoSource source = MainSource();
            hd = source != null && source.IsHD;
        }

        /// <summary>
        /// Notes whether the main workspace source is a visible-light (XC) camera, by the device
        /// names the DICOM module uses.
        /// </summary>
        public void DetectVLModality()
        {
            IVideoSource source = MainSource();
            string name = source == null ? string.Empty : source.Name.ToLower();
            vlModality = name.IndexOf("adlink hdv62") >= 0 || name.IndexOf("total exam hd") >= 0;
        }

        private IVideoSource MainSource()
        {
            IUserInterface ui = BaseSessionManager.Core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            IWorkSpace ws = ui == null ? null : ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace;
            return ws == null ? null : ws.Source;
        }

        public IBaseItem CreateItem()
        {
            return AddItem(f => f.CreateItem(), null);
        }

        /// <summary>
        /// An item stored before, read back from its file and named after it; not stored again.
        /// </summary>
        public IBaseItem CreateItem(string fileName)
        {
            return AddItem(f => f.CreateExistingItem(fileName), Path.GetFileNameWithoutExtension(fileName));
        }

        public IBaseItem CreateECGItem(string fileName)
        {
            return AddItem(f => f.CreateECGItem(fileName, true), null);
        }

        public IBaseItem CreatePDFItem(string fileName)
        {
            return AddItem(f => f.CreatePDFItem(fileName, true), null);
        }

        /// <summary>
        /// Names the new item, gives it a thumbnail, wraps it in every decorator of the settings,
        /// shows it and stores it (a stored item, which has its name, is not stored again); a
        /// decorator marking it dirty later stores it again. Null when no image format is selected
        /// or the format makes no such item.
        /// </summary>
        private IBaseItem AddItem(Func<ISessionItemBaseFactory, ModuleItem> create, string storedName)
        {
            if (Settings == null || Settings.ModuleItemFactory == null)
                return null;
            ModuleItem item = create(Settings.ModuleItemFactory);
            if (item == null)
                return null;

            item.Name = storedName ?? NextItemName();
            item.Thumbnail = new SessionItemThumbnail();
            item.Thumbnail.ThumbnailName = item.Name;
            foreach (ISessionItemDecoratorFactory decorator in Settings.DecoratorsFactory)
            {
                item = decorator.CreateItem(item);
            }

            items.Add(item);
            control.sessionItemsStackPanel.Children.Add(item.Thumbnail);
            if (BaseSessionManager.StoreForward != null)
            {
                if (storedName == null)
                    BaseSessionManager.StoreForward.AddItem(item, FolderName);
                item.OnDirty += dirty => BaseSessionManager.StoreForward.AddItem(item, FolderName);
            }
            return item;
        }

        /// <summary>
        /// Base file name (none: "Image") and a running number, unique in the session.
        /// </summary>
        private string NextItemName()
        {
            string prefix = string.IsNullOrWhiteSpace(BaseFileName) || BaseFileName == "(None)" ? "Image" : BaseFileName;
            string name;
            do
            {
                name = prefix + "_" + (++itemCount).ToString("000");
            } while (items.Any(it => it.Name == name));
            return name;
        }

        private ModuleItem FindItem(string itemName)
        {
            return items.FirstOrDefault(it => it.Name == itemName);
        }

        public void DeleteItem(string itemName)
        {
            ModuleItem item = FindItem(itemName);
            if (item == null)
                return;
            if (BaseSessionManager.StoreForward != null)
                BaseSessionManager.StoreForward.DeleteItem(item, FolderName);
            control.sessionItemsStackPanel.Children.Remove(item.Thumbnail);
            items.Remove(item);
            if (selected >= items.Count)
                selected = items.Count - 1;
        }

        public void PreviewItem(string itemName)
        {
            ModuleItem item = FindItem(itemName);
            if (item != null && BaseSessionManager.StoreForward != null)
                BaseSessionManager.StoreForward.PreviewItem(item, FolderName, item.Name + item.Extension);
        }

        /// <summary>
        /// The telehealth visit is dropped: its stored images are deleted.
        /// </summary>
        public void DiscontinueMDLiveSession()
        {
            if (BaseSessionManager.StoreForward != null)
                BaseSessionManager.StoreForward.DeleteFolder(FolderName);
            EndMDLiveButtons();
        }

        /// <summary>
        /// Every item is stored (again where changed) in the session folder, which is named by the
        /// encounter; its files carry the patient-encounter base name.
        /// </summary>
        public void SendImagesToMDLive()
        {
            if (BaseSessionManager.StoreForward != null)
                items.ForEach(it => BaseSessionManager.StoreForward.AddItem(it, FolderName));
            EndMDLiveButtons();
        }

        private void EndMDLiveButtons()
        {
            IUserInterface ui = BaseSessionManager.Core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            if (ui != null)
            {
                ui.DiscontinueButtonEnabled(false);
                ui.EndSessionButtonEnabled(false);
            }
        }

        public bool CVL_ImageSelected
        {
            get { return selected >= 0 && selected < items.Count; }
        }

        public void SelectNextImage()
        {
            Select(Math.Min(selected + 1, items.Count - 1));
        }

        public void SelectPreviousImage()
        {
            Select(Math.Max(selected - 1, 0));
        }

        private void Select(int index)
        {
            if (CVL_ImageSelected)
                items[selected].Thumbnail.SelectItem(false);
            selected = index < items.Count ? index : -1;
            if (CVL_ImageSelected)
                items[selected].Thumbnail.SelectItem(true);
        }

        public void ViewSelectedImage(bool view)
        {
            if (view && CVL_ImageSelected)
                PreviewItem(items[selected].Name);
        }

        public void DeleteSelectedImage()
        {
            if (CVL_ImageSelected)
                DeleteItem(items[selected].Name);
        }

        public List<string> GetSessionFiles()
        {
            if (BaseSessionManager.StoreForward != null)
                return BaseSessionManager.StoreForward.GetSessionFiles(FolderName);
            return new List<string>();
        }

        /// <summary>
        /// Puts the thumbnails of the session items back into the session panel, in order.
        /// </summary>
        public void SetSessionItems()
        {
            control.sessionItemsStackPanel.Children.Clear();
            items.ForEach(it => control.sessionItemsStackPanel.Children.Add(it.Thumbnail));
        }
    }
}
