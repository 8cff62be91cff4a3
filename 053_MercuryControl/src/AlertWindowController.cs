using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MercuryControl
{
    /// <summary>
    /// Shows one alert window at a time over the main window, from any thread (calls are run on
    /// the main dispatcher). An alert (showAlert) has a button to close it; a notice such as
    /// "Connecting to far-side" has none and stays until Close. While one is open, later calls
    /// only replace its two lines.
    /// </summary>
    public class AlertWindowController
    {
        private Dispatcher _mainDispatcher;
        private int _languageId;
        private object aw_lock = new object();
        private Window aw;
        private TextBlock _line1;
        private TextBlock _line2;
        private Button _btnClose;

        public AlertWindowController(Dispatcher mainDispatcher, int languageId)
        {
            _mainDispatcher = mainDispatcher;
            _languageId = languageId;
        }

        public void Show(bool showAlert, MainWindow owner, string line1, string line2)
        {
            _mainDispatcher.Invoke((Action)(() => { if (Open(showAlert, owner, line1, line2)) aw.Show(); }));
        }

        public void ShowDialog(bool showAlert, MainWindow owner, string line1, string line2)
        {
            _mainDispatcher.Invoke((Action)(() => { if (Open(showAlert, owner, line1, line2)) aw.ShowDialog(); }));
        }

        public void Close()
        {
            _mainDispatcher.Invoke((Action)(() =>
            {
                lock (aw_lock)
                {
                    if (aw != null)
                    {
                        Window w = aw;
                        aw = null;
                        try { w.Close(); } catch (Exception) { }
                    }
                }
            }));
        }

        /// <summary>
        /// Sets the lines; true when a new window was made and still has to be shown.
        /// </summary>
        private bool Open(bool showAlert, MainWindow owner, string line1, string line2)
        {
            lock (aw_lock)
            {
                bool isNew = aw == null;
                if (isNew)
                {
                    _line1 = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10, 10, 10, 0) };
                    _line2 = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10, 5, 10, 10) };
                    _btnClose = new Button { Margin = new Thickness(10), Width = 80,
                        Content = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-Close", "Close") };
                    StackPanel panel = new StackPanel();
                    panel.Children.Add(_line1);
                    panel.Children.Add(_line2);
                    panel.Children.Add(_btnClose);
                    Window w = new Window { Content = panel, Width = 320, SizeToContent = SizeToContent.Height,
                        WindowStyle = WindowStyle.ToolWindow, Topmost = true, Title = owner.Title,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    if (owner.IsLoaded)
                        w.Owner = owner;
                    _btnClose.Click += (o, e) => Close();
                    w.Closed += (o, e) => { lock (aw_lock) { if (aw == w) aw = null; } };
                    aw = w;
                }
                _line1.Text = line1;
                _line2.Text = line2;
                _btnClose.Visibility = showAlert ? Visibility.Visible : Visibility.Collapsed;
                return isNew;
            }
        }
    }
}
