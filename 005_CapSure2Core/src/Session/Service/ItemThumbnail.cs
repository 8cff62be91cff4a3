using System.Windows.Controls;
using System.Windows.Media;

namespace CapSure2.Core.Session.Service
{
    /// <summary>
    /// Base control for the thumbnail of a session item.
    /// </summary>
    public class ItemThumbnail : UserControl
    {
        public virtual ImageSource Image { get; set; }

        public virtual string ThumbnailName { get; set; }

        /// <summary>
        /// Does nothing in the base class. The button is used only if a derived thumbnail overrides
        /// this method.
        /// </summary>
        public virtual void AddButton(Button btn)
        {
        }

        public virtual bool Selected { get; set; }

        /// <summary>
        /// The base class does not update Selected here.
        /// </summary>
        public virtual void SelectItem(bool select)
        {
        }
    }
}
