/*
 * Keeps at most one alert window and runs every show and close request on the thread of the given
 * dispatcher. Each public method checks CheckAccess; from another thread it calls itself again
 * through Dispatcher.Invoke, which waits for that call to finish. On the dispatcher thread the
 * work runs under aw_lock. A request made while an alert is open only replaces its text. The
 * window's Closed event clears the open flag, so the next request builds a fresh window.
 */
using System;

using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;

namespace VeldeVan
{
    public class AlertWindowController
    {
        AlertWindow aw;
        /// <summary>
        /// True from the moment a window is created until it is closed, either by Close or by the
        /// user.
        /// </summary>
        private bool isOpen { get; set; }
        object aw_lock;

        private Dispatcher _mainDispathcer;
        /// <summary>
        /// When true, the alert is placed by hand next to the owner instead of being given the
        /// owner, so it does not recentre itself over it.
        /// </summary>
        private bool _isDocked;

        private delegate void CloseDelegate();
        private delegate void ShowDelegate(MainWindow owner, string line);
        private delegate void ShowDialogDelegate(MainWindow owner, string line);

        public AlertWindowController(Dispatcher mainDispatcher, bool IsDocked = false)
        {
            _mainDispathcer = mainDispatcher;
            _isDocked = IsDocked;
            aw_lock = new object();
        }

        public void Show(MainWindow owner, string line)
        {
            if (_mainDispathcer.CheckAccess())
            {
                lock (aw_lock)
                {
                    if (!isOpen)
                    {
                        isOpen = true;
                        aw = new AlertWindow(owner);
                        // Docked placement example: owner Top 100 and Height 800 put the alert at
                        // Top 300, level with the owner's left edge.
                        if (_isDocked)
                        {
                            aw.Left = owner.Left;
                            aw.Top = owner.Height / 4 + owner.Top;
                        }
                        else
                            aw.Owner = owner;

                        aw.Topmost = true;
                        aw.SetAlertMessages(line);
                        // Resets the flag when the user closes the window, so the next Show
                        // creates a new window rather than writing to a closed one.
                        aw.Closed += (o, e) =>
                        {
                            isOpen = false;
                        };
                        aw.Show();
                    }
                    else
                        aw.SetAlertMessages(line);
                }
            }
            else
            {
                ShowDelegate d = Show;
                // Re-enters Show on the dispatcher thread; the calling thread waits until it has
                // run.
                _mainDispathcer.Invoke(d, new object[] { owner, line });
            }
        }

        public void ShowDialog(MainWindow owner, string line)
        {
            if (_mainDispathcer.CheckAccess())
            {
                lock (aw_lock)
                {
                    if (!isOpen)
                    {
                        isOpen = true;
                        aw = new AlertWindow(owner);
                        if (_isDocked)
                        {
                            aw.Left = owner.Left;
                            aw.Top = owner.Height / 4 + owner.Top;
                        }
                        else
                            aw.Owner = owner;

                        aw.Topmost = true;
                        aw.SetAlertMessages(line);
                        aw.Closed += (o,e) =>
                        {
                            isOpen = false;
                        };
                        // ShowDialog does not return until the alert is closed.
                        aw.ShowDialog();
                    }
                    else
                        aw.SetAlertMessages(line);
                }
            }
            else
            {
                ShowDialogDelegate d = ShowDialog;
                _mainDispathcer.Invoke(d, new object[] { owner, line });
            }
        }

        public void Close()
        {
            if (_mainDispathcer.CheckAccess())
            {
                lock (aw_lock)
                {
                    if (isOpen)
                    {
                        // The flag is cleared before closing, so the state reads as closed even if
                        // Close throws; that exception is caught and ignored.
                        isOpen = false;
                        try
                        {
                            aw.Close();
                        }
                        catch (Exception) { }
                    }
                }
            }
            else
            {
                CloseDelegate d = Close;
                _mainDispathcer.Invoke(d, new object[] { });
            }
        }
    }
}
