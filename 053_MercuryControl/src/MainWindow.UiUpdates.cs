/*
 * Handles the language menu, a few option controls, choice of a TURN server, the
 * thread-marshalling accessors for WPF controls, and the replies in the audio connection
 * handshake. Nearly every accessor follows one pattern: off the UI thread, it wraps itself in a
 * delegate and runs synchronously on the control's dispatcher. That call re-enters the same method
 * on the UI thread, where it reads or sets the property. In the handshake,
 * ProcessAudioConnectionResp starts a background thread that passes the response to the socket
 * utilities. Respond2AudioConnReq_Success and ProcessAudioConnectionEstabMsg then record the
 * connected state in CSConfig.StateFlags and on the btnRemote tooltip.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO.Ports;
using System.Threading;
using System.Windows.Interop;


using MercuryControl;
using MercuryDebugWindow;
using MercuryAudio;
using ZalsaNex;
using ISteth;
using RenviVex;
using GMLocalizationLib;
using ObleBex;

using CSConfiguration; // put the Steth in this namespace



namespace MercuryControl
{
    public partial class MainWindow : Window
    {
        #region language
        
        private void imgLanguage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // PlacementTarget is set before IsOpen so the context menu opens positioned against
            // the element that was clicked rather than at its default target.
            cmUserStatus.PlacementTarget = (UIElement)sender;
            cmUserStatus.IsOpen = true;
        }

        /// <summary>
        /// Every language handler runs the same four steps: store the id, refresh the control
        /// texts, save the id to the config file, and send the language to the client connection.
        /// _languageId must be assigned first, because the localized lookups in this class pass
        /// _languageId to GetLocalizedString.
        /// </summary>
        private void miEnglish_Click(object sender, RoutedEventArgs e)
        {
            _languageId = 0;
            SetControlLocalization();
            // ConfigData.Instance is a shared singleton; the new id is put on it and then saved
            // through WriteConfigFile.
            ConfigData configData = ConfigData.Instance;
            configData.LanguageId = _languageId;
            configData.WriteConfigFile();
            // The local change and the file write both happen before this request is sent.
            _clientConnection.SendSetLocalizedLangReq(LanguageEnum.English);
        }
        private void miPortuguese_Click(object sender, RoutedEventArgs e)
        {
            _languageId = 1;
            SetControlLocalization();
            ConfigData configData = ConfigData.Instance;
            configData.LanguageId = _languageId;
            configData.WriteConfigFile();
            _clientConnection.SendSetLocalizedLangReq(LanguageEnum.Portuguese);
        }
        private void miEspanol_Click(object sender, RoutedEventArgs e)
        {
            _languageId = 2;
            SetControlLocalization();
            ConfigData configData = ConfigData.Instance;
            configData.LanguageId = _languageId;
            configData.WriteConfigFile();
            _clientConnection.SendSetLocalizedLangReq(LanguageEnum.Spanish);
        }
        private void miFrancais_Click(object sender, RoutedEventArgs e)
        {
            _languageId = 3;
            SetControlLocalization();
            ConfigData configData = ConfigData.Instance;
            configData.LanguageId = _languageId;
            configData.WriteConfigFile();
            _clientConnection.SendSetLocalizedLangReq(LanguageEnum.French);
        }
        private void miGerman_Click(object sender, RoutedEventArgs e)
        {
            // German is stored as 5, skipping 4, while the other handlers use 0 to 3; this stored
            // number is what later GetLocalizedString calls receive.
            _languageId = 5;
            SetControlLocalization();
            ConfigData configData = ConfigData.Instance;
            configData.LanguageId = _languageId;
            configData.WriteConfigFile();
            _clientConnection.SendSetLocalizedLangReq(LanguageEnum.German);
        }
        #endregion
        //--------------------------------------------------------------------------------
        #region Button/Checkbox Events
        private void BypassSTUN_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking and unchecking both go to HandlePersistentUIItems, so either state change
            // is handled by the same routine with the same sender.
            HandlePersistentUIItems(sender, e);
        }
        private void BypassSTUN_CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            HandlePersistentUIItems(sender, e);
        }

        private void cbThinklabs_Checked(object sender, RoutedEventArgs e)
        {
            // The flag is set before SetIcons runs, so the icon refresh sees the new value.
            CSConfig.StateFlags.ThinklabsSteth = true;
            SetIcons();
        }
        private void cbThinklabs_Unchecked(object sender, RoutedEventArgs e)
        {
            CSConfig.StateFlags.ThinklabsSteth = false;
            SetIcons();
        }

        /// <summary>
        /// When focus leaves the override checkbox, _localIP is recomputed: it takes the typed
        /// address if the box is checked, otherwise the value of GetRecommendedIp.
        /// </summary>
        private void cbOverrideLocalIp_LostFocus(object sender, RoutedEventArgs e)
        {
            if (GetCheckBoxIsChecked(cbOverrideLocalIp))
            {
                _localIP = GetTextBox(txtOverrideLocalIp);
            }
            else
            {
                _localIP = GetRecommendedIp();
            }
        }

        /// <summary>
        /// Uses the same address choice as the checkbox handler and takes the text as typed; it
        /// then passes the event on to HandlePersistentUIItems.
        /// </summary>
        private void txtOverrideLocalIp_LostFocus(object sender, RoutedEventArgs e)
        {
            if (GetCheckBoxIsChecked(cbOverrideLocalIp))
            {
                _localIP = GetTextBox(txtOverrideLocalIp);
            }
            else
            {
                _localIP = GetRecommendedIp();
            }

            HandlePersistentUIItems(sender, e);
        }
        #endregion

        #region GetPreferredTURNServer
        /// <summary>
        /// Returns the first entry in _sortedServerList whose type string equals "UDP" or "TCP", so
        /// the list's order decides which server is preferred. For example, entries TCP A, UDP B,
        /// UDP C give B for UDP and A for TCP. Any other connection type, or no match, gives null.
        /// </summary>
        Server GetPreferredTURNServer(AudioConnectionType Type)
        {
            string sType = "";

            // Only UDP and TCP map to a server type string; types such as P2P return null before
            // the list is searched.
            if (Type == AudioConnectionType.UDP) sType = "UDP";
            else if (Type == AudioConnectionType.TCP) sType = "TCP";
            else return null;

            for (int i = 0; i < _sortedServerList.Count(); i++)
            {
                // The use of .Value shows that the list holds key/value pairs; the key order is
                // the sort that decides preference.
                Server Serv = _sortedServerList.ElementAt(i).Value;
                if (Serv.type == sType) return Serv;
            }

            return null;
        }

        /// <summary>
        /// Matches the same way as the Server-returning overload but hands back the address and
        /// port through ref parameters. IP is reset to "" and Port to -1 first, so a false result
        /// always leaves those values in place.
        /// </summary>
        bool GetPreferredTURNServer(AudioConnectionType Type, ref string IP, ref int Port)
        {
            IP = "";
            Port = -1;
            string sType = "";

            if (Type == AudioConnectionType.UDP) sType = "UDP";
            else if (Type == AudioConnectionType.TCP) sType = "TCP";
            else return false;

            for (int i = 0; i < _sortedServerList.Count(); i++)
            {
                Server Serv = _sortedServerList.ElementAt(i).Value;
                if (Serv.type == sType)
                {
                    IP = Serv.ip;
                    Port = Serv.port;
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region WPF Update functions

        #region buttons

        public void SetButtonEnable(Button btn, bool value)
        {
            // Each accessor below uses this check. Off the UI thread, it builds a delegate to
            // itself and calls Invoke on the control's dispatcher, which blocks until the
            // re-entered call has set the property on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                SetButtonEnableDelegate dlg = new SetButtonEnableDelegate(SetButtonEnable);
                btn.Dispatcher.Invoke(dlg, new object[] { btn, value });
            }
            else
            {
                btn.IsEnabled = value;
            }
        }
        void ShowWindow(Window w)
        {
            // Show opens the window without blocking; when marshalled, the caller waits only until
            // Show returns.
            if (!Dispatcher.CheckAccess())
            {
                ShowWindowDelegate dlg = new ShowWindowDelegate(ShowWindow);
                w.Dispatcher.Invoke(dlg, new object[] { w });
            }
            else
            {
                w.Show();
            }
        }
        #endregion

        #region CheckBoxes

        void SetCheckBoxIsChecked(CheckBox control, bool isChecked)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetCheckBoxIsCheckedDelegate dlg = new SetCheckBoxIsCheckedDelegate(SetCheckBoxIsChecked);
                control.Dispatcher.Invoke(dlg, new object[] { control, isChecked });
            }
            else
            {
                control.IsChecked = isChecked;
            }
        }
        /// <summary>
        /// In getters, Invoke returns the re-entered call's result as object, which is cast back.
        /// IsChecked is a nullable bool, so casting it throws if the checkbox is in the
        /// indeterminate state.
        /// </summary>
        bool GetCheckBoxIsChecked(CheckBox control)
        {
            bool isChecked = false;
            if (!Dispatcher.CheckAccess())
            {
                GetCheckBoxIsCheckedDelegate dlg = new GetCheckBoxIsCheckedDelegate(GetCheckBoxIsChecked);
                isChecked = (bool)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                isChecked = (bool)control.IsChecked;
            }
            return isChecked;
        }
        void SetCheckBoxIsEnabled(CheckBox control, bool isEnabled)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetCheckBoxIsEnabledDelegate dlg = new SetCheckBoxIsEnabledDelegate(SetCheckBoxIsEnabled);
                control.Dispatcher.Invoke(dlg, new object[] { control, isEnabled });
            }
            else
            {
                control.IsEnabled = isEnabled;
            }
        }
        /// <summary>
        /// Works like GetCheckBoxIsChecked, but IsEnabled is a plain bool, so no null case arises.
        /// </summary>
        bool GetCheckBoxIsEnabled(CheckBox control)
        {
            bool isEnabled = false;
            if (!Dispatcher.CheckAccess())
            {
                GetCheckBoxIsEnabledDelegate dlg = new GetCheckBoxIsEnabledDelegate(GetCheckBoxIsEnabled);
                isEnabled = (bool)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                isEnabled = control.IsEnabled;
            }
            return isEnabled;
        }

        void SetCheckBoxText(CheckBox control, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetCheckBoxTextDelegate dlg = new SetCheckBoxTextDelegate(SetCheckBoxText);
                control.Dispatcher.Invoke(dlg, new object[] { control, text });
            }
            else
            {
                control.Content = text;
            }
        }
        #endregion
        #region TabItems
        /// <summary>
        /// Header text and font size are always applied, but width is changed only when it is
        /// greater than zero; passing 0 or a negative value keeps the current width.
        /// </summary>
        void SetTabItemHeader(TabItem control, string text, int width, int fontSize)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetTabItemHeaderDelegate dlg = new SetTabItemHeaderDelegate(SetTabItemHeader);
                control.Dispatcher.Invoke(dlg, new object[] { control, text, width, fontSize });
            }
            else
            {
                control.Header = text;
                control.FontSize = fontSize;
                if (width > 0) control.Width = width;
            }
        }
        #endregion

        #region RadioButtons

        void SetRadioButtonIsChecked(RadioButton control, bool isChecked)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetRadioButtonIsCheckedDelegate dlg = new SetRadioButtonIsCheckedDelegate(SetRadioButtonIsChecked);
                control.Dispatcher.Invoke(dlg, new object[] { control, isChecked });
            }
            else
            {
                control.IsChecked = isChecked;
            }
        }
        /// <summary>
        /// As with checkboxes, casting the nullable IsChecked throws when it is null.
        /// </summary>
        bool GetRadioButtonIsChecked(RadioButton control)
        {
            bool isChecked = false;
            if (!Dispatcher.CheckAccess())
            {
                GetRadioButtonIsCheckedDelegate dlg = new GetRadioButtonIsCheckedDelegate(GetRadioButtonIsChecked);
                isChecked = (bool)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                isChecked = (bool)control.IsChecked;
            }
            return isChecked;
        }
        void SetRadioButtonIsEnabled(RadioButton control, bool isEnabled)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetRadioButtonIsEnabledDelegate dlg = new SetRadioButtonIsEnabledDelegate(SetRadioButtonIsEnabled);
                control.Dispatcher.Invoke(dlg, new object[] { control, isEnabled });
            }
            else
            {
                control.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Read on the UI thread in the same way as GetComboBoxIsEnabled.
        /// </summary>
        bool GetRadioButtonIsEnabled(RadioButton control)
        {
            bool isEnabled = false;
            if (!Dispatcher.CheckAccess())
            {
                GetRadioButtonIsEnabledDelegate dlg = new GetRadioButtonIsEnabledDelegate(GetRadioButtonIsEnabled);
                isEnabled = (bool)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                isEnabled = control.IsEnabled;
            }
            return isEnabled;
        }

        void SetRadioButtonText(RadioButton control, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetRadioButtonTextDelegate dlg = new SetRadioButtonTextDelegate(SetRadioButtonText);
                control.Dispatcher.Invoke(dlg, new object[] { control, text });
            }
            else
            {
                control.Content = text;
            }
        }
        #endregion
        #region ComboBoxes

        public void SetComboBoxIsEnabled(ComboBox control, bool isEnabled)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetComboBoxIsEnabledDelegate dlg = new SetComboBoxIsEnabledDelegate(SetComboBoxIsEnabled);
                control.Dispatcher.Invoke(dlg, new object[] { control, isEnabled });
            }
            else
            {
                control.IsEnabled = isEnabled;
            }
        }

        bool GetComboBoxIsEnabled(ComboBox control)
        {
            bool isEnabled = false;
            if (!Dispatcher.CheckAccess())
            {
                GetComboBoxIsEnabledDelegate dlg = new GetComboBoxIsEnabledDelegate(GetComboBoxIsEnabled);
                isEnabled = (bool)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                isEnabled = control.IsEnabled;
            }
            return isEnabled;
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected; the starting 0 is always overwritten by
        /// one of the branches.
        /// </summary>
        int GetComboBoxSelectedIndex(ComboBox control)
        {
            int selectedIndex = 0;
            if (!Dispatcher.CheckAccess())
            {
                GetComboBoxSelectedIndexDelegate dlg = new GetComboBoxSelectedIndexDelegate(GetComboBoxSelectedIndex);
                selectedIndex = (int)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                selectedIndex = control.SelectedIndex;
            }
            return selectedIndex;
        }

        /// <summary>
        /// Returns null when the combo box has no selection.
        /// </summary>
        object GetComboBoxSelectedItem(ComboBox control)
        {
            object selectedItem = null;
            if (!Dispatcher.CheckAccess())
            {
                GetComboBoxSelectedItemDelegate dlg = new GetComboBoxSelectedItemDelegate(GetComboBoxSelectedItem);
                selectedItem = control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                selectedItem = control.SelectedItem;
            }
            return selectedItem;
        }

        /// <summary>
        /// Gives "" when no input device is selected; otherwise it gives the ToString of the
        /// selected item. The index and the item are read in two separate marshalled calls.
        /// </summary>
        public string GetAudioInDeviceSelected()
        {
            string audio_dev = "";
            int selectedIndex = GetComboBoxSelectedIndex(cbAudioInput);
            if (selectedIndex != -1)
                audio_dev = GetComboBoxSelectedItem(cbAudioInput).ToString();
            return audio_dev;
        }

        /// <summary>
        /// Same as GetAudioInDeviceSelected, but for cbAudioOutput.
        /// </summary>
        string GetAudioOutDeviceSelected()
        {
            string audio_dev = "";
            int selectedIndex = GetComboBoxSelectedIndex(cbAudioOutput);
            if (selectedIndex != -1)
                audio_dev = GetComboBoxSelectedItem(cbAudioOutput).ToString();
            return audio_dev;
        }

        #endregion

        void ChangeTxtbText(TextBox txtb, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                ChangeTxtbTextDelegate dlg = new ChangeTxtbTextDelegate(ChangeTxtbText);
                // The delegate returns nothing, so Invoke returns null into the local txtb, which
                // is not read after this point.
                txtb = (TextBox)txtb.Dispatcher.Invoke(dlg, new object[] { txtb, text });
            }
            else
            {
                txtb.Text = text;
            }
        }

        void SetGridVisibility(Grid control, Visibility vis)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetGridVisibilityDelegate dlg = new SetGridVisibilityDelegate(SetGridVisibility);
                control.Dispatcher.Invoke(dlg, new object[] { control, vis });
            }
            else
            {
                control.Visibility = vis;
            }
        }

        void SetBorderVisibility(Border control, Visibility vis)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetBorderVisibilityDelegate dlg = new SetBorderVisibilityDelegate(SetBorderVisibility);
                control.Dispatcher.Invoke(dlg, new object[] { control, vis });
            }
            else
            {
                control.Visibility = vis;
            }
        }

        void SetImageMargin(Image control, Thickness pos)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetImageMarginDelegate dlg = new SetImageMarginDelegate(SetImageMargin);
                control.Dispatcher.Invoke(dlg, new object[] { control, pos });
            }
            else
            {
                control.Margin = pos;
            }
        }

        /// <summary>
        /// The int height is widened to the control's double Height.
        /// </summary>
        void SetGridHeight(Grid control, int h)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetGridHeightDelegate dlg = new SetGridHeightDelegate(SetGridHeight);
                control.Dispatcher.Invoke(dlg, new object[] { control, h });
            }
            else
            {
                control.Height = h;
            }
        }

        void SetImgToolTip(Image control, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetImgToolTipDelegate dlg = new SetImgToolTipDelegate(SetImgToolTip);
                control.Dispatcher.Invoke(dlg, new object[] { control, text });
            }
            else
            {
                control.ToolTip = text;
            }
        }

        /// <summary>
        /// ToolTip is cast to string, so an unset tooltip gives null and a non-string tooltip
        /// object throws InvalidCastException. The establishment and success handlers append text
        /// to this value.
        /// </summary>
        string GetImgToolTip(Image control)
        {
            string returnValue = "";
            if (!Dispatcher.CheckAccess())
            {
                GetImgToolTipDelegate dlg = new GetImgToolTipDelegate(GetImgToolTip);
                returnValue = (string)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                // A direct cast, unlike the ToString calls elsewhere in this class.
                returnValue = (string)control.ToolTip;
            }
            return returnValue;
        }

        void SetLabel(Label control, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetLabelDelegate dlg = new SetLabelDelegate(SetLabel);
                control.Dispatcher.Invoke(dlg, new object[] { control, text });
            }
            else
            {
                control.Content = text;
            }
        }
        void SetComboBoxItemContent(ComboBoxItem control, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetComboBoxItemContentDelegate dlg = new SetComboBoxItemContentDelegate(SetComboBoxItemContent);
                control.Dispatcher.Invoke(dlg, new object[] { control, text });
            }
            else
            {
                control.Content = text;
            }
        }
        void SetButtonText(Button control, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetButtonTextDelegate dlg = new SetButtonTextDelegate(SetButtonText);
                control.Dispatcher.Invoke(dlg, new object[] { control, text });
            }
            else
            {
                control.Content = text;
            }
        }
        void SetSliderToolTip(Slider control, string text)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetSliderToolTipDelegate dlg = new SetSliderToolTipDelegate(SetSliderToolTip);
                control.Dispatcher.Invoke(dlg, new object[] { control, text });
            }
            else
            {
                control.ToolTip = text;
            }
        }
        /// <summary>
        /// Content is cast to string, so a button whose content is not a string throws.
        /// </summary>
        string GetButtonText(Button control)
        {
            string returnValue = "";
            if (!Dispatcher.CheckAccess())
            {
                GetButtonTextDelegate dlg = new GetButtonTextDelegate(GetButtonText);
                returnValue = (string)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                returnValue = (string)control.Content;
            }
            return returnValue;
        }

        /// <summary>
        /// Read on the UI thread like the other getters; _localIP is taken from here when the
        /// override is checked.
        /// </summary>
        string GetTextBox(TextBox control)
        {
            string returnValue = "";
            if (!Dispatcher.CheckAccess())
            {
                GetTextBoxDelegate dlg = new GetTextBoxDelegate(GetTextBox);
                returnValue = (string)control.Dispatcher.Invoke(dlg, new object[] { control });
            }
            else
            {
                returnValue = control.Text;
            }
            return returnValue;
        }


        #region Image Update functions

        void SetImageVisibility(Image control, Visibility vis)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetImageVisibilityDelegate dlg = new SetImageVisibilityDelegate(SetImageVisibility);
                control.Dispatcher.Invoke(dlg, new object[] { control, vis });
            }
            else
            {
                control.Visibility = vis;
            }
        }

        void SetImage(Image img, string imgPath)
        {

            if (!Dispatcher.CheckAccess())
            {
                SetImageDelegate dlg = new SetImageDelegate(SetImage);
                img.Dispatcher.Invoke(dlg, new object[] { img, imgPath });
            }
            else
            {
                try
                {
                    string imgFile = string.Format("pack://application:,,,/MercuryControl;{0}", imgPath);
                    img.Source = new ImageSourceConverter().ConvertFromString(imgFile) as ImageSource;
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Looks up the brush only in the grid's own Resources dictionary by key; a key missing
        /// there gives a null background.
        /// </summary>
        void SetBackgroundToResource(Grid g, string brushKey)
        {
            if (!Dispatcher.CheckAccess())
            {
                SetBackgroundToResourceDelegate dlg = new SetBackgroundToResourceDelegate(SetBackgroundToResource);
                g.Dispatcher.Invoke(dlg, new object[] { g, brushKey });
            }
            else
            {
                g.Background = (Brush)g.Resources[brushKey];
            }
        }

        #endregion

        #region misc

        /// <summary>
        /// The starting 0 is overwritten by one of the branches; it is never returned as is.
        /// </summary>
        double GetSliderValue(Slider Sldr)
        {
            double Value = 0;
            if (!Dispatcher.CheckAccess())
            {
                GetSliderValueDelegate dlg = new GetSliderValueDelegate(GetSliderValue);
                Value = (double)Sldr.Dispatcher.Invoke(dlg, new object[] { Sldr });
            }
            else
            {
                Value = Sldr.Value;
            }
            return Value;
        }

        /// <summary>
        /// Builds a left-button MouseButtonEventArgs with timestamp 100 and raises it as the
        /// MouseDown routed event on the image, so handlers of that event run as if the image had
        /// been pressed.
        /// </summary>
        public void RaiseImageMouseDownEvent(Image img)
        {
            if (!Dispatcher.CheckAccess())
            {
                RaiseImageMouseDownEventDelegate dlg = new RaiseImageMouseDownEventDelegate(RaiseImageMouseDownEvent);
                img.Dispatcher.Invoke(dlg, new object[] { img });
            }
            else
            {
                MouseButtonEventArgs newEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 100, MouseButton.Left);
                newEventArgs.RoutedEvent = Image.MouseDownEvent;
                img.RaiseEvent(newEventArgs);
            }
        }

        #endregion
        #endregion

        // ==================================================
        // Audio HandShake
        //

        void Respond2AudioConnResp(object resp)
        {
            // Runs on the Respond2UdpConnResp background thread, with the response passed as an
            // object. It forwards the response and failure callback to the socket utilities and
            // marks this side as sender. Any exception, including a failed cast, ends in the catch
            // block, which writes a localized error tooltip to btnRemote through the marshalled
            // setter.
            RenviVex.Logger.Instance.log(LogMsgSource.ThisApp, "Entering Respond2AudioConnResp");

            try
            {
                AudioConnectionResp ucResp = (AudioConnectionResp)resp;

                if (ucResp != null)
                {
                    // Respond2AudioConnResp_Failure is passed along as the callback for the socket
                    // layer to use when handling the response fails.
                    MercuryAudio.MercuryAudio._socketUtils.Respond2AudioConnResp(ucResp, Respond2AudioConnResp_Failure);
                }

                // The role is set even if ucResp was null, and it is skipped if the forwarding
                // threw.
                CSConfiguration.CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleSender;
            }
            catch
            {
                SetImgToolTip(btnRemote, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ExceptionConnResp-TT", "Exception processing connection response"));
            }
        }

        /// <summary>
        /// Does nothing for null. Otherwise it clears the socket-level connected flag before the
        /// new handshake starts, then processes the response on a named background thread so the
        /// caller is not blocked and the thread does not keep the process alive.
        /// </summary>
        public void ProcessAudioConnectionResp(AudioConnectionResp ucResp)
        {
            RenviVex.Logger.Instance.log(LogMsgSource.ThisApp, "ProcessAudioConnectionResp");

            if (ucResp != null)
            {
                MercuryAudio.MercuryAudio._socketUtils.AudioIsConnected = false;

                // The field is replaced on each call; a thread started earlier keeps running on
                // its own.
                _respond2UdpConnRespThread = new Thread(Respond2AudioConnResp);
                _respond2UdpConnRespThread.Name = "Respond2UdpConnResp";
                _respond2UdpConnRespThread.IsBackground = true;
                _respond2UdpConnRespThread.Start(ucResp);
            }
        }

        /// <summary>
        /// Acts only when the message reports an established connection. It marks audio as being
        /// sent to the remote, unmutes internal audio, clears any alert, sets both connected flags,
        /// and refreshes the status. The tooltip is read after
        /// btnRemote_UpdateAudioConnectionStatus, so the transport line is appended to the tooltip
        /// as it stands after that call.
        /// </summary>
        public void ProcessAudioConnectionEstabMsg(AudioConnectionEstabMsg uceMsg)
        {
            RenviVex.Logger.Instance.log(LogMsgSource.ThisApp, "Entering ProcessAudioConnectionEstabMsg()");

            if (uceMsg != null)
            {
                if (uceMsg._connectionEstablished == true)
                {
                    CSConfiguration.CSConfig.StateFlags.SendingAudioToRemote = true;
                    Audio.InternalMute = false;
                    ShowAlertWindow(false, false, "", "");

                    MercuryAudio.MercuryAudio._socketUtils.AudioIsConnected = true;
                    CSConfiguration.CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.Connected;
                    btnRemote_UpdateAudioConnectionStatus();

                    string imgToolTip = GetImgToolTip(btnRemote);

                    // Four transport types each add a localized line; any other value of
                    // _activeAudioTransmission leaves the tooltip text unchanged.
                    if (_activeAudioTransmission == AudioConnectionType.P2P)
                        imgToolTip += "\n" + GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ConnUDPP2P-TT", "Connected over UDP point to point.");
                    else if (_activeAudioTransmission == AudioConnectionType.UDP)
                        imgToolTip += "\n" + GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ConnUDPTURN-TT", "Connected over UDP TURN Server.");
                    else if (_activeAudioTransmission == AudioConnectionType.P2P_NOSTUN)
                        imgToolTip += "\n" + GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ConnTCPP2P-TT", "Connected over TCP point to point, bypass STUN.");
                    else if (_activeAudioTransmission == AudioConnectionType.TCP)
                        imgToolTip += "\n" + GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "ccs-Image-ConnTCPTURN-TTs", "Connected over TCP TURN Server.");

                    SetImgToolTip(btnRemote, imgToolTip);
                }
            }
            // The reset to -1 happens on every call, including a null message or one that reports
            // no connection.
            LastSequenceNumberReceived = -1;
        }

        /// <summary>
        /// Called after a connection request succeeds. It clears alerts, starts the UDP receive
        /// thread, and stops local listening if it is active. It then resets the noise display,
        /// marks audio connected with a tooltip naming the transport, sets the sender role, and
        /// hides the remote record image. Any exception is swallowed, so the steps after the
        /// failing one are silently skipped.
        /// </summary>
        public void Respond2AudioConnReq_Success(AudioConnectionType connectionType)
        {
            RenviVex.Logger.Instance.log(LogMsgSource.ThisApp, "Entering Respond2AudioConnReq_Success()");
            try
            {
                ShowAlertWindow(false, false, "", "");  // Success, clear any notificaitons
                //--------------------------------
                // Start receiving the UDP stream
                _exitUdpMsgRcvThread = false;
                // _exitUdpMsgRcvThread is cleared before the thread is created, so the flag is
                // already false when UdpMsgRcv starts.
                _udpMsgRcvThread = new Thread(UdpMsgRcv);
                _udpMsgRcvThread.Name = "ProcessUdpMsgRcv";
                _udpMsgRcvThread.IsBackground = true;
                _udpMsgRcvThread.Start();

                // When local listening is active, it is shut down: audio output stops, the noise
                // shape is cleared, the steth is stopped, and both device combos are enabled
                // again. The state switches to NOT_LISTENING only after the one-second sleep,
                // which blocks the calling thread.
                if (Listening == ListenType.LISTENING_TO_LOCAL)
                {
                    StopAudioOut();
                    MainWin.ClearNoiseShape();
                    Audio.Steth.Stop();
                    SetComboBoxIsEnabled(cbAudioInput, true);
                    SetComboBoxIsEnabled(cbAudioOutput, true);


                    // --------------------------------------
                    // Allow time for program to close
                    Thread.Sleep(1000);

                    Listening = ListenType.NOT_LISTENING;
                    SetLabel(ListenLabel, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
                }
                // The noise panel is reset to the grayFlat brush with its grid lines hidden,
                // whether or not local listening was active.
                SetBackgroundToResource(gNoiseBackground, "grayFlat");
                SetGridVisibility(gNoiseGridLines, Visibility.Hidden);

                // Update options
                //---------------------------
                CSConfiguration.CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.Connected;
                btnRemote_UpdateAudioConnectionStatus();

                string imgToolTip = GetImgToolTip(btnRemote);

                // Only P2P, UDP and TCP add a transport line here; P2P_NOSTUN, which the
                // establishment handler describes, adds nothing on this path.
                if (connectionType == AudioConnectionType.P2P)
                    imgToolTip += "\n" + GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ConnUDPP2P-TT", "Connected over UDP point to point.");
                else if (connectionType == AudioConnectionType.UDP)
                    imgToolTip += "\n" + GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ConnUDPTURN-TT", "Connected over UDP TURN Server.");
                else if (connectionType == AudioConnectionType.TCP)
                    imgToolTip += "\n" + GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "ccs-Image-ConnTCPTURN-TTs", "Connected over TCP TURN Server.");

                SetImgToolTip(btnRemote, imgToolTip);

                // Update current role
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleSender;

                //Add localListening functionality
                bool ff = false;
                // Scans the input list for an entry of four spaces and adds one only when none
                // exists, so repeated successful connections never add a second copy.
                for (int n = 0; n < cbAudioInput.Items.Count; n++)
                {
                    string c = cbAudioInput.Items[n].ToString();
                    if (c == "    ")
                    {
                        ff = true;
                    }
                }
                if (ff == false)
                    cbAudioInput.Items.Add("    ");

                // Dispatcher.Invoke runs synchronously at Normal priority, so the method returns
                // only after imgRemoteRecord is hidden.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    imgRemoteRecord.Visibility = Visibility.Hidden;
                }));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Failures are ignored completely while TryingToEstablishAudioConnection is true, with no
        /// tooltip, alert or role change. Otherwise the raw error goes into the btnRemote tooltip,
        /// and a localized alert names the error and the far-side application.
        /// </summary>
        public void Respond2AudioConnReq_Failure(string errorMsg)
        {
            if (TryingToEstablishAudioConnection == false)
            {
                RenviVex.Logger.Instance.log(LogMsgSource.ThisApp, "Entering Respond2UdpConnReq_Failue()");
                try
                {

                    SetImgToolTip(btnRemote, errorMsg);
                    string err_str = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ErrorInitUDPConn", "Error initiating UDP connection");
                    string fail_str = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");
                    ShowAlertWindow(true, true, err_str, fail_str);
                }
                catch
                {
                }
                // Sits outside the try block, so the role is reset to none even when setting the
                // tooltip or showing the alert threw.
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
            }
        }
    }
}
