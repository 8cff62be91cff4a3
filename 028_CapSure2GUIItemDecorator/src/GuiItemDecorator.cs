/*
 * Wraps a module item and puts close and view buttons on its thumbnail. The view button and a
 * thumbnail double-click ask the active session to preview the item by Name, and the close button
 * asks it to delete the item. Every handler reads the static session manager that
 * GuiItemModule.Init sets, so Init must run first.
 */
using CapSure2.Core.Session.Modules;
using System.Windows;
using System.Windows.Input;

namespace CapSure2.GUIItemDecorator
{
    public class GuiItemDecorator : ModuleItemDecorator
    {
        private ViewButton viewBtn = new ViewButton();
        private CloseButton closeBtn = new CloseButton();

        public GuiItemDecorator(ModuleItem item)
            : base(item)
        {

            closeBtn.Click += new RoutedEventHandler(btnClose_Click);
            viewBtn.Click += new RoutedEventHandler(viewBtn_Click);

            Thumbnail.MouseLeftButtonDown += new MouseButtonEventHandler(Thumbnail_MouseLeftButtonDown);
            Thumbnail.AddButton(closeBtn);
            Thumbnail.AddButton(viewBtn);
        }

        void Thumbnail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single clicks do nothing here; only the second click of a double-click previews the
            // item.
            if (e.ClickCount == 2)
            {
                GuiItemModule.SessionManager.ActiveSession.PreviewItem(this.Name);
            }
        }

        void viewBtn_Click(object sender, RoutedEventArgs e)
        {
            GuiItemModule.SessionManager.ActiveSession.PreviewItem(this.Name);
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            GuiItemModule.SessionManager.ActiveSession.DeleteItem(this.Name);     
        }


    }
}
