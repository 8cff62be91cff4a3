/*
 * Code-behind for a WPF user control that lists sessions in lstSessions and hands its button
 * actions to the shared DicomPanelViewModel singleton. Delete asks for confirmation, then passes
 * the row's content text to DeleteSessionCmd. Transfer walks each generated row container down to
 * the ckTransfer check box in that row's template. It collects the content text of the checked
 * rows into SessionsToTransfer before running TransferSessionsCmd. Two visual-tree helpers support
 * this: one walks upward to an ancestor of an exact type, the other searches downward depth-first
 * for the first descendant of a type.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using CapSure2.Core;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for DicomNewPatient.xaml
    /// </summary>
    public partial class DicomNewPatient : UserControl
    {
        public DicomNewPatient()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The button's OriginalSource is walked up to its ListViewItem. The list's selection is
        /// then moved to that row, so the session being deleted is also the selected one.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Select the row of this button in case it isn't already.
            ListViewItem item = GetAncestorByType(e.OriginalSource as DependencyObject, typeof(ListViewItem)) as ListViewItem;
            if (item != null)
            {
                // IndexFromContainer maps the row container back to its position in the items
                // collection.
                this.lstSessions.SelectedIndex = this.lstSessions.ItemContainerGenerator.IndexFromContainer(item);
            }

            // The prompt joins the localized question, a colon and the row's content text, which
            // is the same string later passed to the delete command.
            MessageBoxResult rt = Utility.ShowMessageBoxWithResult(Utilities.Instance.Localize("Are_you_sure_you_want_to_delete_this_session") + ":" + item.Content.ToString(), "Delete Session Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // Delete selected session
            if (rt == MessageBoxResult.Yes)
                DicomPanelViewModel.Instance.DeleteSessionCmd.Execute(item.Content.ToString());
        }

        /// <summary>
        ///     Finds the first immediate ancestor of the specified DependencyObject 
        ///     that has the specified type. Returns null if no match is found.
        /// </summary>
        public static DependencyObject GetAncestorByType(DependencyObject element, Type type)
        {
            if (element == null)
                return null;
            // The match uses GetType equality, so an element whose type only derives from the
            // requested type is not returned.
            if (element.GetType() == type)
                return element;

            // Recursion ends when GetParent yields null above the visual root, which produces the
            // null result.
            return GetAncestorByType(VisualTreeHelper.GetParent(element), type);
        }

        private void btnTransfer_Click(object sender, RoutedEventArgs e)
        {
            // Build the list of selected sessions
            List<string> sessionsSel = new List<string>();
            DicomPanelViewModel.Instance.SessionsToTransfer.Clear();
            for (int index = 0; index < this.lstSessions.Items.Count; index++)
            {
                // ContainerFromIndex returns null for rows that have no generated container yet,
                // such as rows not realized by a virtualizing panel. Those rows are skipped, so
                // their check boxes are never read.
                ListViewItem item = (ListViewItem)this.lstSessions.ItemContainerGenerator.ContainerFromIndex(index);
                if (item == null)
                    continue;
                GridViewRowPresenter grpr = FindVisualChild<GridViewRowPresenter>(item);
                // The row presenter's first visual child is the presenter of the first grid
                // column. FindName then looks up ckTransfer inside that column's template
                // instance.
                DependencyObject row = VisualTreeHelper.GetChild(grpr, 0);
                DataTemplate d = ((ContentPresenter)row).ContentTemplate;
                CheckBox ck = d.FindName("ckTransfer", (FrameworkElement)row) as CheckBox;
                if (ck.IsChecked == true)
                    sessionsSel.Add(item.Content.ToString());
            }
            DicomPanelViewModel.Instance.SessionsToTransfer = sessionsSel;
            DicomPanelViewModel.Instance.TransferSessionsCmd.Execute(null);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Pre-order depth-first search: each child is tested before its own descendants, and the
        /// first match in that order wins. Null is returned if the subtree holds no match.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

    }
}
