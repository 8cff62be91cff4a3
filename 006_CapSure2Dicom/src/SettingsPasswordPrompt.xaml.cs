/*
 * Prompts for a password before settings can be opened. OK compares the typed password with a
 * fixed string. A match sets a true dialog result, which closes the window; a mismatch reveals the
 * status text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NLog;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for SettingsPasswordPrompt.xaml
    /// </summary>
    public partial class SettingsPasswordPrompt : Window
    {
        public SettingsPasswordPrompt()
        {
            InitializeComponent();
            textPassword.Focus();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            
            if (textPassword.Password.Equals("admin"))
            {
                this.DialogResult = true;
            
            }
            else 
            {
                // The window stays open, so the user can try again.
                textStatus.Visibility = Visibility.Visible;
            }

        }
       

        
    }
}
