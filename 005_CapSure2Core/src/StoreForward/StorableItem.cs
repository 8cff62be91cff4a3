/*
 * Base for items that are saved to and deleted from folders. It keeps a dirty flag per folder name
 * and raises OnDirty whenever a flag is set to true. Subclasses supply Save and Delete.
 */
using System.Collections.Generic;
using System.Linq;

namespace CapSure2.Core.StoreForward
{
    /// <summary>
    /// You need to extend this to use it to store and forward things.
    /// </summary>
    public abstract class StorableItem
    {
        public delegate void OnDirtyDelegate(StorableItem item);
        public abstract void Save(string folder, bool useMirror = false);
        public abstract void Delete(string folder);
        public virtual StoreState State { get; set; }

        Dictionary<string, bool> dirty = new Dictionary<string, bool>();

        public bool DefaultDirtyValue { get; set; }

        public bool IsDirtyFolder(string folder)
        {
            if (dirty.ContainsKey(folder))
            {
                return dirty[folder];
            }
            else
            {
                // An unseen folder is stored with the current DefaultDirtyValue, so changing that
                // default later does not affect folders already queried.
                return dirty[folder] = DefaultDirtyValue;
            }
        }
        public void SetDirtyFolder(string folder, bool value)
        {
            dirty[folder] = value;
            if (value && onDirty != null)
            {
                onDirty(this);
            }
        }
        public void SetAllFoldersDirty(bool value)
        {
            // Only folders already recorded are changed. ToList copies the keys so that writing
            // values does not break the enumeration, and OnDirty fires once, only for true.
            foreach (string folder in dirty.Keys.ToList())
            {
                dirty[folder] = value;
            }
            if (value && onDirty != null)
            {
                onDirty(this);
            }
        }

        OnDirtyDelegate onDirty;
        public virtual event OnDirtyDelegate OnDirty
        {
            add
            {
                onDirty += value;
            }
            remove
            {
                onDirty -= value;
            }
        }
    }
}
