/*
 * Dialog for managing the equalizer profiles held in the public EqualizerData instance _eqd. The
 * list box holds one item per entry of _eqd._upCol, in the same order, and its selection is
 * written into _eqd.current. A single name text box serves both adding and renaming; the flag
 * field records which mode is active, and btnOk applies the name through AddProfile or
 * RenameProfile. The profile at index 0 cannot be renamed or deleted from this window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for ProfileManager.xaml
    /// </summary>
    public partial class ProfileManager : Window
    {
        public EqualizerData _eqd = new EqualizerData();
        /// <summary>
        /// Edit mode for the name box: -1 means a new profile is being added, and a value of 0 or
        /// more is the index of the profile being renamed.
        /// </summary>
        private int flag = -1;

        public ProfileManager()
        {
            InitializeComponent();
        }

        // Double click on a Profile just exits and sets the profile that they double clicked on
        private void lbi_DoubleClick(Object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Items are added in collection order so that list indexes match profile indexes,
            // which the selection, rename and delete code all depend on.
            foreach (UserPreference up in _eqd._upCol)
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.Content = up._label;
                lbi.MouseDoubleClick += new MouseButtonEventHandler(lbi_DoubleClick);
                lbProfiles.Items.Add(lbi);
            }
            lblProfile.Content = "Profile: " + _eqd.GetCurrent()._label;
            // Setting SelectedIndex raises lbProfiles_SelectionChanged, which also enables or
            // disables Rename and Delete for the starting profile.
            lbProfiles.SelectedIndex = _eqd.current;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // btnOk stays as it is until txtbName_TextChanged sees the text change; in add mode it
            // becomes visible only once the name is non-empty.
            txtbName.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Visible;
            flag = -1;
            txtbName.Focus();
        }

        /// <summary>
        /// Records the current index in flag and pre-fills the box with the current name; btnOk
        /// stays hidden until the text differs from that name.
        /// </summary>
        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            txtbName.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Visible;
            txtbName.Text = _eqd.GetCurrent()._label;
            btnOk.Visibility = Visibility.Hidden;

            flag = _eqd.current;
            txtbName.Focus();
            txtbName.SelectAll();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            int idx = lbProfiles.SelectedIndex;
            // Index 0 is never deleted. The selection moves to the previous item first, so it
            // never points at the item being removed; for example, deleting item 3 selects item 2,
            // then removes entry 3 from both _eqd and the list.
            if (idx > 0)
            {
                lbProfiles.SelectedIndex = idx - 1;
                _eqd.DeleteProfile(idx);
                lbProfiles.Items.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Leaves add or rename mode without changing any profile; flag keeps its value until Add
        /// or Rename sets it again.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            txtbName.Text = "";
            txtbName.Visibility = Visibility.Hidden;
            btnCancel.Visibility = Visibility.Hidden;
            btnOk.Visibility = Visibility.Hidden;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            UserPreference up;
            bool bOk;
            ListBoxItem lbi;
            // If AddProfile or RenameProfile returns false, lblError is shown and the box stays
            // open so the name can be edited; the next text change hides the error again.
            if (flag == -1)
            {
                up = new UserPreference(txtbName.Text);
                bOk = _eqd.AddProfile(up);
                if (bOk == false)
                    lblError.Visibility = Visibility.Visible;
                else
                {
                    lbi = new ListBoxItem();
                    lbi.Content = txtbName.Text;
                    lbi.MouseDoubleClick += new MouseButtonEventHandler(lbi_DoubleClick);
                    lbProfiles.Items.Add(lbi);
                    txtbName.Text = "";
                    txtbName.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Hidden;
                    btnOk.Visibility = Visibility.Hidden;
                }
            }
            else if (flag >= 0)
            {
                bOk = _eqd.RenameProfile(flag, txtbName.Text);
                if (bOk == false)
                    lblError.Visibility = Visibility.Visible;
                else
                {
                    // The list item at the renamed profile's index is updated in place, which
                    // works only because the list and _eqd._upCol share indexes.
                    lbi = (ListBoxItem)lbProfiles.Items.GetItemAt(flag);
                    lbi.Content = txtbName.Text;
                    txtbName.Text = "";
                    txtbName.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Hidden;
                    btnOk.Visibility = Visibility.Hidden;
                }
            }
        }

        private void lbProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rename and Delete are disabled while index 0 is selected and enabled for every other
            // index.
            _eqd.current = lbProfiles.SelectedIndex;
            lblProfile.Content = "Profile: " + _eqd.GetCurrent()._label;
            if (_eqd.current == 0)
            {
                btnRename.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
            else
            {
                btnRename.IsEnabled = true;
                btnDelete.IsEnabled = true;
            }
        }

        private void txtbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblError.Visibility = Visibility.Hidden;
            // In add mode OK requires a non-empty name; in rename mode it requires a name
            // different from the current profile's label.
            if (flag == -1)
            {
                if (txtbName.Text.CompareTo("") == 0)
                    btnOk.Visibility = Visibility.Hidden;
                else
                    btnOk.Visibility = Visibility.Visible;
            }
            else if (flag >= 0)
            {
                if (txtbName.Text.CompareTo(_eqd.GetCurrent()._label) == 0)
                    btnOk.Visibility = Visibility.Hidden;
                else
                    btnOk.Visibility = Visibility.Visible;
            }
        }

        private void txtbName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the OK handler by raising a routed Click event on btnOk.
            if (e.Key == Key.Return)
                btnOk.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        //----------------------------------------------------------------------
        // Functions added to handle Title bar behaviors
        //----------------------------------------------------------------------
        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Begin dragging the window
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
