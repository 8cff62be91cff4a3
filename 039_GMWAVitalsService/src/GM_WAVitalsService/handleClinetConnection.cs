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
        private object thisLock = new object();
        private TcpClient clientSocket;
        private string clNo;

        public void startClient(TcpClient inClientSocket, string clineNo)
        {
            this.clientSocket = inClientSocket;
            this.clNo = clineNo;
            new Thread(new ThreadStart(this.doClientSession)).Start();
        }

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

        private void doClientSession()
        {
            Logger.Instance.log(LogMsgSource.CI_LOG_DEBUG, "doClientSession() - entering");
            int num = 0;
            byte[] buffer = new byte[70000];
            byte[] buffer2 = new byte[70000];
            byte[] vSendBuffer = null;
            string str = null;
            num = 0;
            bool flag = false;
            bool binaryDataFormat = true;
            TransportMessage message = new TransportMessage();
            WA_Functions instance = WA_Functions.Instance;
            GM_WA_Command command = default(GM_WA_Command);
            while (!flag)
            {
                try
                {
                    num++;
                    NetworkStream s = this.clientSocket.GetStream();
                    if (binaryDataFormat)
                    {
                        MgmtConnectResp resp = new MgmtConnectResp();
                        resp.Init(GM_WAStatusResult.Success, true);
                        byte[] transportByteStream = resp.GetTransportByteStream();
                        s.Write(transportByteStream, 0, transportByteStream.Length);
                        s.Flush();
                        binaryDataFormat = false;
                    }
                    if (s.Read(buffer2, 0, Math.Min(this.clientSocket.ReceiveBufferSize, buffer2.Length)) == 0)
                    {
                        break;
                    }
                    byte version = buffer2[0];
                    Buffer.BlockCopy(buffer2, 1, buffer, 0, 69999);
                    if (version == 1)
                    {
                        message = message.GetObjectInstance(buffer);
                        command = message.GetCommandId();
                    }
                    else
                    {
                        string xml = this.ByteArrayToString(buffer, EncodingType.ASCII);
                        command = (GM_WA_Command)ReadXML.GetValueInt(xml, "Command");
                    }
                    bool flag4 = false;
                    Logger.Instance.log(LogMsgSource.CI_LOG_LOCAL, "doClientSession() - received command: " + command.ToString());
                    lock (this.thisLock)
                    {
                        switch (command)
                        {
                            case GM_WA_Command.DeviceDataReqCmd:
                            {
                                DeviceData data15 = new DeviceData();
                                object obj11 = data15;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.DeviceDataReqCmd, ref obj11);
                                if (version == 1)
                                {
                                    DeviceDataResp resp15 = new DeviceDataResp();
                                    resp15.Init(result, data15.DT, data15.DeviceGUID, data15.ModelName, data15.ModelNumber, data15.RunTime, data15.SerialNumber);
                                    vSendBuffer = resp15.GetTransportByteStream();
                                }
                                else
                                {
                                    string str13 = data15.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str13);
                                }
                                str = "Sending DeviceDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.FirmwareDataReqCmd:
                            {
                                FirmwareData data14 = new FirmwareData();
                                object obj10 = data14;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.FirmwareDataReqCmd, ref obj10);
                                if (version != 1)
                                {
                                    string str12 = data14.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str12);
                                }
                                else
                                {
                                    FirmwareDataResp resp14 = new FirmwareDataResp();
                                    resp14.Init(result, data14.Description, data14.Version);
                                    vSendBuffer = resp14.GetTransportByteStream();
                                }
                                str = "Sending FirmwareDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.LocationDataReqCmd:
                            {
                                LocationData data13 = new LocationData();
                                object obj9 = data13;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.LocationDataReqCmd, ref obj9);
                                if (version != 1)
                                {
                                    string str11 = data13.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str11);
                                }
                                else
                                {
                                    LocationDataResp resp13 = new LocationDataResp();
                                    resp13.Init(result, data13.Location);
                                    vSendBuffer = resp13.GetTransportByteStream();
                                }
                                str = "Sending LocationDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.TemperatureDataReqCmd:
                            {
                                TemperatureData data12 = new TemperatureData();
                                object obj8 = data12;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.TemperatureDataReqCmd, ref obj8);
                                if (version != 1)
                                {
                                    string str10 = data12.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str10);
                                }
                                else
                                {
                                    TemperatureDataResp resp12 = new TemperatureDataResp();
                                    resp12.Init(result, data12.ExtStatus, data12.Method, data12.Mode, data12.Source, data12.Status, data12.STime, data12.Temperature, data12.ErrClassID, data12.ErrorCode, data12.ErrorText, data12.Description);
                                    vSendBuffer = resp12.GetTransportByteStream();
                                }
                                str = "Sending TemperatureDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.SpO2DataReqCmd:
                            {
                                SpO2Data data11 = new SpO2Data();
                                object obj7 = data11;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.SpO2DataReqCmd, ref obj7);
                                if (version != 1)
                                {
                                    string str9 = data11.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str9);
                                }
                                else
                                {
                                    SpO2DataResp resp11 = new SpO2DataResp();
                                    resp11.Init(result, data11.ExtStatus, data11.Method, data11.Mode, data11.Source, data11.Status, data11.STime, data11.HR, data11.Sat, data11.Enabled, data11.InstalledModule, data11.ErrClassID, data11.ErrorCode, data11.ErrorText, data11.Description);
                                    vSendBuffer = resp11.GetTransportByteStream();
                                }
                                str = "Sending SpO2DataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.BloodPressureDataReqCmd:
                            {
                                BloodPressureData data10 = new BloodPressureData();
                                object obj6 = data10;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.BloodPressureDataReqCmd, ref obj6);
                                if (version != 1)
                                {
                                    string str8 = data10.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str8);
                                }
                                else
                                {
                                    BloodPressureDataResp resp10 = new BloodPressureDataResp();
                                    resp10.Init(result, data10.Diastolic, data10.ExtStatus, data10.HR, data10.MAP, data10.Method, data10.Mode, data10.Source, data10.Status, data10.STime, data10.Systolic, data10.DisplayUnits, data10.MAPDisplay, data10.ErrClassID, data10.ErrorCode, data10.ErrorText, data10.Description);
                                    vSendBuffer = resp10.GetTransportByteStream();
                                }
                                str = "Sending BloodPressureDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.HeightDataReqCmd:
                            {
                                HeightData data9 = new HeightData();
                                object obj5 = data9;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.HeightDataReqCmd, ref obj5);
                                if (version != 1)
                                {
                                    string str7 = data9.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str7);
                                }
                                else
                                {
                                    HeightDataResp resp9 = new HeightDataResp();
                                    resp9.Init(result, data9.ExtStatus, data9.HEIGHT, data9.Method, data9.Mode, data9.Source, data9.Status, data9.STime, data9.DisplayUnits, data9.Enabled, data9.HeightDefault, data9.ManualHeight);
                                    vSendBuffer = resp9.GetTransportByteStream();
                                }
                                str = "Sending HeightDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.WeightDataReqCmd:
                            {
                                WeightData data8 = new WeightData();
                                object obj4 = data8;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.WeightDataReqCmd, ref obj4);
                                if (version != 1)
                                {
                                    string str6 = data8.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str6);
                                }
                                else
                                {
                                    WeightDataResp resp8 = new WeightDataResp();
                                    resp8.Init(result, data8.ExtStatus, data8.Method, data8.Mode, data8.Source, data8.Stabilization, data8.Status, data8.STime, data8.WEIGHT, data8.DisplayUnits, data8.Enabled, data8.ManualWeight, data8.WeightDefault);
                                    vSendBuffer = resp8.GetTransportByteStream();
                                }
                                str = "Sending WeightDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.ClinicianDataReqCmd:
                            {
                                ClinicianData data7 = new ClinicianData();
                                object obj3 = data7;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.ClinicianDataReqCmd, ref obj3);
                                if (version != 1)
                                {
                                    string str5 = data7.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str5);
                                }
                                else
                                {
                                    ClinicianDataResp resp7 = new ClinicianDataResp();
                                    resp7.Init(result, data7.ExtStatus, data7.Identifier, data7.Method, data7.Mode, data7.Source, data7.Status, data7.STime);
                                    vSendBuffer = resp7.GetTransportByteStream();
                                }
                                str = "Sending ClinicianDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.PatientDataReqCmd:
                            {
                                PatientData vData = new PatientData();
                                object o = vData;
                                GM_WAStatusResult result = instance.MakeWADeviceRequest(GM_WA_Command.PatientDataReqCmd, ref o);
                                if (version != 1)
                                {
                                    string str4 = vData.BuildXML(result);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str4);
                                }
                                else
                                {
                                    PatientDataResp resp6 = new PatientDataResp();
                                    resp6.Init(result, vData.ExtStatus, vData.Identifier, vData.Method, vData.Mode, vData.Source, vData.Status, vData.STime);
                                    vSendBuffer = resp6.GetTransportByteStream();
                                }
                                str = "Sending PatientDataResp to Client";
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.IsConnectedToSDKReqCmd:
                            {
                                bool flag5 = instance.IsConnectedToSDK();
                                if (version != 1)
                                {
                                    IsConnectedData data3 = new IsConnectedData();
                                    data3.IsConnected = flag5;
                                    string str3 = data3.BuildXML(GM_WAStatusResult.Success);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str3);
                                }
                                else
                                {
                                    IsConnectedToSDKResp resp3 = new IsConnectedToSDKResp();
                                    resp3.Init(GM_WAStatusResult.Success, flag5);
                                    vSendBuffer = resp3.GetTransportByteStream();
                                }
                                str = "Sending IsConnectedToSDKResp to Client = " + flag5.ToString();
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.ConnectToSDKReqCmd:
                            {
                                bool vIsConnected = false;
                                GM_WAStatusResult result = instance.ConnectToSDK("wasdkconfig.xml", ref vIsConnected);
                                if (version != 1)
                                {
                                    ConnectToSDKData data2 = new ConnectToSDKData();
                                    data2.IsConnected = vIsConnected;
                                    string str2 = data2.BuildXML(GM_WAStatusResult.Success);
                                    vSendBuffer = Encoding.ASCII.GetBytes(str2);
                                }
                                else
                                {
                                    ConnectToSDKResp resp2 = new ConnectToSDKResp();
                                    resp2.Init(result, vIsConnected);
                                    vSendBuffer = resp2.GetTransportByteStream();
                                }
                                str = "Sending ConnectToSDKResp to Client" + vIsConnected.ToString();
                                flag4 = true;
                                break;
                            }
                            case GM_WA_Command.DisconnectFromSDKReqCmd:
                                flag = true;
                                str = "Closing socket connection";
                                Logger.Instance.log(LogMsgSource.CI_LOG_LOCAL, "doClientSession() - Closing socket connection");
                                break;

                            default:
                                break;
                        }
                        Thread.Sleep(100);
                    }
                    if (flag4)
                    {
                        s.Write(vSendBuffer, 0, vSendBuffer.Length);
                        s.Flush();
                    }
                    string line = string.Format("Connection #{0} >> {1}", this.clNo, str);
                    Console.WriteLine(line);
                }
                catch (Exception exception1)
                {
                    Console.WriteLine(" >> " + exception1.ToString());
                    flag = true;
                    Logger.Instance.log(LogMsgSource.CI_LOG_ERROR, "doClientSession() - exception: " + exception1.ToString());
                }
            }
            try
            {
                this.clientSocket.Close();
            }
            catch (Exception)
            {
            }
        }

        public enum EncodingType
        {
            ASCII,
            Unicode,
            UTF7,
            UTF8
        }
    }
}
