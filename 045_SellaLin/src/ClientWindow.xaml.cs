/*
 * Runs the main window of a server connectivity checker. It loads configuration through
 * ConfigManager_Main, fills a product combo box, and shows one list row for each server test the
 * selected product depends on. The test button runs those tests in order on a background task,
 * writes each AsyncConnectionResult into the row tied to its test, and expands TURN-style tests
 * into one row per sub-test. A separate settings window edits the timeout and proxy values, which
 * are copied back into the shared _configData and saved. The borderless window handles its own
 * dragging, minimizing and edge resizing, and any unhandled exception writes a crash report and
 * ends the process.
 */
using SellaLin.Configuration;
using SellaLin.ServerTests;
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Diagnostics;
using SellaLin.Configuration.Base;
using TeldaVik.TCP.Clients;
using TeldaVik.UDP;
using TeldaVik.TCP.Servers;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace SellaLin
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region consoleHelpers


        /// <summary>
        /// Shared configuration read by every handler and by the test task. OpenConfigFile replaces
        /// it whole, and UpdateConfigFromUI edits it in place.
        /// </summary>
        private Configuration.ConfigData_Main _configData;
        private ConfigManager_Main _configManager;


        /// <summary>
        /// Rows bound to lvTests. BuildList clears and refills them, and the test task appends to
        /// them only through the Dispatcher.
        /// </summary>
        private ObservableCollection<CustomListItem> _listItemCol;
        /// <summary>
        /// Combo box items are added in Products order, so a combo index is also an index into
        /// _configData.Products. Both cbProducts_SelectionChanged and btnTest_Click rely on this.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SizeToContent = System.Windows.SizeToContent.Manual;

            foreach (var p in _configData.Products)
            {
                cbProducts.Items.Add(p.Title);

            }


            // Selecting the first product raises SelectionChanged, which builds the initial test
            // list.
            cbProducts.SelectedIndex = 0;
        }



        /// <summary>
        /// Set by InitializeWindowSource once the native window exists. ResizeWindow reads its
        /// Handle, so this must be set before any resize.
        /// </summary>
        private System.Windows.Interop.HwndSource hwndSource;
        /// <summary>
        /// ResizeWindow adds these values (1 to 8) to a base of 61440, so their numbering must stay
        /// as listed.
        /// </summary>
        private enum ResizeDirection

        {
            Left = 1, Right = 2, Top = 3, TopLeft = 4, TopRight = 5,
            Bottom = 6, BottomLeft = 7, BottomRight = 8,
        }
        /// <summary>
        /// Native send used only by ResizeWindow to pass the resize command to this window's
        /// handle.
        /// </summary>
        [DllImportAttribute("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam,
            IntPtr lParam);

        /// <summary>
        /// At most one settings window is kept here; the field is null when none is open.
        /// </summary>
        private SettingsWindow _settingsWindow;

        /// <summary>
        /// Order matters here. InitializeComponent creates lvTests before it is bound, the crash
        /// handler is hooked before later steps can throw, and OpenConfigFile fills _configData
        /// before Window_Loaded reads Products.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            System.AppDomain currentDomain = System.AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(currentDomain_UnhandledException);

            RenviVex.Logger.Instance.SetProjectName("SellaLin", "");
            Log("Starting...");
            this.SourceInitialized += new EventHandler(InitializeWindowSource);

            _configManager = new Configuration.ConfigManager_Main("SellaLin");
            OpenConfigFile();
            _listItemCol = new ObservableCollection<CustomListItem>();


            lvTests.ItemsSource = _listItemCol;
        }

        #region config management

        /// <summary>
        /// Starts from a default ConfigData_Main. If no file exists, the defaults are written and
        /// kept in memory, and if that write does not produce a file, the defaults still stay in
        /// use for this run.
        /// </summary>
        private void OpenConfigFile()
        {

            _configData = new ConfigData_Main();

            if (!_configManager.DoesConfigFileExist())
            {
                Log("MainWindow.OpenConfigFile() - Config file does not exist. Creating new one.");

                _configManager.WriteConfigFile(_configData);
                if (!_configManager.DoesConfigFileExist())
                {
                    Log("MainWindow.OpenConfigFile() - Failed to create new config file.");
                    return;
                }
            }

            else
            {

                // Otherwise the saved data replaces the defaults.
                _configData = _configManager.ReadConfigFile() as ConfigData_Main;
                Log("MainWindow.OpenConfigFile() - Successfully read config file.");
            }

        }

        /// <summary>
        /// Closes any existing settings window first so only one stays open. It then hands the new
        /// window the shared _configData and listens for its edits and its close button.
        /// </summary>
        private void ShowSettingsWindow()
        {
            CloseSettingsWindow();

            _settingsWindow = new SettingsWindow(_configData);
            _settingsWindow.ConfigChanged += SettingsWindow_ConfigChanged;
            _settingsWindow.btnClose.Click += SettingsWindow_btnClose_Click;
            // Owner ties the settings window to this window, so it stays above it and minimizes
            // with it.
            _settingsWindow.Owner = this;
            _settingsWindow.Show();

        }

        /// <summary>
        /// Any edit reported by the settings window is copied into _configData and saved.
        /// </summary>
        private void SettingsWindow_ConfigChanged(object sender, EventArgs e)
        {
            UpdateConfigFromUI();
        }

        /// <summary>
        /// Close errors are swallowed so the reference is always cleared and a new window can be
        /// opened.
        /// </summary>
        private void CloseSettingsWindow()
        {
            if (_settingsWindow != null)
            {
                try
                {
                    _settingsWindow.Close();
                }
                catch
                {

                }
                _settingsWindow = null;
            }
        }



        #endregion


        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowSettingsWindow();
        }

        private void SettingsWindow_btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseSettingsWindow();
        }

        /// <summary>
        /// Clears the rows, then rebuilds them for the product at the same index in Products. A
        /// cleared selection (index -1) just leaves the list empty.
        /// </summary>
        private void cbProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _listItemCol.Clear();
            var index = cbProducts.SelectedIndex;
            if (index >= 0)
            {
                var prod = _configData.Products[index];
                Log("MainWindow.cbProducts_SelectionChanged() - product:" + prod.Title);
                BuildList(prod);
            }
        }

        /// <summary>
        /// Lets the custom title bar drag the window while the left button is held.
        /// </summary>
        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Maps the resize strip's name to a direction, and unknown names fall back to Top. While
        /// the left button is held, moving over a strip starts a resize, the same as rs_MouseDown.
        /// </summary>
        private void rs_MouseMove(object sender, MouseEventArgs e)
        {
            Rectangle rTarget = (Rectangle)sender;
            ResizeDirection rd = ResizeDirection.Top;
            switch (rTarget.Name)
            {
                case "rs_Bottom":
                    rd = ResizeDirection.Bottom;
                    break;
                case "rs_Top":
                    rd = ResizeDirection.Top;
                    break;
                case "rs_Left":
                    rd = ResizeDirection.Left;
                    break;
                case "rs_Right":
                    rd = ResizeDirection.Right;
                    break;
                case "rs_TopLeft":
                    rd = ResizeDirection.TopLeft;
                    break;
                case "rs_TopRight":
                    rd = ResizeDirection.TopRight;
                    break;
                case "rs_BottomLeft":
                    rd = ResizeDirection.BottomLeft;
                    break;
                case "rs_BottomRight":
                    rd = ResizeDirection.BottomRight;
                    break;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeWindow(rd);
            }
        }

        /// <summary>
        /// Captures the HwndSource once this window's native handle exists, for later use by
        /// ResizeWindow.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        private void rs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle rTarget = (Rectangle)sender;
            ResizeDirection rd = ResizeDirection.Top;
            switch (rTarget.Name)
            {
                case "rs_Bottom":
                    rd = ResizeDirection.Bottom;
                    break;
                case "rs_Top":
                    rd = ResizeDirection.Top;
                    break;
                case "rs_Left":
                    rd = ResizeDirection.Left;
                    break;
                case "rs_Right":
                    rd = ResizeDirection.Right;
                    break;
                case "rs_TopLeft":
                    rd = ResizeDirection.TopLeft;
                    break;
                case "rs_TopRight":
                    rd = ResizeDirection.TopRight;
                    break;
                case "rs_BottomLeft":
                    rd = ResizeDirection.BottomLeft;
                    break;
                case "rs_BottomRight":
                    rd = ResizeDirection.BottomRight;
                    break;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeWindow(rd);
            }
        }


        /// <summary>
        /// Sends message 0x112 with wParam set to 61440 plus the direction, so BottomRight (8)
        /// gives 61448, and lParam set to zero, to this window's handle.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, 0x112, (IntPtr)(61440 + direction), IntPtr.Zero);
        }

       


      


        /// <summary>
        /// Builds one row per dependency, with a null Status, and links each row to its test
        /// through UIElement. Each dependency is used as a key into ServerTests.
        /// </summary>
        private void BuildList(Product prod)
        {
            _listItemCol.Clear();



            foreach (var t in prod.Dependencies)
            {
                var test = _configData.ServerTests[t];
                var li = new CustomListItem();
                li.Status = null;
                li.Title = test.Title;
                // This link lets btnTest_Click update the row from the background task by writing
                // to test.UIElement.
                test.UIElement = li;

                _listItemCol.Add(li);

            }
        }
        /// <summary>
        /// Disables the button until the task finishes, so only one run happens at a time.
        /// Rebuilding the list first resets every row's Status to null.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            var index = cbProducts.SelectedIndex;
            if (index >= 0)
            {
                btnTest.IsEnabled = false;
                var prod = _configData.Products[index];

                BuildList(prod);


                // LongRunning requests a dedicated thread, because each Test call returns its
                // result synchronously and the tests run one after another.
                Task t = new Task(() =>
              {

                  try
                  {

                      Log("MainWindow.btnTest_Click() - Product selected:" + prod.Title
                          + ", timeout:" + _configData.Timeout + ", useProxy:" + _configData.UseProxy + ", ProxyIP:" + _configData.ProxyIP + ", ProxyPort:" + _configData.ProxyPort);

                      foreach (var din in prod.Dependencies)
                      {

                          var test = _configData.ServerTests[din];
                          test.LogMethod = Log;
                          Log("MainWindow.btnTest_Click() - Starting test:" + test.Title);
                          // When UseProxy is on, a new proxy object is built for each dependency;
                          // otherwise null is passed to Test.
                          HTTPProxy proxy = null;
                          if (_configData.UseProxy)
                          {
                              proxy = new HTTPProxy(_configData.ProxyIP, _configData.ProxyPort);
                          }
                          var result = test.Test(proxy, _configData.Timeout);
                          // Status is set from this worker thread through the row linked in
                          // BuildList.
                          test.UIElement.Status = result;
                          Log("MainWindow.btnTest_Click() - result:" + result);


                          // TURN-style tests carry their own sub-tests. Rows for all of them are
                          // queued to the UI thread first, then each sub-test runs in order with
                          // the same proxy and timeout.
                          if (test is ServerTest_ClearSteth_TURNS)
                          {
                              foreach (var ti in (test as ServerTest_ClearSteth_TURNS).TURNServerTests)
                              {
                                  var li = new CustomListItem();
                                  li.Status = null;
                                  li.Title = ti.Title;
                                  ti.UIElement = li;
                                  // _listItemCol is bound to lvTests, so additions are dispatched
                                  // to the UI thread instead of made from this worker thread.
                                  this.Dispatcher.BeginInvoke(new Action(()=> {
                                      _listItemCol.Add(li);
                                  }));
                              }
                              foreach (var ti in (test as ServerTest_ClearSteth_TURNS).TURNServerTests)
                              {
                                  Log("MainWindow.btnTest_Click() - Starting test:" + ti.Title);
                                  ti.LogMethod = Log;
                                  result = ti.Test(proxy, _configData.Timeout);
                                  ti.UIElement.Status = result;
                                  Log("MainWindow.btnTest_Click() - result:" + result);
                              }
                              // The outer test's own result was already stored before its
                              // sub-tests ran.
                              continue;
                          }

                          // Same expansion as above, for the WebRTC TURN test type.
                          if (test is ServerTest_WebRTC_TURNS)
                          {
                              foreach (var ti in (test as ServerTest_WebRTC_TURNS).TURNServerTests)
                              {
                                  var li = new CustomListItem();
                                  li.Status = null;
                                  li.Title = ti.Title;
                                  ti.UIElement = li;
                                  this.Dispatcher.BeginInvoke(new Action(() => {
                                      _listItemCol.Add(li);
                                  }));
                              }
                              foreach (var ti in (test as ServerTest_WebRTC_TURNS).TURNServerTests)
                              {
                                  Log("MainWindow.btnTest_Click() - Starting test:" + ti.Title);
                                  ti.LogMethod = Log;
                                  result = ti.Test(proxy, _configData.Timeout);
                                  ti.UIElement.Status = result;
                                  Log("MainWindow.btnTest_Click() - result:" + result);
                              }
                              continue;
                          }
                      }

                  }
                  catch (Exception ex)
                  {
                      // Any exception ends the remaining tests for this run and is only logged.
                      Log("btnTest_Click() threw exception:" + ex.Message + ";" + ex.StackTrace);
                  }

                  // Runs after both success and a caught exception, so the button is re-enabled
                  // either way.
                  this.Dispatcher.BeginInvoke(new Action(() =>
                  {
                      btnTest.IsEnabled = true;
                  }));

              }, TaskCreationOptions.LongRunning);

                t.Start();

            }
        }

        private void Config_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateConfigFromUI();
        }

        private void Config_Checkbox_Click(object sender, RoutedEventArgs e)
        {
            UpdateConfigFromUI();
        }


        /// <summary>
        /// Copies the settings fields into _configData. Unparsable timeout or port text keeps the
        /// previous value, an unset checkbox counts as false, and the proxy IP text is taken as
        /// typed. The file is written even when no settings window is open.
        /// </summary>
        private void UpdateConfigFromUI()
        {
            if (_settingsWindow != null)
            {
                int timeout = 0;
                if (int.TryParse(_settingsWindow.txtConnectionTimeout.Text, out timeout))
                {
                    _configData.Timeout = timeout;
                }
                _configData.UseProxy = (_settingsWindow.cbUseProxy.IsChecked ?? false);
                _configData.ProxyIP = _settingsWindow.txtProxyIp.Text;
                int proxyPort = 0;
                if (int.TryParse(_settingsWindow.txtProxyPort.Text, out proxyPort))
                {
                    _configData.ProxyPort = proxyPort;
                }
            }

            _configManager.WriteConfigFile(_configData);
        }

        /// <summary>
        /// Writes the exception, its stack trace and every inner exception to a file named with the
        /// current local time in a fixed ProgramData folder, then ends the process.
        /// </summary>
        void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            try
            {
                string logDir = "C:\\ProgramData\\LANLEDEX GROUP LLC\\SellaLin";
                if (!Directory.Exists(logDir)) Directory.CreateDirectory(logDir);
                // hh is the 12-hour clock with no AM/PM marker, and FileMode.Append adds to an
                // existing report from the same second instead of replacing it.
                var path = logDir + "\\crashreport_" + System.DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss") + ".txt";
                using (FileStream fs = System.IO.File.Open(path, FileMode.Append))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        Exception e = (Exception)args.ExceptionObject;
                        var message = e.Message ?? "";
                        var stackTrace = e.StackTrace ?? "";
                        sw.WriteLine("EXCEPTION:" + message);
                        sw.WriteLine();
                        sw.WriteLine("STACKTRACE:" + stackTrace);
                        sw.WriteLine();

                        if (e.InnerException != null)
                        {
                            string innerMessage = "";
                            string innerStackTrace = "";

                            var inner = e.InnerException;
                            // Inner exceptions are numbered from 0, outermost first.
                            var i = 0;
                            while (inner != null)
                            {
                                innerMessage = inner.Message ?? "";
                                innerStackTrace = inner.StackTrace ?? "";

                                sw.WriteLine("[" + i + "]INNER EXCEPTION:" + innerMessage);
                                sw.WriteLine();
                                sw.WriteLine("[" + i + "]INNER STACKTRACE:" + innerStackTrace);
                                inner = inner.InnerException;
                                i++;
                            }
                        }

                        sw.WriteLine("-----------------");


                    }
                }
            }
            catch { }

            // Exit code 0 is used whether or not the report was written.
            Environment.Exit(0);

        }
        #endregion

        /// <summary>
        /// Writes each message both to the console and to the RenviVex log.
        /// </summary>
        private void Log(string msg)
        {
            Console.WriteLine(msg);
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ConsoleApp, msg);
        }



    }
}
