/*
 * Wraps another ModuleItem and forwards saving, deleting, the extension, the thumbnail, the name
 * and the hash code to it. ItemCount, SSState, State and the per-folder dirty flags are not
 * forwarded and belong to the wrapper itself.
 */
using CapSure2.Core.Session.Service;
using CapSure2.Core.StoreForward;

namespace CapSure2.Core.Session.Modules
{
    /// <summary>
    /// Wraps a module item and forwards its storage, naming and thumbnail to it.
    /// </summary>
    public class ModuleItemDecorator : ModuleItem
    {
        protected ModuleItem decoratedObject;

        public ModuleItemDecorator(ModuleItem decoratedObj)
        {
            decoratedObject = decoratedObj;
        }

        public override void Save(string folder, bool useMirror)
        {
            decoratedObject.Save(folder, useMirror);
        }

        public override void Delete(string folder)
        {
            decoratedObject.Delete(folder);
        }

        /// <summary>
        /// Sealed, so subclasses cannot replace the wrapped item's extension.
        /// </summary>
        public sealed override string Extension
        {
            get { return decoratedObject.Extension; }
        }

        public override event StorableItem.OnDirtyDelegate OnDirty
        {
            add
            {
                // The handler is attached to both the wrapper's event and the wrapped item's
                // event, so it fires when either one is marked dirty and receives the item that
                // raised it.
                base.OnDirty += value;
                decoratedObject.OnDirty += value;
            }
            remove
            {
                base.OnDirty -= value;
                decoratedObject.OnDirty -= value;
            }
        }

        public override ItemThumbnail Thumbnail
        {
            get { return decoratedObject.Thumbnail; }
            set { decoratedObject.Thumbnail = value; }
        }

        public override string Name
        {
            get { return decoratedObject.Name; }
            set { decoratedObject.Name = value; }
        }

        public override int GetHashCode()
        {
            return decoratedObject.GetHashCode();
        }
    }
}
