using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics;

using System.Threading;
using ZalsaNex;
using RenviVex;

namespace CVLConnect
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private EC_Connection _EC_Connection;
        private decimal _userID;
        private int _conferenceID;
        private string _userName;
        private ObservableCollection<Listener> _listenerCol;
        private enum ResizeDirection { Left = 1, Right = 2, Top = 3, TopLeft = 4, TopRight = 5, Bottom = 6, BottomLeft = 7, BottomRight = 8 }
        private delegate void SetLabelContentDelegate(Label lbl, string value);
        private delegate void SetGridVisibilityDelegate(Grid g, Visibility value);
        private delegate void AddListenerDelegate(Listener user);
        private delegate void RemoveListenerDelegate(Listener user);
        private delegate void ClearListenerColDelegate();

        public MainWindow()
        {
            InitializeComponent();
            Logger.Instance.SetProjectName("CVLConnect", "");
            Log(LogMsgSource.EventLog, "MainWindow() - Starting...");


            _listenerCol = new ObservableCollection<Listener>();
            lvListeners.ItemsSource = _listenerCol;
            
            this.SourceInitialized += new EventHandler(InitializeWindowSource);
            _EC_Connection = new EC_Connection(EC_MessageHandler);
            Thread t = new Thread(AlwaysConnectedToEncounterConnection);
            t.Name = "Always Connected To Remote Server";
            t.IsBackground = true;
            t.Start();
        }
        private void Log(LogMsgSource type, string message)
        {
            Logger.Instance.log(type, message);
        }

        /// <summary>
        /// Polls once a second for the life of the process and reconnects whenever the link is
        /// down; because the thread is a background thread, it never keeps the process alive.
        /// </summary>
        private void AlwaysConnectedToEncounterConnection()
        {
            bool lastConnectVal = false;
            while (true)
            {
                bool curConnectVal = _EC_Connection.ConnectToEncounterConnection();

                // Acts only on a change of state, so a disconnect resets the session once instead
                // of on every poll; lastConnectVal starts as false, so the first successful
                // connect is only logged.
                if (curConnectVal != lastConnectVal)
                {
                    lastConnectVal = curConnectVal;
                    Log(LogMsgSource.EventLog, "MainWindow.AlwaysConnectedToEncounterConnection() connected: " + lastConnectVal);
                    if (!lastConnectVal)
                    {
                        // The session fields are written here on the polling thread and also from
                        // the message handler, with no locking between the two.
                        _userID = 0;
                        _conferenceID = 0;
                        _userName = "";
                        ClearListenerCol();

                        SetLabelContent(lblStatus, "Disconnected");
                        SetGridVisibility(gEmail, Visibility.Collapsed);
                        Log(LogMsgSource.EventLog, "MainWindow.AlwaysConnectedToEncounterConnection() Disconnected from the server!!?!");
                    }
                }
                Thread.Sleep(1000);
            }

        }

        /// <summary>
        /// Called on the connection's receive thread. UI changes therefore go through the
        /// dispatcher helpers, but _listenerCol is read here directly.
        /// </summary>
        private void EC_MessageHandler(byte[] msg, MessageHeaderData mhd)
        {

            try
            {
                switch (mhd.CommandId)
                {
                    case CapSureRemoteCmd.EnterpriseConnectReqCmd:
                        EnterpriseConnectReq ecreq = new EnterpriseConnectReq();
                        ecreq.InitfromXml(msg, mhd);
                        // A connect request replaces the current session and empties the list. The
                        // status stays at "Connecting..." until a successful response arrives that
                        // carries the same user id.
                        _userID = ecreq._userId;
                        _conferenceID = ecreq._conferenceId;
                        _userName = ecreq._userName;
                        ClearListenerCol();

                        SetLabelContent(lblStatus, "Connecting...");
                        Log(LogMsgSource.EventLog, "MainWindow.EC_MessageHandler().EnterpriseConnectReqCmd - Attempting to connect to the server as UserID: " + _userID + ", Username:" + _userName + ", ConfID:" + _conferenceID);
                        break;
                    case CapSureRemoteCmd.EnterpriseConnectRespCmd:
                        EnterpriseConnectResp ecresp = new EnterpriseConnectResp();
                        ecresp.InitfromXml(msg, mhd);
                        if ((ecresp.GetStatusResult() == CapSureRemoteCmdResult.Success) && (ecresp._userId == _userID))
                        {
                            SetLabelContent(lblStatus, "Waiting for clients...");
                            SetGridVisibility(gEmail, Visibility.Visible);
                            Log(LogMsgSource.EventLog, "MainWindow.EC_MessageHandler().EnterpriseConnectRespCmd - Connected to the server! Waiting for clients.");
                        }
                        break;
                    case CapSureRemoteCmd.ConfStatusChangeNotifCmd:
                        ConfStatusChangeNotif csc = new ConfStatusChangeNotif();
                        csc.InitfromXml(msg, mhd);
                        // Notifications for any other conference are ignored. While disconnected,
                        // _conferenceID is 0, so only a notification with conference id 0 would
                        // match.
                        if (csc._conferenceId == _conferenceID)
                        {
                            // The session ends when the whole conference ends or when this user
                            // disconnects. Events about other users only change the list, and
                            // events about this user of any other kind are ignored.
                            if ((csc._changeAction == ChangeActionEnum.ConfClosing) ||
                                ((csc._userId == _userID) && (csc._changeAction == ChangeActionEnum.UserLeaving)))
                            {
                                _userID = 0;
                                _conferenceID = 0;
                                _userName = "";
                                ClearListenerCol();

                                SetLabelContent(lblStatus, "Disconnected");
                                SetGridVisibility(gEmail, Visibility.Collapsed);
                                Log(LogMsgSource.EventLog, "MainWindow.EC_MessageHandler().ConfStatusChangeNotifCmd - Conference closed!");
                            }
                            else if (csc._userId != _userID)
                            {
                                if (csc._changeAction == ChangeActionEnum.UserAdded)
                                {
                                    // The count is read before any earlier add has run on the UI
                                    // thread. Two joins arriving close together can therefore both
                                    // see 0, which only repeats the label change.
                                    if (_listenerCol.Count == 0)
                                    {
                                        SetLabelContent(lblStatus, "Connected");
                                        SetGridVisibility(gEmail, Visibility.Collapsed);
                                    }

                                    //Delete the previous entry if exists - really shouldnt happen
                                    Listener l = _listenerCol.FirstOrDefault(o => o.UserID == csc._userId);
                                    // Removal and re-add are both queued to the UI thread in that
                                    // order, so a repeated join leaves one entry with the newer
                                    // name.
                                    if (l != null) 
                                        RemoveListener(l);

                                    // Equals is called on _userName, so a null name throws and is
                                    // caught below, and that participant is never added.
                                    string name = ((csc._userName.Equals("")) ? "Unknown" : csc._userName);
                                    l = new Listener(name, csc._userId);
                                    AddListener(l);
                                }
                                else if (csc._changeAction == ChangeActionEnum.UserLeaving)
                                {
                                    Listener l = _listenerCol.FirstOrDefault(o => o.UserID == csc._userId);
                                    if (l != null)
                                        RemoveListener(l);
                                }
                            }
                        }
                        break;
                    
                    // Push messages are deliberately ignored, without the log entry that unknown
                    // commands get.
                    case CapSureRemoteCmd.GenericPushMessageToClientCmd:
                        break;
                    default:
                        Log(LogMsgSource.EventLog, "MainWindow.EC_MessageHandler() - Received unhandled message: " + mhd.CommandId);
                        break;
                }
            }
            catch (Exception e)
            {
                Log(LogMsgSource.ErrorLog, "MainWindow.EC_MessageHandler() - threw exception: " + e.Message + ";" + e.StackTrace);
            }
        }


        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void imgMin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void rs_MouseMove(object sender, MouseEventArgs e)
        {
            Rectangle rs = (Rectangle)sender;

            // Every rectangle other than top and bottom falls back to Top. rs_Left and rs_Right
            // have no MouseMove handler, so in practice only those two reach this code.
            ResizeDirection rd = ResizeDirection.Top;

            switch (rs.Name)
            {
                case "rs_Bottom":
                    Cursor = Cursors.SizeNS;
                    rd = ResizeDirection.Bottom;
                    break;
                case "rs_Top":
                    Cursor = Cursors.SizeNS;
                    rd = ResizeDirection.Top;
                    break;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
                this.ResizeWindow(rd);
        }
        /// <summary>
        /// Only sets the resize cursor; the actual resize starts in rs_MouseMove while the left
        /// button is held.
        /// </summary>
        private void rs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle rs = (Rectangle)sender;
            switch (rs.Name)
            {
                case "rs_Bottom":
                    Cursor = Cursors.SizeNS;
                    break;
                case "rs_Top":
                    Cursor = Cursors.SizeNS;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The resize cursor is kept while a drag is in progress, so it does not flicker when the
        /// pointer leaves the thin edge.
        /// </summary>
        private void rs_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                Cursor = Cursors.Arrow;
        }

        private HwndSource hwndSource;
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }
        private void ResizeWindow(ResizeDirection direction)
        {
            // Sends WM_SYSCOMMAND (0x112) with SC_SIZE (61440) plus the ResizeDirection value,
            // which is why the enum values start at 1 and follow the system's edge order.
            // hwndSource is null until SourceInitialized has fired.
            SendMessage(hwndSource.Handle, 0x112, (IntPtr)(61440 + direction), IntPtr.Zero);
        }

        /// <summary>
        /// Each helper runs immediately on the UI thread or otherwise queues itself there with
        /// BeginInvoke. Calls queued from one thread keep their order, but the caller does not wait
        /// for them.
        /// </summary>
        private void AddListener(Listener user)
        {
            if (this.Dispatcher.CheckAccess())
                _listenerCol.Add(user);
            else
            {
                AddListenerDelegate d = new AddListenerDelegate(AddListener);
                this.Dispatcher.BeginInvoke(d, new object[] { user });
            }
        }

        private void RemoveListener(Listener user)
        {
            if (this.Dispatcher.CheckAccess())
                _listenerCol.Remove(user);
            else
            {
                RemoveListenerDelegate d = new RemoveListenerDelegate(RemoveListener);
                this.Dispatcher.BeginInvoke(d, new object[] { user });
            }
        }

        private void ClearListenerCol()
        {
            if (this.Dispatcher.CheckAccess())
                _listenerCol.Clear();
            else
            {
                ClearListenerColDelegate d = new ClearListenerColDelegate(ClearListenerCol);
                this.Dispatcher.BeginInvoke(d, new object[] { });
            }
        }

        private void SetLabelContent(Label lbl, string value)
        {
            if (this.Dispatcher.CheckAccess())
                lbl.Content = value;
            else
            {
                SetLabelContentDelegate d = new SetLabelContentDelegate(SetLabelContent);
                this.Dispatcher.BeginInvoke(d, new object[] { lbl, value });
            }
        }
        private void SetGridVisibility(Grid g, Visibility value)
        {
            if (this.Dispatcher.CheckAccess())
                g.Visibility = value;
            else
            {
                SetGridVisibilityDelegate d = new SetGridVisibilityDelegate(SetGridVisibility);
                this.Dispatcher.BeginInvoke(d, new object[] { g, value });
            }
        }

        /// <summary>
        /// Runs on the UI thread and sends even when disconnected; the button is only shown once a
        /// successful connect response has arrived.
        /// </summary>
        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            EnterpriseSendEmailReq msg = new EnterpriseSendEmailReq();
            msg.Init(ApplicationEndpoint.SecureGateway, ApplicationEndpoint.Enterprise);
            byte[] msgBytes = msg.GetXml();
            _EC_Connection.SendToRemote(msgBytes);
        }
    }
}
