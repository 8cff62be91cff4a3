using System.Windows.Controls;

namespace Capsure2.AssociatedAudio
{
    /// <summary>
    /// Thumbnail button that opens the recorder for the item's associated audio note.
    /// </summary>
    public partial class AAButton : Button
    {
        public AAButton()
        {
            InitializeComponent();
        }
    }
}
