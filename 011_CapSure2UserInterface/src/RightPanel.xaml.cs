using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CapSure2.Core;
using CapSure2.Core.UserInterface.Panel;

namespace CapSure2.UserInterface
{
    /// <summary>
    /// Right panel of the main window: one CustomTabItem per IPanelItem added by the services and
    /// modules (IUserInterface.RightPanel).
    /// </summary>
    public partial class RightPanel : UserControl, IPanel
    {
        private ICore _core;

        private List<IPanelItem> _items = new List<IPanelItem>();

        public RightPanel()
        {
            this.InitializeComponent();
        }

        public ICore Core
        {
            get { return _core; }
            set
            {
                if (value == null) throw new ArgumentNullException("ICore");
                _core = value;
            }
        }

        public TabControl TabControl
        {
            get { return this.tabControl; }
            set { this.tabControl = value; }
        }

        public UIElement Control
        {
            get { return this; }
        }

        public IList<IPanelItem> Items
        {
            get { return _items; }
        }

        public void Add(IPanelItem item)
        {
            CustomTabItem tab = new CustomTabItem();
            tab.Header = item.Header;
            tab.Content = item.Control;
            this.tabControl.Items.Add(tab);
            _items.Add(item);
        }

        public void Remove(IPanelItem item)
        {
            CustomTabItem tab = this.FindTab(item);
            if (tab != null)
            {
                this.tabControl.Items.Remove(tab);
            }

            _items.Remove(item);
        }

        public void ShowTab(string tabName, bool tabSelect)
        {
            foreach (CustomTabItem tab in this.tabControl.Items)
            {
                if (tabName.Equals(tab.Header))
                {
                    tab.Visible = true;
                    tab.IsSelected = tabSelect || tab.IsSelected;
                }
            }
        }

        /// <summary>
        /// Reads the (localized) headers of the items again, e.g. after a language change.
        /// </summary>
        public void Refresh()
        {
            foreach (IPanelItem item in _items)
            {
                CustomTabItem tab = this.FindTab(item);
                if (tab != null)
                {
                    tab.Header = item.Header;
                }
            }
        }

        private CustomTabItem FindTab(IPanelItem item)
        {
            foreach (CustomTabItem tab in this.tabControl.Items)
            {
                if (tab.Content == item.Control)
                {
                    return tab;
                }
            }

            return null;
        }
    }
}
