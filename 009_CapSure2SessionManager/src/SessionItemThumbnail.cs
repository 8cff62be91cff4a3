using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CapSure2.Core.Session.Service;

namespace CapSure2.SessionManager
{
    /// <summary>
    /// Thumbnail of a session item in the session panel: its image, its name and the buttons the
    /// item decorators add (close, view, audio).
    /// </summary>
    public class SessionItemThumbnail : ItemThumbnail
    {
        private System.Windows.Controls.Image image = new System.Windows.Controls.Image { Width = 120, Height = 90 };
        private TextBlock name = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        private StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
        private Border border = new Border { BorderThickness = new Thickness(2), Margin = new Thickness(2), BorderBrush = Brushes.Transparent };

        public SessionItemThumbnail()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(image);
            panel.Children.Add(name);
            panel.Children.Add(buttons);
            border.Child = panel;
            Content = border;
        }

        public override ImageSource Image
        {
            get { return image.Source; }
            set { image.Source = value; }
        }

        public override string ThumbnailName
        {
            get { return name.Text; }
            set { name.Text = value; }
        }

        public override void AddButton(Button btn)
        {
            buttons.Children.Add(btn);
        }

        public override void SelectItem(bool select)
        {
            Selected = select;
            border.BorderBrush = select ? SystemColors.HighlightBrush : Brushes.Transparent;
        }
    }
}
