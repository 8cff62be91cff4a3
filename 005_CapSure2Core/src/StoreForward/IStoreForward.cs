/*
 * Keeps session items on disk under a parent folder: adding, deleting and previewing items,
 * deleting folders or single files, and listing a session's files. It also reports the store
 * folder, the backup folder and the mirror setting.
 */
using System.Collections.Generic;

namespace CapSure2.Core.StoreForward
{   
    public interface IStoreForward
    {
        void AddItem(StorableItem item, string parentFolder);
        void DeleteItem(StorableItem item, string parentfolder);
        void DeleteFolder(string folder);
        void DeleteFile(string folder, string fileName);
        void PreviewItem(StorableItem item, string parentfolder, string itemFileName);
        List<string> GetSessionFiles(string sessionName);
        string GetFolderLocation();
        string GetBackupFolder();
        bool GetUseMirrorStore();
        void SaveSettings();
    }

}
