/*
 * Manages one warning window at a time on the thread of the given dispatcher, reached through
 * Dispatcher.Invoke from any other thread. Show always replaces the current window with a new one,
 * while ShowDialog only updates the text of a window that is already open. The Closed handler and
 * Close both clear the open flag, which IsOpen reads under ww_lock.
 */
using System;

using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;

namespace VeldeVan
{
    public class WarningWindowController
    {
        WarningWindow ww;
        private bool isOpen { get; set; }
        object ww_lock;

        private Dispatcher _mainDispathcer;

        private delegate void CloseDelegate();
        private delegate void ShowDelegate(MainWindow owner, string line);
        private delegate void ShowDialogDelegate(MainWindow owner, string line);

        public WarningWindowController(Dispatcher mainDispatcher)
        {
            _mainDispathcer = mainDispatcher;
            ww_lock = new object();
        }

        public void Show(MainWindow owner, string line)
        {
            if (_mainDispathcer.CheckAccess())
            {
                lock (ww_lock)
                {
                    // The lock is re-entrant for the same thread, so calling Close here while
                    // holding ww_lock does not block. The old window's flag is cleared before the
                    // new one is set.
                    if (isOpen)
                        this.Close();

                    isOpen = true;
                    ww = new WarningWindow(owner);
                    ww.Topmost = true;
                    ww.SetAlertMessages(line);
                    ww.Closed += (o, e) =>
                    {
                        isOpen = false;
                    };
                    // Show returns at once, unlike ShowDialog, so the caller keeps running while
                    // the warning is up.
                    ww.Show();
                }
            }
            else
            {
                ShowDelegate d = Show;
                _mainDispathcer.Invoke(d, new object[] { owner, line });
            }
        }

        public void ShowDialog(MainWindow owner, string line)
        {
            if (_mainDispathcer.CheckAccess())
            {
                WarningWindow dialog = null;
                lock (ww_lock)
                {
                    if (!isOpen)
                    {
                        isOpen = true;
                        ww = new WarningWindow(owner);
                        ww.Topmost = true;
                        ww.SetAlertMessages(line);
                        ww.Closed += (o, e) =>
                        {
                            isOpen = false;
                        };
                        // The dialog is shown after the lock is released so other threads are not
                        // blocked while it is open.
                        dialog = ww;
                    }
                    else
                        ww.SetAlertMessages(line);
                }
                // ShowDialog returns only when the warning is closed, so a call from another
                // thread through Invoke also waits that long.
                if (dialog != null)
                    dialog.ShowDialog();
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
                lock (ww_lock)
                {
                    if (isOpen)
                    {
                        // Cleared before closing so the flag is right even if Close throws; that
                        // exception is ignored.
                        isOpen = false;
                        try
                        {
                            ww.Close();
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

        /// <summary>
        /// Makes no dispatcher call, so any thread can read the flag. The answer may change as soon
        /// as the lock is released.
        /// </summary>
        public bool IsOpen()
        {
            bool ret = false;

            lock (ww_lock)
            {
                ret = isOpen;
            }

            return ret;
        }
    }
}
