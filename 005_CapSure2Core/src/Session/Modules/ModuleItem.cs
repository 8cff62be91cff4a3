using CapSure2.Core.Session.Service;
using CapSure2.Core.StoreForward;

namespace CapSure2.Core.Session.Modules
{
    /// <summary>
    /// A storable item that belongs to a session module.
    /// </summary>
    public abstract class ModuleItem : StorableItem, IBaseItem
    {
        /// <summary>
        /// Each item type supplies its own extension.
        /// </summary>
        public abstract string Extension { get; }

        public ModuleItem()
        {
        }

        public virtual int ItemCount { get; set; }

        /// <summary>
        /// SSState is independent of the inherited State property.
        /// </summary>
        public StoreState SSState { get; set; }

        public virtual ItemThumbnail Thumbnail { get; set; }

        public virtual string Name { get; set; }
    }
}
