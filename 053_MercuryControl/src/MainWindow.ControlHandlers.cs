/*
 * Handles the main window's control events for the equalizer, limiter, Cylaro pairing and
 * selection, input level lock, audio recording and UI localization, and offers getters and setters
 * that other threads can call. Most handlers write the new control state into CSConfig.StateFlags
 * and then call SendEQSetting, UpdateClearStethConfig or HandlePersistentUIItems to apply or
 * persist it. Recording runs on a worker thread that waits on MercuryAudio.AudioBufAvailableEvent,
 * then writes each Audio.CleanArray buffer to a WAV file or queues it on Audio.AudioSendQueue. The
 * click toggles and the worker threads share InRecThread, _RecordingAudio and the two toggle
 * flags. Methods that read or change controls from other threads go through Dispatcher.Invoke, so
 * they run synchronously on the UI thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Numerics;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;

using WinFormMessageBox = System.Windows.Forms.MessageBox;
using WinFormMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using WinFormMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using WinFormMessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using WinFormOpenFileDialog = System.Windows.Forms.OpenFileDialog;
using WinFormDialogResult = System.Windows.Forms.DialogResult;
using System.Security.Cryptography.X509Certificates;


using ObleBex;
using MercuryAudio;
using ZalsaNex;
using MercuryDebugWindow;
using System.Collections.Concurrent;


using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
using System.Runtime.Remoting;
using ISteth;
using RenviVex;
using GMLocalizationLib;
using System.Windows.Markup;
using System.Windows.Media.TextFormatting;
using CSConfiguration;
using static CSConfiguration.CSConfig;
using System.Diagnostics.Eventing.Reader;

namespace MercuryControl
{
    /// <summary>
    /// Implementation of the Mercury control.
    /// 
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Turns the equalizer on. The EQActive flag, the EQ state and the icons change together,
        /// so SetIcons shows the EQ_ON image.
        /// </summary>
        private void cbEqualizer_Checked(object sender, RoutedEventArgs e)
        {
            // WPF can raise Checked while the window is still loading its markup, before
            // IsInitialized is true; this guard skips that early event so config and icons are not
            // touched before the window exists.
            if (this.IsInitialized)
            {
                CSConfig.StateFlags.EQActive = cbEqualizer.IsChecked.Value;
                SetEqState(EQState.On);
                SetIcons();
                HandlePersistentUIItems(sender, e);
            }
        }

        /// <summary>
        /// Mirror of cbEqualizer_Checked. It records EQActive as false, switches the EQ off and
        /// then refreshes the icons and persisted items in the same order.
        /// </summary>
        private void cbEqualizer_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                CSConfig.StateFlags.EQActive = cbEqualizer.IsChecked.Value;
                SetEqState(EQState.Off);
                SetIcons();
                HandlePersistentUIItems(sender, e);
            }
        }

        /// <summary>
        /// Only marks the limiter as changed. The value is committed once, when the drag ends in
        /// LimiterSlider_LostMouseCapture, and not on every tick of the slider.
        /// </summary>
        private void LimiterSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _limiterChanged = true;
        }

        public double GetLimiterValue()
        {
            return GetSliderValue(LimiterSlider);
        }
        /// <summary>
        /// Commits a limiter change when the slider loses mouse capture. A change made without the
        /// mouse stays pending until the next time capture is lost.
        /// </summary>
        private void LimiterSlider_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (_limiterChanged)
            {
                try
                {
                    Slider slider = (Slider)sender;
                    // If reading the value throws, the exception is swallowed, LimiterValue keeps
                    // its old value, and SendEQSetting below still runs.
                    CSConfig.StateFlags.LimiterValue = GetLimiterValue();
                }
                catch
                {
                }

                // Clearing the flag after sending means a later capture loss with no value change
                // sends nothing.
                SendEQSetting();
                _limiterChanged = false;
            }
        }

        /// <summary>
        /// Pairs the stethoscope whose pin is typed in tbPin, then checks whether the pairing took.
        /// The wait cursor stays on for the whole call, including the alert path.
        /// </summary>
        private void btnPairCylaro_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            ((ISteth.Cylaro3200)Audio.Steth).Pair();

            // FindSteth returns -1 when the pin is not among the paired stethoscopes. In that case
            // the pin is not added to the list and the pairing controls stay visible so the user
            // can try again.
            int index = ISteth.Cylaro3200.FindSteth(tbPin.Text);
            if (index == -1)
            {
                ShowAlertWindow(true, true, tbPin.Text + " " + GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-CylaroNotPaired", "was not paired."), "");
            }
            else
            {
                cbCylaroPin.Items.Add(tbPin.Text);
                // Setting SelectedValue raises cbCylaroPin_SelectionChanged, which in the
                // MERCURY role may stop and restart the stethoscope before the lines below run.
                cbCylaroPin.SelectedValue = tbPin.Text;
                // The value is read back from the combo box after the selection-changed handler
                // has run, so CurrentCylaroSteth matches what the list shows.
                CurrentCylaroSteth = (string)cbCylaroPin.SelectedValue;

                lblPin.Visibility = Visibility.Hidden;
                tbPin.Visibility = Visibility.Hidden;
                btnPairCylaro.Visibility = Visibility.Hidden;
            }

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Sets the steth, mute and EQ indicator images and the enabled state of the EQ controls
        /// from the state flags. Only the two stethoscope types tested below change anything; for
        /// any other type the images stay as they are.
        /// </summary>
        public void SetIcons() //set the indicator images based on the toggle variables
        {
            // Calls made before start-up has finished are ignored, so the first call after
            // ProgramInitDone becomes true draws the full state.
            if (ProgramInitDone == false)
                return;
            // With the connection shut down, the steth and mute images show disabled, and the EQ
            // image and EQ controls are left unchanged.
            if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_CONNECTION_SHUT_DOWN)//beaming audio
            {
                SetImage(imgStethEnabled, STETH_DISABLED);
                SetImage(imgMute, MUTE_DISABLED);
            }
            else if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)//local audio
            {
                // For local USB audio the steth image depends on the role and on whether audio
                // input is enabled. Standalone shows on or off, and Sender shows disabled either
                // way.
                if (Audio._audioInEnabled && CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleStandalone)
                {
                    SetImage(imgStethEnabled, STETH_ON);
                }
                else if (!Audio._audioInEnabled && CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleStandalone)
                {
                    SetImage(imgStethEnabled, STETH_OFF);
                }
                else if (Audio._audioInEnabled && CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                {
                    SetImage(imgStethEnabled, STETH_DISABLED);
                }
                else if (!Audio._audioInEnabled && CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                {
                    SetImage(imgStethEnabled, STETH_DISABLED);
                }

                //RepeaterService
                if (Audio._audioInEnabled && CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleStandalone)
                {
                    SetImage(imgStethEnabled, STETH_ON);
                }
                // In RoleNone only the input-off case sets an image. With input on in RoleNone the
                // image keeps whatever it showed before.
                if (!Audio._audioInEnabled && CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleNone)
                {
                    SetImage(imgStethEnabled, STETH_OFF);
                }
                //RepeaterService

                if (CSConfig.StateFlags.muteToggle)
                {
                    // The mute and EQ images are set only in the local USB branch.
                    SetImage(imgMute, MUTE_ON);
                }
                else
                {
                    SetImage(imgMute, MUTE_OFF);
                }
                if (CSConfig.StateFlags.EQActive)
                {
                    SetImage(imgEQ, EQ_ON);
                }
                else
                {
                    SetImage(imgEQ, EQ_OFF);
                }

                // With the ThinklabsSteth flag set, the EQ type buttons, the EQ checkbox and the
                // limiter are all disabled. Without it they are all enabled. Dispatcher.Invoke
                // lets this part run from a non-UI thread.
                if (CSConfig.StateFlags.ThinklabsSteth)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    rbBell.IsEnabled = false;
                    rbDiaphragm.IsEnabled = false;
                    rbExtended.IsEnabled = false;
                    cbEqualizer.IsEnabled = false;
                    LimiterSlider.IsEnabled = false;
                }));
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    rbBell.IsEnabled = true;
                    rbDiaphragm.IsEnabled = true;
                    rbExtended.IsEnabled = true;
                    cbEqualizer.IsEnabled = true;
                    LimiterSlider.IsEnabled = true;
                }));
                }
            }
        }

        private void EnableTCPTurn_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            HandlePersistentUIItems(sender, e);//this does EnableTCPTurn_CheckBox_Checked
        }

        private void EnableTCPTurn_CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            HandlePersistentUIItems(sender, e);//this does EnableTCPTurn_CheckBox_Checked
        }
        
        private void EnableTCPTurn_CheckBox_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns true when Host resolves to a loopback address or to one of this machine's own
        /// addresses. Host may be a DNS name or an IP address in text form.
        /// </summary>
        private bool CheckLocalIP(string Host)
        {
            // Stays false if resolving either name throws, because both lookups happen before the
            // loop. A host that fails to resolve is therefore reported as not local.
            bool IsLocal = false;
            try
            {

                // Resolve the host DNS name... could actually be an IP address in string form
                IPAddress[] hostAddresses = Dns.GetHostAddresses(Host);

                // Get the IP Addresses of this local machine
                IPAddress[] localIps = Dns.GetHostAddresses(Dns.GetHostName());

                // Iterate the host addresses and see if any match local machine addresses
                // or are part of the loopback range.
                foreach (IPAddress hostAddress in hostAddresses)
                {
                    if (IPAddress.IsLoopback(hostAddress))
                    {
                        IsLocal = true;
                        break;
                    }

                    // Compares each resolved host address with every address of the local host
                    // name. Once IsLocal is set it is never cleared, so any single match is
                    // enough.
                    foreach (IPAddress localIp in localIps)
                    {
                        if (hostAddress.Equals(localIp))
                        {
                            IsLocal = true;
                            break;
                        }
                    }
                }
            }
            catch //issue with host resolution
            { }

            // Also false when Host resolves to no addresses at all, since the loop body never
            // runs.
            return IsLocal;
        }

        private void imgRecord_MouseDown(object sender, MouseButtonEventArgs e)//toggle record state
        {
            imgRecord_Toggle();
        }
        private void imgRemoteRecord_MouseDown(object sender, MouseButtonEventArgs e)//toggle record state
        {
            imgRemoteRecord_Toggle();
        }

        /// <summary>
        /// Starts or stops local recording to a WAV file.
        /// </summary>
        private void imgRecord_Toggle()
        {
            // When a recording is running, this only clears _RecordingAudio. The worker thread
            // clears _localRecord_Toggle and restores the icon when it finishes. While the remote
            // recording thread runs, a click starts nothing, as both share InRecThread and
            // _RecordingAudio.
            if (_localRecord_Toggle == true)
            {
                _RecordingAudio = false;
                SetImgToolTip(imgRecord, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-Stopping-TT", "Stopping"));
            }
            else if (InRecThread == false)
            {
                // The toggle flag and the recording icon are set here, on the UI thread, before
                // the worker starts. A second click then takes the stop branch even if the thread
                // has not yet set InRecThread.
                _localRecord_Toggle = true;
                SetImage(imgRecord, LOCALREC_RECORDING);
                SetImgToolTip(imgRecord, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-Recording-TT", "Recording"));

                // _RecordingAudio must be true before the thread starts. The worker's loop tests
                // it first and would exit at once if it were false.
                _RecordingAudio = true;
                // A new thread is started for each recording. The thread proc checks InRecThread
                // again and returns if another recording thread is already running.
                Thread worqer = new Thread(() => RecordingThreadProc(this));
                worqer.Start();
            }
        }

        /// <summary>
        /// Starts or stops streaming the recording to the remote side through Audio.AudioSendQueue.
        /// </summary>
        private void imgRemoteRecord_Toggle()
        {
            // As with local recording, the worker thread resets _remoteRecord_Toggle and the icon
            // after it has sent the stop message, and a click starts nothing while the local
            // recording thread runs.
            if (_remoteRecord_Toggle == true)
            {
                _RecordingAudio = false;
                SetImgToolTip(imgRemoteRecord, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-Stopping-TT", "Stopping"));
            }
            else if (InRecThread == false)
            {
                _remoteRecord_Toggle = true;
                SetImage(imgRemoteRecord, REMOTEREC_RECORDING);
                SetImgToolTip(imgRemoteRecord, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-Recording-TT", "Recording"));

                // Set before the thread starts, for the same reason as in imgRecord_Toggle.
                _RecordingAudio = true;
                Thread worqer = new Thread(() => RemoteRecordingThreadProc(this));
                worqer.Start();
            }
        }

        /// <summary>
        /// Streams stethoscope audio to the remote peer as a framed file transfer: an init command,
        /// then one data message for each audio buffer, then an end command, all queued on
        /// Audio.AudioSendQueue.
        /// </summary>
        private void RemoteRecordingThreadProc(MainWindow This)
        {
            // Guards against two recording threads running at once, because both use the same
            // flags and the same audio event.
            if (InRecThread == true)
                return;
            InRecThread = true;
            _SendingRecordingTCP = true;
            // The same message ID goes with both the init and the end command.
            byte[] msgID = { 0x01, 0x02, 0x03, 0x04 };
            BinaryMsg bmsg = new BinaryMsg();
            try
            {
                // The init message carries the current AudioBufferSequenceNumber without
                // incrementing it, so the first data message uses the same number. For example, if
                // the counter is 10, both init and the first data message carry 10 and the second
                // data message carries 11.
                if (bmsg.InitOutgoingMsg(CapSureRemoteCmd.InitAudioFileReceiveCmd, msgID,
                    Audio.AudioBufferSequenceNumber, 0))
                {
                    Audio.AudioSendQueue.Enqueue(bmsg._bMsg);
                    if (DebugWin != null)
                        DebugWin.SetAudioSendQueueCount(Audio.AudioSendQueue.Count);
                }
            }
            catch (Exception e)//this pipe message must go out so if there are any queue issues, catch and move on
            {
            }
            int length = 0;
            // _RecordingAudio is only checked after WaitOne returns. A stop request therefore
            // takes effect after the next buffer arrives, and that buffer is still sent.
            while (_RecordingAudio == true)
            {

                // Blocks until the audio code signals that a new CleanArray buffer is ready.
                MercuryAudio.MercuryAudio.AudioBufAvailableEvent.WaitOne();//this should be releaesed by the Audio class

                try
                {
                    bmsg = new BinaryMsg();
                    length += Audio.CleanArray.Length; //cleanArray is the sample

                    // The post-increment sends the current sequence number and then advances the
                    // shared counter, so consecutive buffers get consecutive numbers.
                    if (bmsg.InitOutgoingMsg(CapSureRemoteCmd.ReceiveAudioFileDataMsg, Audio.CleanArray, //THIS IS BMSG
                        Audio.AudioBufferSequenceNumber++, 0))
                    {
                        Audio.AudioSendQueue.Enqueue(bmsg._bMsg);
                        if (DebugWin != null)
                            DebugWin.SetAudioSendQueueCount(Audio.AudioSendQueue.Count);
                    }
                }
                catch (Exception e)//data "drops" are expected so just move along...
                {
                }
                // The event is reset after the buffer is handled, so the next WaitOne blocks until
                // the audio code signals the following buffer.
                MercuryAudio.MercuryAudio.AudioBufAvailableEvent.Reset();
            }
            // The one-second pause comes before the end command is queued, so it follows the data
            // messages already waiting in the queue.
            Thread.Sleep(1000);//wait for everything to get sent out

            //send end of recording
            bmsg= new BinaryMsg();
            // Unlike the init message, this one is not inside a try block, so a failure here
            // leaves the thread before it clears the flags below.
            if (bmsg.InitOutgoingMsg(CapSureRemoteCmd.EndAudioFileReceiveCmd, msgID,
                Audio.AudioBufferSequenceNumber, 0))
            {
                Audio.AudioSendQueue.Enqueue(bmsg._bMsg);
                if (DebugWin != null)
                    DebugWin.SetAudioSendQueueCount(Audio.AudioSendQueue.Count);
            }

            // The shared flags and the icon are reset only here, after the end command is queued.
            // Until then a click on either record image starts nothing.
            InRecThread = false;
            _SendingRecordingTCP = false;
            _remoteRecord_Toggle = false;
            //update icon graphic
            SetImage(imgRemoteRecord, REMOTEREC_NOTRECORDING);
            SetImgToolTip(imgRemoteRecord, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-RecordOff-TT", "Record Off"));
        }

        /// <summary>
        /// Records stethoscope audio into ClearSteth.wav in the directory returned by MakeAudioDir.
        /// It writes a 16-bit mono PCM WAV header, adds each buffer while recording runs, and then
        /// fills in the two size fields.
        /// </summary>
        private void RecordingThreadProc(MainWindow This)
        {
            // Same single-thread guard as the remote recording thread.
            if (InRecThread == true)
                return;
            InRecThread = true;
            int dataLen = 0;
            // Each recording overwrites ClearSteth.wav in that directory, because the FileStream
            // uses FileMode.Create.
            string dir = MakeAudioDir();
            //Get the byte array for the audio data and also the length of that array
            SavedAudioFileName = dir + "\\ClearSteth.wav";
            string doneFilename = dir + "\\ClearSteth.done";

            // The file stays open until recording stops. The stream and writer are closed only on
            // the normal path below.
            FileStream nfs = new FileStream(SavedAudioFileName, FileMode.Create, FileAccess.ReadWrite); //created on new recording
            BinaryWriter BufferOutputBinary = new BinaryWriter(nfs);

            // 16-bit mono audio takes 2 bytes per sample. At a sample rate of 16000 Hz, for
            // example, the byte rate is 32000 bytes per second.
            int recording_byte_rate = Audio.SYSTEM_SAMPLE_RATE * 2;
            int block_align = 2;
            //Write the WAVE header to a file
            BufferOutputBinary.Write(RIFF_HEADER, 0, RIFF_HEADER.Length);
            // The RIFF chunk-size field sits at byte offset 4 and is overwritten once the data
            // length is known.
            BufferOutputBinary.Write(PackageInt(0xf00d, 0x4), 0, 0x4);
            BufferOutputBinary.Write(FORMAT_WAVE, 0, FORMAT_WAVE.Length);
            BufferOutputBinary.Write(FORMAT_TAG, 0, FORMAT_TAG.Length);
            // 16 is the length of the fmt sub-chunk body that follows.
            BufferOutputBinary.Write(PackageInt(16, 4), 0, 4);
            BufferOutputBinary.Write(AUDIO_FORMAT, 0, AUDIO_FORMAT.Length);
            // One channel.
            BufferOutputBinary.Write(PackageInt(1, 2), 0, 2);
            // Sample rate, byte rate, block align and bits per sample follow in the order the WAV
            // fmt chunk defines.
            BufferOutputBinary.Write(PackageInt(Audio.SYSTEM_SAMPLE_RATE, 4), 0, 4);
            BufferOutputBinary.Write(PackageInt(recording_byte_rate, 4), 0, 4);
            // Block align is channels × bytes per sample = 1 × 2.
            BufferOutputBinary.Write(PackageInt(block_align, 2), 0, 2);
            // 16 bits per sample, matching the 2-byte block align.
            BufferOutputBinary.Write(PackageInt(16, 2), 0, 2);
            BufferOutputBinary.Write(SUBCHUNK_ID, 0, SUBCHUNK_ID.Length);
            // The data-size field ends the 44-byte header. It sits at offset 40 and is rewritten
            // after recording.
            BufferOutputBinary.Write(PackageInt(0xf00d, 0x4), 0, 4);
            // As in the remote thread, a stop request ends the loop only after the next buffer
            // signal, and that buffer is still written.
            while (_RecordingAudio == true)
            {
                MercuryAudio.MercuryAudio.AudioBufAvailableEvent.WaitOne();//this should be releaesed by the Audio class

                // CleanArray is read under PlayBufferLockObj, so a concurrent update by the audio
                // code cannot change it during the write.
                lock (Audio.PlayBufferLockObj)
                {
                    if (BufferOutputBinary != null)
                    {
                        // dataLen counts bytes, not samples, which is the unit the data-size field
                        // expects.
                        BufferOutputBinary.Write(Audio.CleanArray, 0, Audio.CleanArray.Length);
                        dataLen += Audio.CleanArray.Length;
                    }
                }
                // Reset after writing, so the next pass waits for a fresh buffer.
                MercuryAudio.MercuryAudio.AudioBufAvailableEvent.Reset();
            }

            if (BufferOutputBinary != null)//localaudio file recording
            {
                // BinaryWriter.Write(int) writes 4 little-endian bytes. The RIFF size is the data
                // length plus the 36 header bytes after this field; for example, 96000 data bytes
                // give 96036.
                BufferOutputBinary.Seek(4, SeekOrigin.Begin);
                BufferOutputBinary.Write(dataLen + 36);

                // Offset 40 is the data-size field just before the audio bytes.
                BufferOutputBinary.Seek(40, SeekOrigin.Begin);
                BufferOutputBinary.Write(dataLen);

                nfs.Flush();
                //Close the two streams being used
                BufferOutputBinary.Close();
                nfs.Close();
                BufferOutputBinary = null;

                string popupmessage = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-StethFileWrittenTo", "ClearSteth has written a new stethoscope audio file to");
                ShowAlertWindow(true, true, popupmessage, SavedAudioFileName);

                // The .done marker is created only after the WAV has been flushed and closed, so
                // its presence means ClearSteth.wav is complete.
                File.Create(doneFilename).Close();
            }
            // Clearing InRecThread and the toggle here re-arms both record images for the next
            // click.
            InRecThread = false;
            _localRecord_Toggle = false;
            //update icon graphic
            SetImage(imgRecord, LOCALREC_NOTRECORDING);
            SetImgToolTip(imgRecord, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-RecordOff-TT", "Record Off"));
        }

        private void UpdateProgressWindow(ProgressWindow pw, int extra)
        {
        }

        /// <summary>
        /// Reacts to a new choice in the Cylaro list. The "Add New Scope" entry shows the pin field
        /// and Pair button. Any other entry hides them and, in the Sender role, restarts the
        /// stethoscope on the new pin.
        /// </summary>
        private void cbCylaroPin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sentinel entry is matched by its exact text, so the list entry must carry that
            // exact string.
            if ((string)cbCylaroPin.SelectedValue == "Add New Scope")
            {
                tbPin.Text = "";
                lblPin.Visibility = Visibility.Visible;
                tbPin.Visibility = Visibility.Visible;
                btnPairCylaro.Visibility = Visibility.Visible;
            }
            else
            {
                //do a stop if there is an active cylaro session
                if ((Audio.Steth != null) && (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender))
                {
                    // Nothing is restarted when the chosen pin is already the stethoscope's
                    // current pin.
                    if (((ISteth.Cylaro3200)Audio.Steth).CurrentPin != (string)cbCylaroPin.SelectedValue)
                    {
                        Audio.Steth.Stop();
                        string LastCylaroSteth = (string)cbCylaroPin.SelectedValue;
                        // Find the index of the target steth
                        int index = ISteth.Cylaro3200.FindSteth(CurrentCylaroSteth);
                        // FindSteth is given CurrentCylaroSteth, which still holds the selection
                        // from before this change because it is only updated further down.
                        if (index == -1)
                        {
                            if (LastCylaroSteth == "Cylaro")
                            {
                                AlertWindowDelegate(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-IllegalOutputConfig", "Illegal output configuration."), "");
                            }
                            else
                            {
                                AlertWindowDelegate(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NoStethSelected", "No stethoscope selected."), "");
                            }
                            Thread.Sleep(5000);//Give the feedback above at least 5 seconds to sit on the screen before excuting the code below
                            // On this early return the stethoscope stays stopped and
                            // CurrentCylaroSteth keeps its previous value.
                            return;
                        }

                        //do a start if there is a Cylaro selected
                        ReceiveAudioDelegate_ByteArray CallbackPointer = new ReceiveAudioDelegate_ByteArray(Audio.DecodedAudioCallback);
                        // Starts the stethoscope on the newly chosen pin, with decoded audio
                        // delivered to Audio.DecodedAudioCallback and the last transmission type
                        // selected.
                        Audio.Steth.Start(LastCylaroSteth, CallbackPointer, IOType.Output, Audio.LastAudioTransmissionTypeSelected, 0);
                    }
                }

                // Reached both after a successful restart and whenever no restart was needed.
                CurrentCylaroSteth = (string)cbCylaroPin.SelectedValue;

                lblPin.Visibility = Visibility.Hidden;
                tbPin.Visibility = Visibility.Hidden;
                btnPairCylaro.Visibility = Visibility.Hidden;

            }
        }

        /// <summary>
        /// Checked and Unchecked do the same thing: copy the checkbox into LevelLocked and persist
        /// the config.
        /// </summary>
        private void LevelLock_Checked(object sender, EventArgs e)
        {
            CSConfig.StateFlags.LevelLocked = checkboxLevelLocked.IsChecked.Value;
            UpdateClearStethConfig();
        }

        private void LevelLock_Unchecked(object sender, EventArgs e)
        {
            CSConfig.StateFlags.LevelLocked = checkboxLevelLocked.IsChecked.Value;
            UpdateClearStethConfig();
        }
        /// <summary>
        /// Maps a 16-bit microphone level onto the slider's 0–100 range. For example, 32768 × 100 /
        /// 65535 gives about 50.0. Dispatcher.Invoke lets this be called from non-UI threads.
        /// </summary>
        public void SetLockLevelSlider(UInt16 Level)
        {
            double AdjustedValue = Level * 100.0 / 65535.0;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                sliderLockLevel.Value = AdjustedValue;
            }));
        }

        private void sliderLockLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Applies the lock-level slider when a drag ends. The microphone volume always follows the
        /// slider, but the config is saved only while the lock checkbox is checked.
        /// </summary>
        private void sliderLockLevel_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // With the connection shut down, dragging the slider changes neither the level nor the
            // microphone.
            if (CSConfig.StateFlags.StethType != CSConfig.SourceStethoscopeType.STETHTYPE_CONNECTION_SHUT_DOWN)
            {
                // Reverse of SetLockLevelSlider's mapping, truncated by the cast. For example, 50
                // × 65535 / 100 = 32767.5 becomes 32767, so a round trip can lose one step.
                CSConfig.StateFlags.LockLevel = (UInt16)(sliderLockLevel.Value * 65535 / 100.0);
                Audio.SetMicrophoneVolume(CSConfig.StateFlags.LockLevel);
                if (checkboxLevelLocked.IsChecked == true)
                {
                    UpdateClearStethConfig();
                }
            }
        }

        /// <summary>
        /// Returns the input device text from the UI thread. An item must be selected, because
        /// SelectedItem is dereferenced without a check.
        /// </summary>
        public string GetCbAudioInput_SelectedItem()
        {
            string SelectedString = "";
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                SelectedString = cbAudioInput.SelectedItem.ToString();
            }));
            return SelectedString;
        }

        /// <summary>
        /// Enables the level-lock controls and loads them from the saved LevelLocked and LockLevel
        /// values. SetLockLevelSlider's own Invoke runs inline here, since this code is already on
        /// the UI thread.
        /// </summary>
        public void InitAudioInUI()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                checkboxLevelLocked.IsEnabled = true;
                checkboxLevelLocked.IsChecked = CSConfig.StateFlags.LevelLocked;
                sliderLockLevel.IsEnabled = true;
                SetLockLevelSlider(CSConfig.StateFlags.LockLevel);
            }));
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the UI thread has read the value, so the captured local
        /// is filled in before it is returned.
        /// </summary>
        public string GetSelectedCylaroSteth()
        {
            string SelectedSteth = "";
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SelectedSteth = (string)cbCylaroPin.SelectedValue;
                }));
            return SelectedSteth;

        }

        /// <summary>
        /// The default of false is replaced inside the Invoke. A three-state null in IsChecked
        /// would make Value throw there.
        /// </summary>
        public bool GetEQChecked()
        {
            bool Checked = false;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    Checked = cbEqualizer.IsChecked.Value;
                }));
            return Checked;
        }

        public int GetSelectedOutputDevice()
        {
            return MainWin.GetSelectedAudioDevice(cbAudioOutput);
        }

        /// <summary>
        /// Same as GetSelectedOutputDevice() but returns the device's display text. Like the input
        /// getter, it needs a selected item.
        /// </summary>
        public void GetSelectedOutputDevice(ref string DeviceName)
        {
            string devname = "";
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    devname = cbAudioOutput.SelectedItem.ToString();
                }));
            DeviceName = devname;
        }
        public void ClearNoiseShape()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                MainWin.gNoiseShape.Children.Clear();
            }));
        }

        /// <summary>
        /// Re-enables both device combo boxes so a new device can be chosen, and disables the
        /// level-lock controls that InitAudioInUI enabled.
        /// </summary>
        public void StopAudioOut()//this is called when we are in remote rec only mode and the stethoscope is removed from the head
        {
            Audio.StopAudioOut();
            MainWin.ClearNoiseShape();
            SetComboBoxIsEnabled(cbAudioInput, true);
            SetComboBoxIsEnabled(cbAudioOutput, true);

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                checkboxLevelLocked.IsEnabled = false;
                sliderLockLevel.IsEnabled = false;
            }));
        }
        /// <summary>
        /// Reads the checkbox on the UI thread and returns it to the caller's thread.
        /// </summary>
        public bool LevelLockedIsChecked()
        {
            bool Ret = false;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                Ret = checkboxLevelLocked.IsChecked.Value;
            }));
            return Ret;
        }

        #region Network Interface Listener

        //Responding to the network interface detection (insert/remove)
        private static void NotifyCallbackFunc(bool Inserted, string VID, string PID)
        {
        }

        #endregion

        /// <summary>
        /// Warns whenever the port text does not parse as a 32-bit integer. The parsed value is
        /// discarded, and the text itself is left as entered.
        /// </summary>
        private void PortEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            try
            {
                // An empty field throws a FormatException, so clearing the box also shows the
                // alert. A value above 2147483647 throws an OverflowException and shows it as
                // well.
                Int32 val = System.Convert.ToInt32(textbox.Text);
            }
            catch (Exception exc)
            {
                ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-LibsNotFound", "Please enter numeric values only."), "");
            }

            // Leaves the event unhandled so other TextChanged listeners still receive it.
            e.Handled = false;
        }
        /// <summary>
        /// Logs an unhandled exception: the message and stack trace of the exception, then those of
        /// its direct inner exception. Deeper inner exceptions are not logged.
        /// </summary>
        private void CatchUnhandledExceptions(object sender, UnhandledExceptionEventArgs args)
        {
            // The cast assumes ExceptionObject is an Exception. A non-Exception object would make
            // this handler itself throw.
            Exception e = (Exception)args.ExceptionObject;
            string msg = e.Message;
            string ImsgMsg = "";
            string IStackTrace = "";
            if (e.InnerException != null)
            {
                ImsgMsg = e.InnerException.Message;
                IStackTrace = e.InnerException.StackTrace;
            }
            // Missing parts become empty strings, so the log lines keep a fixed shape.
            if (msg == null)
                msg = "";
            if (ImsgMsg == null)
                ImsgMsg = "";
            if (IStackTrace == null)
                IStackTrace = "";
            Logger.Instance.log(LogMsgSource.ERROR, "UNHANDLED EXCEPTION:" + msg + "; " + e.StackTrace);
            // Written even when there is no inner exception, in which case both parts are empty.
            Logger.Instance.log(LogMsgSource.ERROR, "UNHANDLED INNER EXCEPTION:" + ImsgMsg + ";" + IStackTrace);
        }
        /// <summary>
        /// Applies the localized text for _languageId to tooltips, labels, buttons, tab headers and
        /// combo items. Each lookup passes a key together with the English text for that control.
        /// </summary>
        private void SetControlLocalization()
        {
            SetImgToolTip(btnRemote, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-Connect-TT", "Connect"));
            SetImgToolTip(imgEQ, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Equalizer-TT", "Equalizer"));
            SetImgToolTip(imgStethEnabled, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-StethEnabled-TT", "Steth Enabled"));
            SetImgToolTip(imgMute, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ImageMuteOff-TT", "Mute Off"));

            SetLabel(lblRcvOnlyMode, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ReceiverOnlyMode", "Receive Only Mode"));
            SetLabel(lblTarget, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-CylaroSteth-Label", "Target Stethoscope:"));
            SetLabel(lblPin, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-CylaroStethPin-Label", "New Pin:"));
            SetButtonText(btnPairCylaro, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-CylaroPair-Button", "Pair"));

            //Equalizer:
            SetLabel(lblEqType, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-EqType-Label", "EQ Type:"));
            SetRadioButtonText(rbBell, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-Bell-RadioBtn", "Bell"));
            SetRadioButtonText(rbDiaphragm, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-Diaphragm-RadioBtn", "Diaphragm"));
            SetRadioButtonText(rbExtended, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-Extended-RadioBtn", "Extended"));
            SetSliderToolTip(LimiterSlider, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-LimiterSlider-TT", "Reduces the level of the loudest sounds. Lower the slider until loud sounds are not much louder than heartbeats."));
            SetCheckBoxText(cbEqualizer, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-Enable-CheckBox", "Enable"));
            SetLabel(lblEqualizerMin, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-LimiterMin-Label", "Min"));
            SetLabel(lblEqualizerMax, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-LimiterMax-Label", "Max"));
            SetLabel(lblEqualizerLimiter, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Eq-Limiter-Label", "Limiter:"));

            //Audio Config Tab
            int pad = _languageId == 1 ? 10 : 11;
            // When _languageId is 1, each tab header gets a fixed width (40, 81, 64 and 50 below)
            // and padding 10. For other languages the width is 0 and the padding 11.
            int tabWidth = _languageId == 1 ? 40 : 0;
            SetTabItemHeader(tbAudioConfig, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Audio-Tab", "Audio"), tabWidth, pad);
            SetLabel(lblAudioInDev, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AudioInputDev-Label", "Audio Input Device"));
            SetLabel(lblAudioOutDev, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AudioOutputDev-Label", "Audio Output Device"));
            SetLabel(lblAutoInputlevel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AutoInputLevel-Label", "Automatic Input Level"));
            SetCheckBoxText(checkboxLevelLocked, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-SliderLock-CheckBox", "Lock"));

            //Connectivity
            tabWidth = _languageId == 1 ? 81 : 0;
            SetTabItemHeader(tbConnectivity, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Connectivity-Tab", "Connectivity"), tabWidth, pad);
            SetCheckBoxText(EnableP2P_CheckBox, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Connectivity-UP2P-CheckBox", "UDP Point-To-Point"));
            SetCheckBoxText(BypassSTUN_CheckBox, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Connectivity-BypassStun-CheckBox", "Bypass STUN"));
            SetCheckBoxText(EnableUDPTurn_CheckBox, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Connectivity-UDPTurn-CheckBox", "UDP TURN"));
            SetCheckBoxText(EnableTCPTurn_CheckBox, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Connectivity-TCPTurn-CheckBox", "TCP TURN"));

            //Servers
            tabWidth = _languageId == 1 ? 64 : 0;
            SetTabItemHeader(tbNetworkStun, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Servers-Tab", "Servers"), tabWidth, pad);
            SetCheckBoxText(cbUseProxy, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Servers-UseProxy-CheckBox", "Use Proxy (HTTP)"));
            SetLabel(lblProxyIP, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Servers-IP-Label", "IP"));
            SetLabel(lblProxyPort, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Servers-Port-Label", "Port"));

            //Local IP
            tabWidth = _languageId == 1 ? 50 : 0;
            SetTabItemHeader(tbLocalIp, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-LocalIP-Tab", "Local IP"), tabWidth, pad);
            SetLabel(lblRcmdLocalIPToUse, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-LocalIP-RecIPToUse-Label", "Recommended local IP to use"));
            SetCheckBoxText(cbOverrideLocalIp, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-LocalIP-OverrideRecIP-CheckBox", "Override recommended IP"));
            SetLabel(labelUDPPort, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-LocalIP-UdpPort-Label", "UDP Port"));
            SetLabel(lblZeroRandom, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-LocalIP-UdpPortZero-Label", "(Zero = Random)"));
            SetLabel(lblAdditionalSettings, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AdditionalSettings-Label", "Additional Settings"));

            //cbStethPosition
            SetComboBoxItemContent(cbiBaseRight, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-StethPos-Right-CBI", "Base Right"));
            SetComboBoxItemContent(cbiBaseLeft, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-StethPos-Left-CBI", "Base Left"));
            SetComboBoxItemContent(cbiApex, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-StethPos-Apex-CBI", "Apex"));

            //Version
            SetLabel(lblCopyright2, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Version-Copyright2-Label", "All rights reserved."));
            // The version label is built from the localized prefix plus the executing assembly's
            // four-part version, separated by a space.
            string versionString = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Version-Port-Label", "Version:");
            versionString += " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            SetLabel(lblVersion, versionString);

        }//SetControlLocalization
    }
}
