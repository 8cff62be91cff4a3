/*
 * Serves one TCP client on its own thread. startClient stores the socket and connection number,
 * then doClientSession runs until the peer closes, a disconnect command arrives or any exception
 * occurs. The session first sends a connect response, then loops, reading one request per Read and
 * taking byte 0 as a version: 1 means a binary TransportMessage, any other value means ASCII XML
 * whose Command tag names the request. Each command queries the WA_Functions singleton under the
 * instance lock and answers in the request's own format, binary or XML. The socket is closed once
 * the loop ends.
 */
namespace GM_WAVitalsService
{
    using GM_WAMessage;
    using RenviVex;
    using System;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public class handleClinetConnection
    {
        /// <summary>
        /// Each connection has its own lock object, so it orders commands only within this session,
        /// not between separate client sessions.
        /// </summary>
        private object thisLock = new object();
        private TcpClient clientSocket;
        private string clientNo;

        /// <summary>
        /// Returns at once, because the session runs on a new foreground thread that uses
        /// clientSocket until doClientSession closes it. Call this once per instance, since a
        /// second call would start a second thread on the same fields.
        /// </summary>
        public void startClient(TcpClient inClientSocket, string clientNo)
        {
            this.clientSocket = inClientSocket;
            this.clientNo = clientNo;
            // The thread is neither kept nor joined; it ends when its session ends.
            new Thread(new ThreadStart(this.doClientSession)).Start();
        }

        /// <summary>
        /// Maps the enum to a new encoding and decodes the whole array, trailing zero bytes
        /// included. The only caller here passes ASCII, which turns bytes above 127 into '?'.
        /// </summary>
        private string ByteArrayToString(byte[] bytes, EncodingType encodingType)
        {
            Encoding encoding = null;
            switch (encodingType)
            {
                case EncodingType.ASCII:
                    encoding = new ASCIIEncoding();
                    break;

                case EncodingType.Unicode:
                    encoding = new UnicodeEncoding();
                    break;

                case EncodingType.UTF7:
                    encoding = new UTF7Encoding();
                    break;

                case EncodingType.UTF8:
                    encoding = new UTF8Encoding();
                    break;
            }
            return encoding.GetString(bytes);
        }

        /// <summary>
        /// Each pass of the loop reads one request, dispatches on its command and writes at most
        /// one reply. Setting closeSession ends the loop after the current pass, and a zero-byte
        /// read leaves it at once; either way the socket is closed at the end.
        /// </summary>
        private void doClientSession()
        {
            Logger.Instance.log(LogMsgSource.CI_LOG_DEBUG, "doClientSession() - entering");
            // Both buffers hold 70000 bytes. received takes the raw read, and payload gets the
            // same bytes shifted left by one, so the message body starts at index 0 without the
            // version byte.
            byte[] payload = new byte[70000];
            byte[] received = new byte[70000];
            byte[] vSendBuffer = null;
            string report = null;
            bool closeSession = false;
            // The connect response is sent once, on the first pass and before any client data is
            // read, so it always comes before the first reply on the stream.
            bool welcomePending = true;
            // Replaced by the parsed instance on each version 1 request; the initial empty object
            // only serves to call GetObjectInstance.
            TransportMessage message = new TransportMessage();
            WA_Functions instance = WA_Functions.Instance;
            // default(GM_WA_Command) is the enum's zero value; command is overwritten on each pass
            // before it is used.
            GM_WA_Command command = default(GM_WA_Command);
            while (!closeSession)
            {
                try
                {
                    // TcpClient.GetStream returns the same stream on every pass, and it throws
                    // once the client is no longer connected, which the catch turns into the end
                    // of the session.
                    NetworkStream s = this.clientSocket.GetStream();
                    if (welcomePending)
                    {
                        MgmtConnectResp resp = new MgmtConnectResp();
                        resp.Init(GM_WAStatusResult.Success, true);
                        byte[] transportByteStream = resp.GetTransportByteStream();
                        s.Write(transportByteStream, 0, transportByteStream.Length);
                        // Flushed at once so the greeting goes out before the thread blocks in
                        // Read.
                        s.Flush();
                        welcomePending = false;
                    }
                    // Reads at most the smaller of the socket's receive buffer size and 70000
                    // bytes. A return of 0 means the peer closed its side, so the loop exits
                    // without a reply.
                    if (s.Read(received, 0, Math.Min(this.clientSocket.ReceiveBufferSize, received.Length)) == 0)
                    {
                        break;
                    }
                    // Byte 0 selects the wire format: only exactly 1 is binary, and every other
                    // value, 0 included, is treated as ASCII XML.
                    byte version = received[0];
                    // 69999 is the buffer length minus the version byte, so the whole rest of
                    // received is copied, however many bytes this read returned.
                    Buffer.BlockCopy(received, 1, payload, 0, 69999);
                    if (version == 1)
                    {
                        // GetObjectInstance builds the message from payload, so the binary parser
                        // never sees the version byte.
                        message = message.GetObjectInstance(payload);
                        command = message.GetCommandId();
                    }
                    else
                    {
                        // The whole 69999-byte payload is decoded, so the text includes whatever
                        // follows the message; only the first Command tag pair is read from it.
                        string xml = this.ByteArrayToString(payload, EncodingType.ASCII);
                        // A missing or non-numeric Command tag gives 0. The int is cast to
                        // GM_WA_Command without a range check, and a value with no case falls to
                        // default and gets no reply.
                        command = (GM_WA_Command)ReadXML.GetValueInt(xml, "Command");
                    }
                    // This flag is reset on each pass, so only the cases that set it cause a
                    // write. report is not reset, so an unmatched command prints the previous
                    // pass's report, or null on the first pass.
                    bool reply = false;
                    Logger.Instance.log(LogMsgSource.CI_LOG_LOCAL, "doClientSession() - received command: " + command.ToString());
                    // The device query, the reply build and the 100 ms pause all run under the
                    // lock; the socket write happens after the lock is released.
                    lock (this.thisLock)
                    {
                        switch (command)
                        {
                            case GM_WA_Command.DeviceDataReqCmd:
                            {
                                // The data object is boxed into o and passed by ref. The reply
                                // below reads vData, so it shows what the call wrote into that
                                // same object; an object newly assigned to o would be ignored. The
                                // other data cases follow this pattern.
                                DeviceData vData = new DeviceData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.DeviceDataReqCmd, ref o);
                                // The reply format follows the request. Version 1 gets a typed
                                // response built from the filled fields and the call's result; any
                                // other version gets the object's own XML for that result as ASCII
                                // bytes.
                                if (version == 1)
                                {
                                    DeviceDataResp resp = new DeviceDataResp();
                                    // Init takes the fields by position, so the order here must
                                    // follow each response type's Init parameter list, as in the
                                    // other cases.
                                    resp.Init(result, vData.DT, vData.DeviceGUID, vData.ModelName, vData.ModelNumber, vData.RunTime, vData.SerialNumber);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                else
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                report = "Sending DeviceDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.FirmwareDataReqCmd:
                            {
                                FirmwareData vData = new FirmwareData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.FirmwareDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    FirmwareDataResp resp = new FirmwareDataResp();
                                    resp.Init(result, vData.Description, vData.Version);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending FirmwareDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.LocationDataReqCmd:
                            {
                                LocationData vData = new LocationData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.LocationDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    LocationDataResp resp = new LocationDataResp();
                                    resp.Init(result, vData.Location);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending LocationDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.TemperatureDataReqCmd:
                            {
                                TemperatureData vData = new TemperatureData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.TemperatureDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    TemperatureDataResp resp = new TemperatureDataResp();
                                    resp.Init(result, vData.ExtStatus, vData.Method, vData.Mode, vData.Source, vData.Status, vData.STime, vData.Temperature, vData.ErrClassID, vData.ErrorCode, vData.ErrorText, vData.Description);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending TemperatureDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.SpO2DataReqCmd:
                            {
                                SpO2Data vData = new SpO2Data();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.SpO2DataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    SpO2DataResp resp = new SpO2DataResp();
                                    resp.Init(result, vData.ExtStatus, vData.Method, vData.Mode, vData.Source, vData.Status, vData.STime, vData.HR, vData.Sat, vData.Enabled, vData.InstalledModule, vData.ErrClassID, vData.ErrorCode, vData.ErrorText, vData.Description);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending SpO2DataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.BloodPressureDataReqCmd:
                            {
                                BloodPressureData vData = new BloodPressureData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.BloodPressureDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    BloodPressureDataResp resp = new BloodPressureDataResp();
                                    resp.Init(result, vData.Diastolic, vData.ExtStatus, vData.HR, vData.MAP, vData.Method, vData.Mode, vData.Source, vData.Status, vData.STime, vData.Systolic, vData.DisplayUnits, vData.MAPDisplay, vData.ErrClassID, vData.ErrorCode, vData.ErrorText, vData.Description);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending BloodPressureDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.HeightDataReqCmd:
                            {
                                HeightData vData = new HeightData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.HeightDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    HeightDataResp resp = new HeightDataResp();
                                    resp.Init(result, vData.ExtStatus, vData.HEIGHT, vData.Method, vData.Mode, vData.Source, vData.Status, vData.STime, vData.DisplayUnits, vData.Enabled, vData.HeightDefault, vData.ManualHeight);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending HeightDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.WeightDataReqCmd:
                            {
                                WeightData vData = new WeightData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.WeightDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    WeightDataResp resp = new WeightDataResp();
                                    resp.Init(result, vData.ExtStatus, vData.Method, vData.Mode, vData.Source, vData.Stabilization, vData.Status, vData.STime, vData.WEIGHT, vData.DisplayUnits, vData.Enabled, vData.ManualWeight, vData.WeightDefault);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending WeightDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.ClinicianDataReqCmd:
                            {
                                ClinicianData vData = new ClinicianData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.ClinicianDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    ClinicianDataResp resp = new ClinicianDataResp();
                                    resp.Init(result, vData.ExtStatus, vData.Identifier, vData.Method, vData.Mode, vData.Source, vData.Status, vData.STime);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending ClinicianDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.PatientDataReqCmd:
                            {
                                PatientData vData = new PatientData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.PatientDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string xml = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    PatientDataResp resp = new PatientDataResp();
                                    resp.Init(result, vData.ExtStatus, vData.Identifier, vData.Method, vData.Mode, vData.Source, vData.Status, vData.STime);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending PatientDataResp to Client";
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.IsConnectedToSDKReqCmd:
                            {
                                // Only asks WA_Functions for its connection state; both reply
                                // forms report Success, whatever that state is.
                                bool isConnected = instance.IsConnectedToSDK();
                                if (version != 1)
                                {
                                    IsConnectedData vData = new IsConnectedData();
                                    vData.IsConnected = isConnected;
                                    string xml = vData.BuildXML(GM_WAStatusResult.Success);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    IsConnectedToSDKResp resp = new IsConnectedToSDKResp();
                                    resp.Init(GM_WAStatusResult.Success, isConnected);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending IsConnectedToSDKResp to Client = " + isConnected.ToString();
                                reply = true;
                                break;
                            }
                            case GM_WA_Command.ConnectToSDKReqCmd:
                            {
                                bool vIsConnected = false;
                                // The config file name is passed exactly as written. The XML reply
                                // below states Success even when result is not Success, while the
                                // binary reply carries result; both carry vIsConnected.
                                GM_WAStatusResult result = instance.ConnectToSDK("wasdkconfig.xml", ref vIsConnected);
                                if (version != 1)
                                {
                                    ConnectToSDKData vData = new ConnectToSDKData();
                                    vData.IsConnected = vIsConnected;
                                    string xml = vData.BuildXML(GM_WAStatusResult.Success);
                                    vSendBuffer = Encoding.ASCII.GetBytes(xml);
                                }
                                else
                                {
                                    ConnectToSDKResp resp = new ConnectToSDKResp();
                                    resp.Init(result, vIsConnected);
                                    vSendBuffer = resp.GetTransportByteStream();
                                }
                                report = "Sending ConnectToSDKResp to Client" + vIsConnected.ToString();
                                reply = true;
                                break;
                            }
                            // No reply is written; the loop ends after this pass and the socket is
                            // then closed.
                            case GM_WA_Command.DisconnectFromSDKReqCmd:
                                closeSession = true;
                                report = "Closing socket connection";
                                Logger.Instance.log(LogMsgSource.CI_LOG_LOCAL, "doClientSession() - Closing socket connection");
                                break;

                            // Unknown commands leave reply false, so nothing is sent and the loop
                            // goes back to Read.
                            default:
                                break;
                        }
                        // Every command, matched or not, adds a 100 ms pause while the lock is
                        // held.
                        Thread.Sleep(100);
                    }
                    if (reply)
                    {
                        // vSendBuffer holds this pass's reply, since reply is only true after a
                        // case has assigned the buffer.
                        s.Write(vSendBuffer, 0, vSendBuffer.Length);
                        s.Flush();
                    }
                    // Printed on every pass that completes without an exception, including a
                    // disconnect.
                    string line = string.Format("Connection #{0} >> {1}", this.clientNo, report);
                    Console.WriteLine(line);
                }
                catch (Exception ex)
                {
                    // Any exception from the stream, the parsing or the device calls ends the
                    // session, after it is written to the console and the log.
                    Console.WriteLine(" >> " + ex.ToString());
                    closeSession = true;
                    Logger.Instance.log(LogMsgSource.CI_LOG_ERROR, "doClientSession() - exception: " + ex.ToString());
                }
            }
            try
            {
                // Close errors are ignored so the thread always finishes. This runs both after the
                // break and after a normal end of the loop.
                this.clientSocket.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Nested in the class, so code elsewhere names it handleClinetConnection.EncodingType.
        /// </summary>
        public enum EncodingType
        {
            ASCII,
            Unicode,
            UTF7,
            UTF8
        }
    }
}
