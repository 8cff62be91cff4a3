/*
 * A WPF dialog that collects a five-part license key. A dash-separated key pasted through the
 * paste button, or with Ctrl+V into the first box, is split across all five text boxes. Clicking
 * Enter joins the trimmed boxes into LicenseKey and hides the window. Ctrl+V only sets a flag,
 * which the next text change in the first box reads and clears.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CapSure2
{
    /// <summary>
    /// Interaction logic for LicenseKeyWnd.xaml
    /// </summary>
    public partial class LicenseKeyWnd : Window
    {
        public string LicenseKey { get; set; }

        /// <summary>
        /// Set on Ctrl+V and cleared by the next TextChanged of the first box, so the split runs
        /// only for that paste.
        /// </summary>
        bool _bIsPasteOperation = false;
        public LicenseKeyWnd()
        {
            InitializeComponent();
        }

        private void btnPasteKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string pastedTxt = Clipboard.GetText();
                PasteKey(pastedTxt);
            }
            catch (Exception ex)
            {
                App.log(ex.ToString());
            }

        }

        private void txtLicSegment1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+V leaves the flag unset.
            if ((System.Windows.Input.Key.V == e.Key) && (System.Windows.Input.ModifierKeys.Control == System.Windows.Input.Keyboard.Modifiers))
            {
                _bIsPasteOperation = true;

            }
        }

        private void PasteKey(string pastedTxt)
        {
            if (pastedTxt != "")
            {
                string txtpaste = pastedTxt;
                string[] strSplit;
                strSplit = txtpaste.Split('-');

                // Input with any other number of dashes, such as "AB-CD", leaves every box
                // unchanged.
                if (strSplit.Length == 5)
                {
                    txtLicSegment1.Text = strSplit[0].Trim();
                    txtLicSegment2.Text = strSplit[1].Trim();
                    txtLicSegment3.Text = strSplit[2].Trim();
                    txtLicSegment4.Text = strSplit[3].Trim();
                    txtLicSegment5.Text = strSplit[4].Trim();
                }
            }

        }

        private void txtLicSegment1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_bIsPasteOperation)
            {
                try
                {
                    // this is the case when Ctrl+V key is tapped -- text gets pasted
                    string pastedTxt = txtLicSegment1.Text.Trim();
                    // PasteKey sets the first box while the flag is still set, which re-enters
                    // this handler; that nested call sees one dash-free segment and changes
                    // nothing.
                    PasteKey(pastedTxt);

                }
                catch (Exception ex)
                {
                    App.log(ex.ToString());
                }
                // Runs even when PasteKey throws, because the exception is caught above.
                _bIsPasteOperation = false;
            }
        }

        private void btnEnter_Click(object sender, RoutedEventArgs e)
        {
            this.LicenseKey = string.Format("{0}-{1}-{2}-{3}-{4}", txtLicSegment1.Text.Trim(),
                                                                    txtLicSegment2.Text.Trim(),
                                                                    txtLicSegment3.Text.Trim(),
                                                                    txtLicSegment4.Text.Trim(),
                                                                    txtLicSegment5.Text.Trim());

            // Hiding rather than closing keeps this window instance able to be shown again.
            Hide();
        }
    }
}
