/*
 * Receives remote audio, rebuilds the chunked buffers it arrives in, and routes each buffer either
 * to playback or to a WAV file on disk. UdpMsgRcv reads chunks from MercuryAudio's socket and
 * checks a 12-byte header on each. It copies each payload into the shared receiveBuffer at the
 * chunk's slot and hands each finished buffer to ProcessUdpMsg. ProcessUdpMsg parses it as a
 * BinaryMsg and either queues audio in Audio.IncomingAudioQueue or runs the file-save sequence,
 * which needs init, data and end commands in that order to produce a valid file. The periodic
 * UtilityTimerProc drains that queue through ProcessIncomingAudio, which orders, deduplicates and
 * decrypts buffers, and turns errors recorded by AddError into the link-quality icon. The
 * remaining handlers cover audio device selection, the equalizer and Cylaro panels, and small
 * outgoing messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Net.Sockets;
using System.IO;
using System.Windows.Threading;

// local


using ZalsaNex;
using RenviVex;
using GMLocalizationLib;
using MercuryAudio;
using CSConfiguration;
using Newtonsoft.Json;
using MercuryDebugWindow;
using Sys = System;
using System.Windows.Media.Media3D;

namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Runs until _exitUdpMsgRcvThread is set. Each chunk starts with a 12-byte header: bytes
        /// 0-1 must be 127 and 172, and bytes 2-3 hold CmndByteZero, the chunk's slot in the
        /// buffer. Bytes 4-5 hold SequenceInBuffer, the number of chunks per buffer; bytes 6-7 hold
        /// TotalInSequence, the size of receiveBuffer; bytes 8-11 hold the buffer number. Any
        /// exception escapes to the outer catch, which logs it and ends the loop, so reception
        /// stops until the method is started again.
        /// </summary>
        private void UdpMsgRcv()
        {
            // Reassembly state kept across iterations: lastBufferNum is the number of the buffer
            // being collected and curBufferCount is how many chunks have been counted toward it so
            // far.
            short curBuffer = -1;
            Int32 lastBufferNum = 0;
            int curBufferCount = 0;
            try
            {
                String message = "Start me up!";
                UTF8Encoding encoding = new System.Text.UTF8Encoding();
                Byte[] bytesSent = encoding.GetBytes(message);

                // NOTE - here we figured out that the max datagram receive size is 0xFFDC = 65,500 so ideal
                // buffer size would be 65,000. This gives 500 bytes for header. Also NOTE - audio buffer size
                // can be varied - currently it is set to 1420 so ideal buffer size is 64,400 at 16 bits or 32,200
                // at 8 bits audio resolution

                int TotalToSend = 0;
                ushort SequenceInBuffer = 0;
                int TotalInSequence = 0;
                Int32 bufferNumber = 0;
                short CmndByteZero = 0;

                while (!_exitUdpMsgRcvThread)
                {
                    // Poll waits at most 100 microseconds for data, so the exit flag is re-checked
                    // even when nothing arrives.
                    if (MercuryAudio.MercuryAudio._socketUtils.Poll(100, SelectMode.SelectRead))
                    {
                        byte[] rcvBytes = null;
                        int datagramLen;

                        bool EnableTCPChecked = false;
                        // WPF controls can only be read on their own thread, so the checkbox is
                        // read through a synchronous Dispatcher.Invoke. Because it is re-read
                        // before every receive, switching transport takes effect on the next
                        // chunk.
                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            EnableTCPChecked = this.EnableTCPTurn_CheckBox.IsChecked == true;
                        }));

                        // TCP uses a message header per TCP segment but only one header per buffer through UDP
                        // due to large TCP MTU which can carry two audio buffers per segment
                        if (EnableTCPChecked == true)
                        {
                            // Whatever one Receive call returns is treated as exactly one chunk,
                            // up to 65,000 bytes.
                            rcvBytes = new byte[65000];
                            int bytesRead = MercuryAudio.MercuryAudio._socketUtils.Receive(rcvBytes, rcvBytes.Length, SocketFlags.None);

                            // Check to see if it looks like a buffer with a ClearSteth header. Otherwise ignore
                            byte[] bytesChk = new byte[2];
                            Buffer.BlockCopy(rcvBytes, 0, bytesChk, 0, 2);
                            // Anything not starting with the two marker bytes is skipped without
                            // touching the reassembly state, so a stray message cannot disturb a
                            // buffer in progress.
                            if ((bytesChk[0] != 127) || (bytesChk[1] != 172))
                            {
                                // This split only chooses the log text: one pair of other byte
                                // values is logged as a connect string and anything else as a
                                // mismatch, and both cases are skipped.
                                if ((bytesChk[0] == 71) || (bytesChk[1] == 77))
                                {
                                    Logger.Instance.log(LogMsgSource.EXTERNAL, "Probably a GM connect string.");
                                }
                                else
                                {
                                    Logger.Instance.log(LogMsgSource.EXTERNAL, "Incoming audio chunk verify block did not match. Chunk size: " + bytesRead);
                                }
                                continue;
                            }

                            // Fewer than 12 bytes means the header fields read below would not
                            // exist.
                            if (bytesRead < 12)
                            {
                                Logger.Instance.log(LogMsgSource.EXTERNAL, "Incoming audio chunk shorter than header. Chunk size: " + bytesRead);
                                continue;
                            }

                            TotalToSend += bytesRead;

                            // Trims the array to the bytes actually read, because the payload copy
                            // later takes rcvBytes.Length - 12 as the payload size.
                            byte[] incomingBuffer = new byte[bytesRead];
                            Buffer.BlockCopy(rcvBytes, 0, incomingBuffer, 0, bytesRead);
                            rcvBytes = incomingBuffer;

                            // The header fields are read little-endian at fixed offsets 2, 4, 6
                            // and 8, the same way as in the UDP branch.
                            CmndByteZero = (short)BitConverter.ToUInt16(rcvBytes, 2);
                            SequenceInBuffer = BitConverter.ToUInt16(rcvBytes, 4);
                            TotalInSequence = BitConverter.ToUInt16(rcvBytes, 6);
                            bufferNumber = BitConverter.ToInt32(rcvBytes, 8);

                            // receiveBuffer is replaced with a new zero-filled array whenever the
                            // announced total size changes, which discards anything collected in
                            // the old one.
                            if (receiveBuffer.Length != TotalInSequence)
                                receiveBuffer = new byte[(int)TotalInSequence];
                        }
                        else
                        {
                            // Over UDP one Receive returns one datagram, so the array only needs
                            // room for the largest chunk plus its header.
                            rcvBytes = new byte[MercuryAudio.MercuryAudio.MaxBufferSize + UDP_HEADER_SIZE];
                            datagramLen = MercuryAudio.MercuryAudio._socketUtils.Receive(rcvBytes, (MercuryAudio.MercuryAudio.MaxBufferSize + UDP_HEADER_SIZE), SocketFlags.None);

                            // Shorter datagrams are trimmed so that the array length equals the
                            // chunk length, as in the TCP branch.
                            if (datagramLen != rcvBytes.Length)
                            {
                                byte[] incomingBuffer = new byte[datagramLen];
                                Buffer.BlockCopy(rcvBytes, 0, incomingBuffer, 0, datagramLen);
                                rcvBytes = incomingBuffer;
                            }

                            // Here the length is checked before the marker, so a very short
                            // datagram is never indexed past its end.
                            if (rcvBytes.Length < 12)
                            {
                                Logger.Instance.log(LogMsgSource.EXTERNAL, "Incoming audio chunk shorter than header. Chunk size: " + rcvBytes.Length);
                                continue;
                            }

                            byte[] bytesChk = new byte[2];
                            Buffer.BlockCopy(rcvBytes, 0, bytesChk, 0, 2);
                            if ((bytesChk[0] != 127) || (bytesChk[1] != 172))
                            {
                                Logger.Instance.log(LogMsgSource.EXTERNAL, "Incoming audio chunk verify block did not match. Chunk size: " + rcvBytes.Length);
                                continue;
                            }


                            CmndByteZero = (short)BitConverter.ToUInt16(rcvBytes, 2);
                            SequenceInBuffer = BitConverter.ToUInt16(rcvBytes, 4);
                            TotalInSequence = BitConverter.ToUInt16(rcvBytes, 6);

                            bufferNumber = BitConverter.ToInt32(rcvBytes, 8);

                            if (receiveBuffer.Length != TotalInSequence)
                                receiveBuffer = new byte[(int)TotalInSequence];
                        }

                        // Handle case where chunks of a buffer don't arrive in order
                        if (curBufferCount < SequenceInBuffer && bufferNumber != lastBufferNum)
                        {
                            // The partial buffer is still passed on for playback. Slots that did
                            // not arrive keep whatever receiveBuffer last held, and the buffer is
                            // zeroed only after this call.
                            Logger.Instance.log(LogMsgSource.EXTERNAL, "Incomplete buffer. Buffer: " + lastBufferNum);
                            ProcessUdpMsg(receiveBuffer);

                            // Clear old buffer
                            for (int i = 0; i < receiveBuffer.Length; i++)
                                receiveBuffer[i] = 0;

                            // lastBufferNum jumps to the new buffer's number here, while a
                            // completed buffer only increments it.
                            lastBufferNum = bufferNumber;
                            curBuffer = CmndByteZero;
                            curBufferCount = 0;
                        }

                        curBufferCount++;

                        // get portion of audio and append to audio buffer being reconstructed
                        try
                        {
                            // The payload goes to offset CmndByteZero * MaxBufferSize. For
                            // example, with a MaxBufferSize of 1420 the chunk in slot 2 lands at
                            // byte 2840. A copy that would run past receiveBuffer throws and is
                            // swallowed, so that chunk's audio is lost but it still counts toward
                            // completion.
                            Buffer.BlockCopy(rcvBytes, 12, receiveBuffer, CmndByteZero * MercuryAudio.MercuryAudio.MaxBufferSize, rcvBytes.Length - 12);
                        }
                        catch (Exception e2)
                        {
                            // Ignore
                        }

                        // Continue until we have an entire buffer
                        if (curBufferCount < SequenceInBuffer)
                        {
                            // Completion depends only on how many chunks were counted, not on
                            // which slots were filled, so a duplicated chunk counts twice.
                            continue;
                        }

                        // *************
                        // Note - consider mechanism where last packet of a buffer is resent in case the
                        // last packet is lost, then you can request to resend the audio buffer. When
                        // audio is primarily comm then there is no time for but for storage this makes
                        // some sense.
                        //
                        LastIncomingBufferTick = HighPerfTimer.GetTime();

                        // The whole receiveBuffer is passed on, so the message length is the
                        // TotalInSequence announced in the header, not the number of bytes
                        // received.
                        ProcessUdpMsg(receiveBuffer);

                        // The next chunk matches lastBufferNum only if buffer numbers are
                        // consecutive. If a number is skipped, the next chunk takes the
                        // incomplete-buffer branch above even though nothing new has been
                        // collected.
                        lastBufferNum++;
                        curBuffer = 0;
                        curBufferCount = 0;

                    }
                }
            }
            catch (Exception e)
            {
                // Reaching this catch ends the receive loop, not just the current chunk.
                Logger.Instance.log(LogMsgSource.EXTERNAL, "Incoming UDP error: " + e.Message);
            }

        }

        /// <summary>
        /// Parses one rebuilt buffer and acts on its command id. A buffer that InitIncomingMsg
        /// rejects, or one with an unhandled command, is ignored. This runs on the receive thread,
        /// so UI changes go through Dispatcher.Invoke.
        /// </summary>
        private void ProcessUdpMsg(byte[] receiveBuffer)
        {
            try
            {
                BinaryMsg incMsg = new BinaryMsg();

                if (incMsg.InitIncomingMsg(receiveBuffer))
                {
                    {
                        if (incMsg.CommandId == CapSureRemoteCmd.MercuryAudioMsg)
                        {
                            // ReceivingAudioData switches UtilityTimerProc from sending to
                            // playing, and LastBufferTimeIn is the reference point for its gap
                            // check.
                            ReceivingAudioData = true;
                            LastBufferTimeIn = HighPerfTimer.GetTime();
                            // Audio is only queued here; it is decrypted and played later, when
                            // UtilityTimerProc calls ProcessIncomingAudio.
                            Audio.IncomingAudioQueue.Enqueue(incMsg);
                            if (DebugWin != null)
                                DebugWin.SetIncomingAudioQueueCount(Audio.IncomingAudioQueue.Count);

                            //  An event for an OutputDevice shoves audio from queue to sound device, so need queue at RequestData callback level.
                            if (CSConfig.StateFlags.OutputType == CSConfig.AudioOutputType.RNKSteth)
                                Audio.AudioDevEvent.Set();
                        }
                        else if (incMsg.CommandId == CapSureRemoteCmd.InitAudioFileReceiveCmd)
                        {
                            // The file name is fixed, and FileMode.Create truncates an existing
                            // file, so each new save overwrites the previous recording.
                            String dir = MakeAudioDir();
                            SavedAudioFileName = dir + "\\ClearSteth.wav";

                            try
                            {
                                SendFileFS = new System.IO.FileStream(SavedAudioFileName, System.IO.FileMode.Create);
                                SendFileBinWriter = new System.IO.BinaryWriter(SendFileFS);
                            }
                            catch (Exception e)
                            {
                                // With both writers null, later data and end commands are ignored
                                // until the next init command succeeds.
                                SendFileFS = null;
                                SendFileBinWriter = null;

                                ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-CanNotOpenAudioFile", "Couldn't open") + " " +
                                    SavedAudioFileName + " - " + e.Message, "");

                                return;
                            }

                            // The record image stays hidden while a save is in progress; the end
                            // command shows it again.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                imgRecord.Visibility = Visibility.Hidden;
                            }));


                            // The format is 16-bit mono, so bytes per second is the sample rate
                            // times 2 and the block size is 2. For example, a rate of 8000 gives
                            // 16000 bytes per second.
                            int bytesPerSecond = Audio.SYSTEM_SAMPLE_RATE * 2;
                            int blockSize = 2;

                            // Writes a PCM WAV header with 4-byte placeholders for the RIFF size
                            // and the data size. The end command seeks to offsets 4 and 40 to fill
                            // them, which lines up only if RIFF_HEADER, FORMAT_WAVE, FORMAT_TAG
                            // and SUBCHUNK_ID are four bytes each and AUDIO_FORMAT is two.
                            SendFileBinWriter.Write(RIFF_HEADER, 0, RIFF_HEADER.Length);
                            SendFileBinWriter.Write(PackageInt(0xF00D, 4), 0, 4); // space for file size!!!
                            SendFileBinWriter.Write(FORMAT_WAVE, 0, FORMAT_WAVE.Length);
                            SendFileBinWriter.Write(FORMAT_TAG, 0, FORMAT_TAG.Length);
                            // The fmt fields follow in WAV order: chunk length 16, format code,
                            // one channel, sample rate, byte rate, block size and 16 bits per
                            // sample. PackageInt writes each of them little-endian.
                            SendFileBinWriter.Write(PackageInt(16, 4), 0, 4);
                            SendFileBinWriter.Write(AUDIO_FORMAT, 0, AUDIO_FORMAT.Length);
                            SendFileBinWriter.Write(PackageInt(1, 2), 0, 2);
                            SendFileBinWriter.Write(PackageInt(Audio.SYSTEM_SAMPLE_RATE, 4), 0, 4);
                            SendFileBinWriter.Write(PackageInt(bytesPerSecond, 4), 0, 4);
                            SendFileBinWriter.Write(PackageInt(blockSize, 2), 0, 2);
                            SendFileBinWriter.Write(PackageInt(16, 2), 0, 2);
                            SendFileBinWriter.Write(SUBCHUNK_ID, 0, SUBCHUNK_ID.Length);
                            SendFileBinWriter.Write(PackageInt(0xF00D, 4), 0, 4); // space for data size!!!


                        }
                        else if (incMsg.CommandId == CapSureRemoteCmd.ReceiveAudioFileDataMsg)
                        {
                            // Data that arrives before a successful init command is dropped.
                            if (SendFileBinWriter != null)
                            {
                                // Only the bytes after BinaryMsg.HEADER_SIZE are audio.
                                // TotalBytesReceived sums them to get the data-chunk size written
                                // at the end.
                                int rawLength = incMsg._bMsg.Length - BinaryMsg.HEADER_SIZE;
                                SendFileBinWriter.Write(incMsg._bMsg, BinaryMsg.HEADER_SIZE, rawLength);
                                TotalBytesReceived += rawLength;
                            }
                        }
                        else if (incMsg.CommandId == CapSureRemoteCmd.EndAudioFileReceiveCmd)
                        {
                            // Now write the length of the data chunk
                            if (SendFileBinWriter != null)
                            {
                                // Seek to the filesize byte location.
                                SendFileBinWriter.Seek(4, SeekOrigin.Begin);
                                // The RIFF size counts everything after its own 8-byte prefix,
                                // which is 36 header bytes plus the data. For example, 32,000 data
                                // bytes give 32,036.
                                SendFileBinWriter.Write(TotalBytesReceived + 36);

                                // Write length of raw data in wav file
                                SendFileBinWriter.Seek(40, SeekOrigin.Begin);
                                // Offset 40 is the data-size placeholder written just after the
                                // data-chunk id.
                                SendFileBinWriter.Write(TotalBytesReceived);

                                SendFileFS.Flush();

                                // close file,
                                SendFileBinWriter.Close();
                                SendFileFS.Close();
                                // Clearing the writer makes any data that arrives after the end
                                // command be ignored until the next init.
                                SendFileBinWriter = null;

                                ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioFileWritten", "ClearSteth has written a new stethoscope audio file to") +
                                    " " + SavedAudioFileName, "");

                                // Showing the record image again signals that the save has
                                // finished.
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    imgRecord.Visibility = Visibility.Visible;
                                }));
                            }
                        }
                        else if (incMsg.CommandId == CapSureRemoteCmd.MercuryDisconnectCmd)
                        {
                            MercuryDisconnect(true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while parsing or handling a buffer is logged under HEARINGS, and
                // that buffer is dropped.
                Logger.Instance.log(LogMsgSource.HEARINGS, "DecryptBytes() threw an exception - " + e.Message);
                return;
            }
        }

        /// <summary>
        /// Returns the fixed save folder under C:\ProgramData, creating it and any missing parent
        /// folders first. CreateDirectory failures are not caught here and reach the caller.
        /// </summary>
        private String MakeAudioDir()
        {
            // Make sure default audio dir is present
            String localData = @"C:\ProgramData\";
            String audioDir = System.IO.Path.Combine(localData,"Northwind Medical LLC\\ClearSteth");

            if (!Directory.Exists(audioDir))
            {
                Directory.CreateDirectory(audioDir);
            }

            return audioDir;
        }

        /// <summary>
        /// Deletes the same fixed WAV path that ProcessUdpMsg writes. A missing file is not an
        /// error, and delete failures are only logged. MakeAudioDir runs outside the try, so its
        /// exceptions reach the caller.
        /// </summary>
        private void DeleteStethFile()
        {
            String dirPath = MakeAudioDir();
            String fullPath = dirPath + @"\ClearSteth" + ".wav";

            try
            {
                if (File.Exists(fullPath))
                    File.Delete(fullPath);
            }
            catch (Exception e)
            {
                Logger.Instance.log(LogMsgSource.HEARINGS, "Deleting Audio Record file failed : " + e.Message);
            }

        }

        /// <summary>
        /// Packs the low 2 or 4 bytes of source in little-endian order. For example, 16 with length
        /// 2 gives 0x10, 0x00. 70000 (0x11170) with length 2 gives 0x70, 0x11, silently dropping
        /// the higher bits.
        /// </summary>
        static byte[] PackageInt(int source, int length = 2)
        {
            // Only the two field widths used in the WAV header are allowed; any other length
            // throws.
            if (length != 2 && length != 4)
                throw new ArgumentException("length must be either 2 or 4", "length");

            byte[] data = new byte[length];

            data[0] = (byte)(source & 0x00FF);
            data[1] = (byte)((source >> 8) & 0x00FF);

            if (length == 4)
            {
                data[2] = (byte)((source >> 16) & 0x00FF);
                // Shift binds tighter than the mask, so this is (source >> 24) & 0xFF, the same
                // pattern as the other bytes.
                data[3] = (byte)(source >> 24 & 0x00FF);
            }

            return data;
        }

        /// <summary>
        /// Handles at most one queued message per call. The lock makes concurrent callers update
        /// the sequence fields one at a time.
        /// </summary>
        private void ProcessIncomingAudio()
        {
            lock (ProcessIncomingAudioLock)
            {
                BinaryMsg newMsg = null;
                if (!Audio.IncomingAudioQueue.TryDequeue(out newMsg))
                    return;

                if (DebugWin != null)
                    DebugWin.SetIncomingAudioQueueCount(Audio.IncomingAudioQueue.Count);

                // Until sequence 1 arrives, every buffer is dropped. After more than 20
                // utility-timer ticks a Seq1NotFound notice asks the remote to restart its
                // sequence, and the wait window resets, so the notice repeats about every 20 ticks
                // while the wait lasts.
                if (WaitingForSequence1)
                {
                    if (newMsg._sequenceNumber != 1)
                    {
                        if (UtilityTimerCounter - StartWaitForSequence1Tick > 20)
                        {
                            Logger.Instance.log(LogMsgSource.EXTERNAL, "Toss Buffer - Waiting for Seq 1 - SENDING RE-INIT SEQUENCE MESSAGE");
                            ClearStethConnectErrorNotif reInitSeqMsg = new ClearStethConnectErrorNotif();
                            reInitSeqMsg.Init(ApplicationEndpoint.GMS_HOUSECALL_APP, ApplicationEndpoint.CLEARSTETH_APP,
                                ClearStethConnectErrorEnum.Seq1NotFound);
                            byte[] xmlMessage = reInitSeqMsg.GetXml();
                            _clientConnection.SendToRemote(xmlMessage);
                            StartWaitForSequence1Tick = UtilityTimerCounter;

                        }
                        else
                        {
                            Logger.Instance.log(LogMsgSource.EXTERNAL, "Toss Buffer - Waiting for Seq 1 - dumping Seq " + newMsg._sequenceNumber);
                        }
                        return;
                    }
                    else
                    {
                        Logger.Instance.log(LogMsgSource.EXTERNAL, "Got Seq 1.");
                        WaitingForSequence1 = false;
                    }

                }

                int rawLength = newMsg._dataLength;
                // Rejects a message whose declared data length is negative or larger than the
                // bytes after the header, before any copy could run out of range.
                if (newMsg._bMsg == null || rawLength < 0 || rawLength > newMsg._bMsg.Length - BinaryMsg.HEADER_SIZE)
                {
                    Logger.Instance.log(LogMsgSource.EXTERNAL, "Toss Buffer - data length does not match message size: " + rawLength);
                    return;
                }
                byte[] rawBytes = new byte[rawLength];
                Array.Copy(newMsg._bMsg, BinaryMsg.HEADER_SIZE, rawBytes, 0, rawLength);

                // -1 means no sequence has been seen yet. Setting the last number to one less than
                // this buffer's number sends this buffer down the in-order branch below.
                if (LastSequenceNumberReceived == -1)
                {
                    AddError(DebugWindow.ErrorType.BufferIntervalError,
                        string.Format("LastSequenceNumberReceived is being intialized to incoming sequence number {0}", newMsg._sequenceNumber));
                    LastSequenceNumberReceived = newMsg._sequenceNumber - 1;
                }

                // Buffers are taken in strict order. For example, with a last number of 5:
                // sequence 6 is played and the last number becomes 6; a second 6 counts as a
                // duplicate and is dropped; 8 resets the last number to 8 but is itself dropped; a
                // late 7 is then below 8 and dropped.
                if (newMsg._sequenceNumber > (LastSequenceNumberReceived + 1))
                {
                    RedundantBuffersReceived = 1;
                    LastSequenceNumberReceived = newMsg._sequenceNumber;
                    AddError(DebugWindow.ErrorType.BufferLossError, "Re-Initialized Sequence");
                    Logger.Instance.log(LogMsgSource.EXTERNAL, "Toss Buffer - Re-Initialized Sequence - Out-of-sequence number is " + newMsg._sequenceNumber);
                    return;
                }
                else if (newMsg._sequenceNumber < LastSequenceNumberReceived)
                {

                    String Msg = "Sequence Number - " + newMsg._sequenceNumber + " : Last - " + LastSequenceNumberReceived;
                    AddError(DebugWindow.ErrorType.BufferSequenceError, Msg);

                    Logger.Instance.log(LogMsgSource.EXTERNAL, "Toss Buffer - SequenceNumber is less than last sequence number. Seq: " + LastSequenceNumberReceived
                        + "  Last: " + newMsg._sequenceNumber);
                    if (DebugWin != null)
                        DebugWin.ErrorString("-----Out of sequence buffer tossed.");
                    return;
                }
                else if (newMsg._sequenceNumber == (LastSequenceNumberReceived + 1))
                {
                    LastSequenceNumberReceived = LastSequenceNumberReceived + 1;
                    RedundantBuffersReceived = 1;
                }
                else if (newMsg._sequenceNumber == LastSequenceNumberReceived)
                {
                    // A repeated sequence number is dropped; only the running count records that
                    // it arrived.
                    RedundantBuffersReceived++;
                    return;
                }

                // Redundancy is only used to detect duplicate packets.
                if (RedundantBuffersReceived == 1)
                {
                    // Only the in-order branch falls through to here, and it has just set the
                    // count to 1.
                    byte[] bytesToPlay = null;
                    try
                    {
                        // If decryption fails, the output still receives one buffer of silence,
                        // sized at two bytes per sample, in place of the lost audio.
                        bytesToPlay = Audio.DecryptBytes(rawBytes);
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.log(LogMsgSource.HEARINGS, "DecryptBytes error -" + e.Message);

                        int length = MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES * 2;
                        bytesToPlay = new byte[length];

                        for (int i = 0; i < length; i++)
                            bytesToPlay[i] = 0;
                    }
                    Audio.DecodedAudioCallback(bytesToPlay);
                }
            }
        }

        /// <summary>
        /// Runs once per utility-timer tick. UtilityTimerCounter is also the clock for the Seq 1
        /// timeout in ProcessIncomingAudio. While audio is arriving, each tick checks for gaps,
        /// plays everything queued and refreshes the quality icon; otherwise it sends queued
        /// outgoing audio.
        /// </summary>
        void UtilityTimerProc(object state)
        {

            UtilityTimerCounter++;

            if (ReceivingAudioData)
            {
                // The gap between buffers is checked only on every fifth tick.
                if (((UtilityTimerCounter % 5) == 0) && (HighPerfTimer != null))
                {
                    Int64 now = HighPerfTimer.GetTime();
                    // The gap since the last audio buffer is measured in HighPerfTimer.Duration
                    // units. A gap above 1.25 records both the large-gap error and the interval
                    // error. Stethoscope types other than the two below are not checked.
                    Double delta = HighPerfTimer.Duration(LastBufferTimeIn, now);

                    // Lets set the error threshold according to the source
                    if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)
                    {
                        if (delta > 1.25)
                        {
                            AddError(DebugWindow.ErrorType.BUFFER_GRT_THN_128_USEC, "Interval - " + delta);
                        }

                        if (delta > 0.14)
                        {
                            AddError(DebugWindow.ErrorType.BufferIntervalError, "Interval - " + delta);
                        }
                    }
                    else if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO)
                    {
                        if (delta > 1.25)
                        {
                            AddError(DebugWindow.ErrorType.BUFFER_GRT_THN_128_USEC, "Interval - " + delta);
                        }

                        if (delta > 0.35)
                        {
                            AddError(DebugWindow.ErrorType.BufferIntervalError, "Interval - " + delta);
                        }
                    }
                }


                if (Audio != null)
                {
                    // Drains the whole incoming queue in one tick, one message per
                    // ProcessIncomingAudio call.
                    while (Audio.IncomingAudioQueue.Count > 0)
                        ProcessIncomingAudio();
                }
                Int64 Now = 0;

                if (HighPerfTimer != null)
                    Now = HighPerfTimer.GetTime();

                if (DebugWin != null)
                {
                    // The level is rebuilt from scratch on every tick under the same lock AddError
                    // takes. Entries older than 3 duration units are removed, using a ToList
                    // snapshot so removal during the loop is allowed. Loss and large-gap errors
                    // give BigTrouble; interval and sequence errors give Trouble unless BigTrouble
                    // is already set, so the worst error wins regardless of order. An empty list
                    // leaves the level at OK.
                    lock (DebugWin.ErrorList)
                    {
                        DebugWin.CurErrLevel = DebugWindow.ErrorLevels.ErrorLevel_OK;

                        foreach (DebugWindow.ErrorListEntry entry in DebugWin.ErrorList.ToList())
                        {

                            Double duration = HighPerfTimer.Duration(entry.ErrorTime, Now);
                            if (duration > 3)
                            {
                                DebugWin.ErrorList.Remove(entry);
                                continue;
                            }

                            switch (entry.Error)
                            {
                                case DebugWindow.ErrorType.BufferIntervalError:
                                    // Complete green seemed unrealistic in 5 seconds and lower greens seems useless - get red later
                                    // so go to moderate and poor quickly
                                    if (DebugWin.CurErrLevel != DebugWindow.ErrorLevels.ErrorLevel_BigTrouble)
                                        DebugWin.CurErrLevel = DebugWindow.ErrorLevels.ErrorLevel_Trouble;
                                    break;

                                case DebugWindow.ErrorType.BufferLossError:
                                    // too significant for green so back down from 5 secs with poor
                                    DebugWin.CurErrLevel = DebugWindow.ErrorLevels.ErrorLevel_BigTrouble;
                                    break;

                                case DebugWindow.ErrorType.BUFFER_GRT_THN_128_USEC:
                                    DebugWin.CurErrLevel = DebugWindow.ErrorLevels.ErrorLevel_BigTrouble;
                                    break;
                                case DebugWindow.ErrorType.BufferSequenceError:
                                    if (DebugWin.CurErrLevel != DebugWindow.ErrorLevels.ErrorLevel_BigTrouble)
                                        DebugWin.CurErrLevel = DebugWindow.ErrorLevels.ErrorLevel_Trouble;
                                    break;
                            }
                        }
                    }
                }
                // The icon is set through a synchronous Invoke on QualityImage's dispatcher,
                // loading a new bitmap every tick. Without a debug window the icon is left
                // unchanged, because errors are kept only in its list.
                lock (QualityImage)
                {
                    if (DebugWin != null)
                    {
                        switch (DebugWin.CurErrLevel)
                        {
                            case DebugWindow.ErrorLevels.ErrorLevel_OK:
                                QualityImage.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    QualityImage.Source = new BitmapImage(new Uri("/Images/newage_signal_good.png", UriKind.Relative));
                                }));

                                break;
                            case DebugWindow.ErrorLevels.ErrorLevel_Trouble:
                                QualityImage.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    QualityImage.Source = new BitmapImage(new Uri("/Images/newage_signal_moderate.png", UriKind.Relative));
                                }));
                                break;
                            case DebugWindow.ErrorLevels.ErrorLevel_BigTrouble:

                                QualityImage.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    QualityImage.Source = new BitmapImage(new Uri("/Images/newage_signal_poor.png", UriKind.Relative));
                                }));
                                break;
                        }
                    }
                }
            }
            else
            {
                if (Audio != null)
                {
                    // When no audio is arriving, this side sends instead, draining the whole
                    // outgoing queue one SendAudio call at a time.
                    while (Audio.OutgoingAudioQueue.Count > 0)
                        Audio.SendAudio();
                }
            }
            try
            {
                // Pushes queue and resampler counters to the debug window; any exception here is
                // ignored so the tick still completes.
                if (DebugWin != null)
                {
                    DebugWin.SetAudioInQueueCount(Audio.AudioInQueue.Count);
                    DebugWin.SetAudioOutQueueCount(Audio.AudioOutQueue.Count);
                    DebugWin.SetAudioSendQueueCount(Audio.AudioSendQueue.Count);
                    DebugWin.SetOutgoingAudioQueueCount(Audio.OutgoingAudioQueue.Count);
                    DebugWin.SetIncomingAudioQueueCount(Audio.IncomingAudioQueue.Count);
                    Int64 _WriteSamples = 0;
                    Int64 _WriteBuffers = 0;
                    Int64 _ReadSamples = 0;
                    Int64 _ReadBuffers = 0;
                    Audio.GetResamplerBufferCounts(ref _WriteSamples, ref _WriteBuffers, ref _ReadSamples, ref _ReadBuffers);
                    DebugWin.SetResampleBufferCounts(_WriteSamples, _WriteBuffers, _ReadSamples, _ReadBuffers);
                }
            }
            catch (Exception e1)
            {

            }
        }


        /// <summary>
        /// Timestamps the error at the moment it is recorded. Without a debug window the error is
        /// dropped, so both error tracking and the quality icon depend on DebugWin existing.
        /// </summary>
        public void AddError(DebugWindow.ErrorType Type, String Details)
        {
            DebugWindow.ErrorListEntry newEntry;
            newEntry.ErrorTime = HighPerfTimer.GetTime();
            newEntry.Error = Type;

            String name = Type.ToString();

            if (DebugWin == null)
                return;

            // Shares the ErrorList lock with UtilityTimerProc, so an entry is never added while
            // the level is being rebuilt.
            lock (DebugWin.ErrorList)
            {
                DebugWin.ErrorList.Add(newEntry);

                if (DebugWin != null)
                    DebugWin.ErrorString("Error - " + name + " " + Details);
            }
        }

        /// <summary>
        /// Removes error entries older than 1 duration unit, a shorter window than the 3 units
        /// UtilityTimerProc uses. DebugWin must be non-null, because the lock dereferences its
        /// ErrorList.
        /// </summary>
        private void CheckErrorList()
        {
            Int64 Now = HighPerfTimer.GetTime();


            lock (DebugWin.ErrorList)
            {
                foreach (DebugWindow.ErrorListEntry entry in DebugWin.ErrorList.ToList())
                {

                    Double duration = HighPerfTimer.Duration(entry.ErrorTime, Now);

                    if (duration > 1)
                        DebugWin.ErrorList.Remove(entry);
                }
            }
        }


        /// <summary>
        /// Keeps a sliding window of the last BufferStatusQueueSize results, then divides the
        /// window size by the count of false entries. For example, 10 entries with 2 false give
        /// 5.0. With no false entries the float division gives infinity rather than throwing.
        /// </summary>
        private void UpdateBufferStatus(bool NewStatus)
        {
            BufferStatusQueue.Enqueue(NewStatus);
            if (BufferStatusQueue.Count > BufferStatusQueueSize)
                BufferStatusQueue.Dequeue();


            int total = 0;

            foreach (bool temp in BufferStatusQueue)
            {
                if (!temp)
                    total++;
            }
            float RelFactor = (float)BufferStatusQueue.Count / (float)total;

        }

        /// <summary>
        /// Wraps the payload with the command id and the current Audio.AudioBufferSequenceNumber.
        /// It is sent over UDP only if InitOutgoingMsg succeeds; otherwise nothing is sent.
        /// </summary>
        private void SendBinaryMessage(byte[] Msg, int CommandID, int TotalInSeq)
        {
            BinaryMsg BinMsg = new BinaryMsg();
            if (BinMsg.InitOutgoingMsg((CapSureRemoteCmd)CommandID, Msg, Audio.AudioBufferSequenceNumber, TotalInSeq))
            {
                SendToRemoteUdp(BinMsg._bMsg);
            }
        }

        /// <summary>
        /// Ignored until ProgramInitDone and when nothing is selected. It drops the current
        /// stethoscope object and then builds a new one according to the selected name.
        /// </summary>
        private void cbAudioInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!ProgramInitDone) // will toss call on initial seleciton setting.
            {
                return;
            }

            CSConfig.SourceStethoscopeType iCurrentStethType = CSConfig.StateFlags.StethType;
            string strStethType = "";
            int i = cbAudioInput.SelectedIndex;

            if (i == -1)
                return;

            strStethType = cbAudioInput.SelectedItem.ToString();

            if (Audio.Steth != null) // remote or stethoscope
            {
                Audio.Steth = null;
            }

            if (strStethType == "Cylaro") // this is what is printed on the stethoscope, a bluetooth name can be changed.
            {
                Audio.Steth = Audio.CreateCylaroSteth();
                CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;
                SetImgToolTip(imgEQ, "Cylaro");
                // The Cylaro tab is added only once, guarded by _isCylaroSelected.
                if (!_isCylaroSelected)
                {
                    AddCylaroTab();
                }
                // On a receiver, the output is switched to the first item whose text contains
                // "Cylaro" whenever the current output does not.
                if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver)
                {
                    string outAudio = Convert.ToString(cbAudioOutput.SelectedItem);
                    if (!(outAudio.Contains("Cylaro")))
                    {
                        //select Cylaro ouput
                        int i1;
                        // The loop stops at the first match, leaving i1 as that item's index.
                        for (i1 = 0; i1 < cbAudioOutput.Items.Count; i1++)
                        {
                            if (cbAudioOutput.Items[i1].ToString().Contains("Cylaro"))
                            {
                                break;
                            }
                        }
                        cbAudioOutput.SelectedIndex = i1;
                    }

                }

            }
            else if (strStethType.Contains("PCP"))
            {
                // Any name containing "PCP" selects the USB stethoscope and its equalizer tooltip.
                Audio.Steth = Audio.CreateRNKSteth();
                SetImgToolTip(imgEQ, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Equalizer-TT",
                    "Equalizer"));
                CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;
            }
            else if (strStethType == "")
            {
                // An empty name only raises an alert; the stethoscope stays cleared and StethType
                // is unchanged.
                ShowAlertWindow(true, true, "Audio input reset. Please", "configure audio output.");

            }
            else
            {
                // Any other name leaves no stethoscope object, and StethType keeps its previous
                // value.
                Audio.Steth = null;
                SetImgToolTip(imgEQ, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Equalizer-TT",
                    "Equalizer"));
            }

            // The configuration and icons are refreshed after every change that gets past the
            // early returns.
            UpdateClearStethConfig();
            SetIcons();
        }

        /// <summary>
        /// Ignored until ProgramInitDone. Changing the output also clears Audio.Steth, dropping the
        /// stethoscope object built by the input handler. Only the exact name "Cylaro" adds the
        /// Cylaro tab.
        /// </summary>
        private void cbAudioOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (!ProgramInitDone) // will toss call on initial seleciton setting.
                return;

            if (Audio.Steth != null) // remote or stethoscope
            {
                Audio.Steth = null;
            }

            int i = cbAudioOutput.SelectedIndex;
            string strOuputType = "";

            if (i != -1)
            {
                strOuputType = cbAudioOutput.SelectedItem.ToString();
            }

            if (strOuputType == "Cylaro" && !_isCylaroSelected)
            {
                AddCylaroTab();
            }
            UpdateClearStethConfig();
            SetIcons();
        }

        /// <summary>
        /// Sends the request as XML over _clientConnection, not through the UDP audio path.
        /// </summary>
        private void SendTerminateApplicationEndpointReq()
        {
            TerminateApplicationEndpointReq TAEndpointReqMsg = new TerminateApplicationEndpointReq();

            TAEndpointReqMsg.Init(ApplicationEndpoint.CLEARSTETH_APP,
               ApplicationEndpoint.GMS_CONTROL_APP, ApplicationEndpoint.CLEARSTETH_APP);

            byte[] xmlMessage = TAEndpointReqMsg.GetXml();
            _clientConnection.SendToRemote(xmlMessage);
        }

        /// <summary>
        /// Does nothing while output goes to the RNK stethoscope and audio is being sent to the
        /// remote, or while the image shows the not-available picture.
        /// </summary>
        private void imgEQ_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CSConfig.StateFlags.OutputType == CSConfig.AudioOutputType.RNKSteth && CSConfig.StateFlags.SendingAudioToRemote)
                return;

            String source = imgEQ.Source.ToString();
            if (source.Contains("Clear-Steth Levels NA.png"))
                return;

            // For the USB stethoscope, a click toggles the equalizer panel. The settings button is
            // visible while the panel is open and hidden when it closes, and the configuration and
            // Cylaro panels are always collapsed.
            if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)
            {
                if (gEqualizer.Visibility == Visibility.Collapsed)
                {
                    gEqualizer.Visibility = Visibility.Visible;
                    gConfiguration.Visibility = Visibility.Collapsed;
                    bSettings.Visibility = Visibility.Visible;

                    gCylaro.Visibility = Visibility.Collapsed;
                }
                else
                {
                    gEqualizer.Visibility = Visibility.Collapsed;
                    gConfiguration.Visibility = Visibility.Collapsed;
                    bSettings.Visibility = Visibility.Hidden;
                    gCylaro.Visibility = Visibility.Collapsed;
                }
            }
            else if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO)
            {
                // For Cylaro, a click toggles the Cylaro panel instead, and the settings button
                // stays visible either way.
                if (gCylaro.Visibility == Visibility.Collapsed)
                {
                    gEqualizer.Visibility = Visibility.Collapsed;
                    gConfiguration.Visibility = Visibility.Collapsed;
                    bSettings.Visibility = Visibility.Visible;
                    gCylaro.Visibility = Visibility.Visible;
                }
                else
                {
                    gEqualizer.Visibility = Visibility.Collapsed;
                    gConfiguration.Visibility = Visibility.Collapsed;
                    bSettings.Visibility = Visibility.Visible;
                    gCylaro.Visibility = Visibility.Collapsed;
                }
            }
            else
            {

                // Any other stethoscope type behaves like the USB case.
                if (gEqualizer.Visibility == Visibility.Collapsed)
                {
                    gEqualizer.Visibility = Visibility.Visible;
                    gConfiguration.Visibility = Visibility.Collapsed;
                    bSettings.Visibility = Visibility.Visible;
                    gCylaro.Visibility = Visibility.Collapsed;
                }
                else
                {
                    gEqualizer.Visibility = Visibility.Collapsed;
                    gConfiguration.Visibility = Visibility.Collapsed;
                    bSettings.Visibility = Visibility.Hidden;
                    gCylaro.Visibility = Visibility.Collapsed;
                }
            }

        }
    }
}
