namespace CapSure2.Core.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface to define holders for Control
    /// </summary>
    public interface IItemHolder<T>
    {
        /// <summary>
        /// Add a new element to the current Holder
        /// </summary>
        /// <param name="item">item to add</param>
        void Add(T item);

        /// <summary>
        /// Remove an item from the current holder
        /// </summary>
        /// <param name="item">item to remove</param>
        void Remove(T item);

        /// <summary>
        /// List of all items inhetirated to the IItemHolder
        /// </summary>
        IList<T> Items { get; }
    }
}
