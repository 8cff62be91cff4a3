/*
 * Small window that shows the machine id obtained from the main window. The user can copy the id
 * to the clipboard or close the window, and the id is read once, when the window is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace VeldeVan
{
    /// <summary>
    /// Interaction logic for MachineIdWnd.xaml
    /// </summary>
    public partial class MachineIdWnd : Window
    {
        const string MACHINE_ID_TITLE = "Your Machine Id is: ";

        MainWindow _mainWin;
        public MachineIdWnd(MainWindow mainWin)
        {
            InitializeComponent();

            if (mainWin == null)
                throw new ArgumentNullException("MachineIdWnd(): null mainWin");

            _mainWin = mainWin;
            // Runs after InitializeComponent, because the labels it fills exist only once the XAML
            // has been loaded.
            BindData();
        }

        private void BindData()
        {
            lblMachineIdTitle.Content = MACHINE_ID_TITLE;
            lblMachineId.Content = _mainWin.GetMachineId2EncryptedNumericString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) { DragMove(); }
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            string copystr = MACHINE_ID_TITLE;
            // The copied text is the title prefix, then the id shown in the label, then two CRLF
            // line breaks.
            copystr += lblMachineId.Content + "\r\n\r\n";

            Clipboard.SetDataObject(copystr);
        }
    }
}
