/*
 * Holds a request that carries local, storage and MWL connection settings, plus TLS, retry,
 * institution, station and upload-speed options, and converts it to and from JSON and XML. The
 * constructor gives every field a default, and Init then overwrites them all from its arguments.
 * GetJSON and InitFromJSON use the same key names, and GetXml and InitfromXmlInternal use the same
 * X_ element keys, so a message written by one side can be read back by the other. The only state
 * is the public fields and the base members CommandId, StatusResultId and the endpoints.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Net.Sockets;

namespace ZalsaNex
{
    [Serializable()]
    public class E3PacsConfigurationReq : BaseMessage<E3PacsConfigurationReq>
    {
        public string LocalAET;       // Local AET for this connection
        public string LocalIP;        // IP of the local machine 
        public int    LocalPort;      // Port for the remote machine to communicate with the local machine 
        public string StorageAET;     // AET of the remote PACS to communicate with 
        public string StorageIP;      // IP of the remote PACS  
        public int    StoragePort;    // Port of the remote PACS 
        public string MwlAET;         // MWL AET for this connection 
        public string MwlIP;          // MWL remote IP 
        public int    MwlPort;        // MWL remote port 
        public bool   UseTLS;         // Use TLS connection 
        public int    NumberOfRetries;// Number of transfer retries 
        public string InstitutionName;
        public string StationName;
        /// <summary>
        /// With the constructor default of 2, a fresh request asks for High speed.
        /// </summary>
        public int    UploadSpeed;    // 0 - Low, 1 - Med, 2 - High

        /// <summary>
        /// Fixes CommandId so that both serializers tag the message as this request type. Strings
        /// start empty rather than null, ports and retries start at zero, and TLS starts off.
        /// </summary>
        public E3PacsConfigurationReq()
        {
            CommandId = CapSureRemoteCmd.E3PacsConfigurationReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            LocalAET = "";
            LocalIP = "";
            LocalPort = 0;
            StorageAET = "";
            StorageIP = "";
            StoragePort = 0;
            MwlAET = "";
            MwlIP = "";
            MwlPort = 0;
            UseTLS = false;
            NumberOfRetries = 0;
            InstitutionName = "";
            StationName = "";
            UploadSpeed = 2;
        }

        /// <summary>
        /// Overwrites every payload field and resets StatusResultId to NoStatus, but leaves
        /// CommandId as the constructor set it. It does no range checks, so a port or uploadSpeed
        /// outside the expected values is stored as given.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            string localAET, string localIP, int localPort, string storageAET, string storageIP, int storagePort, string mwlAET, string mwlIP, int mwlPort, bool useTLS,
            int numRetries, string institutionName, string stationName, int uploadSpeed)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            LocalAET = localAET;
            LocalIP = localIP;
            LocalPort = localPort;
            StorageAET = storageAET;
            StorageIP = storageIP;
            StoragePort = storagePort;
            MwlAET = mwlAET;
            MwlIP = mwlIP;
            MwlPort = mwlPort;
            UseTLS = useTLS;
            NumberOfRetries = numRetries;
            InstitutionName = institutionName;
            StationName = stationName;
            UploadSpeed = uploadSpeed;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Hands this instance to the base GetByteStream, which produces the bytes to send.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Inserts values into the text as they are, without escaping. NumberOfRetries goes out
        /// under the key NumRetries, which InitFromJSON reads back. UseTLS is lower-cased to give
        /// JSON true or false. UploadSpeed is the only number written in quotes. With defaults the
        /// output is
        /// {"LocalAET":"","LocalIP":"","LocalPort":0,...,"UseTLS":false,"NumRetries":0,...,"UploadSpeed":"2"}.
        /// </summary>
        public string GetJSON()
        {

            return "{\"LocalAET\":\"" + LocalAET + "\",\"LocalIP\":\"" + LocalIP + "\",\"LocalPort\":" + LocalPort.ToString() + ",\"MwlAET\":\"" + MwlAET +
                        "\",\"MwlIP\":\"" + MwlIP + "\",\"MwlPort\":" + MwlPort.ToString() + ",\"StorageAET\":\"" + StorageAET +
                        "\",\"StorageIP\":\"" + StorageIP + "\",\"StoragePort\":" + StoragePort.ToString() + ",\"UseTLS\":" + UseTLS.ToString().ToLower() +
                        ",\"NumRetries\":" + NumberOfRetries.ToString() + ",\"InstitutionName\":\"" + InstitutionName + "\",\"StationName\":\"" + StationName + "\"" +
                        ",\"UploadSpeed\":\"" + UploadSpeed + "\"" + "}";
        }

        /// <summary>
        /// The base reads the common fields first, and its result is ignored. The method returns
        /// true only if all fourteen casts succeed. The first cast that throws makes it return
        /// false, and any fields assigned before that point keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retVal = false;
            try
            {
                LocalAET = (string)json_o.LocalAET;
                LocalIP = (string)json_o.LocalIP;
                LocalPort = (int)json_o.LocalPort;
                MwlAET = (string)json_o.MwlAET;
                MwlIP = (string)json_o.MwlIP;
                MwlPort = (int)json_o.MwlPort;
                StorageAET = (string)json_o.StorageAET;
                StorageIP = (string)json_o.StorageIP;
                StoragePort = (int)json_o.StoragePort;
                UseTLS = (bool)json_o.UseTLS;
                NumberOfRetries = (int)json_o.NumRetries;
                InstitutionName = (string)json_o.InstitutionName;
                StationName = (string)json_o.StationName;
                UploadSpeed = (int)json_o.UploadSpeed;
                retVal = true;
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Returns null instead of throwing if any step fails, so callers must check for null
        /// before sending.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument serializedDoc = null;
            XmlNode messageNode = null;
            try
            {
                CreateInitialXml(ref serializedDoc, ref messageNode);
                // Command id and status are written ahead of the payload. The reader takes the
                // status from X_STATUS as an integer.
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_LOCALAET, LocalAET);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_LOCALIP, LocalIP);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_LOCALPORT, LocalPort);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_MWLAET, MwlAET);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_MWLIP, MwlIP);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_MWLPORT, MwlPort);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_STORAGEAET, StorageAET);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_STORAGEIP, StorageIP);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_STORAGEPORT, StoragePort);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_USETLS, UseTLS);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_NUMRETRIES, NumberOfRetries);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_INSTITUTIONNAME, InstitutionName);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_STATIONNAME, StationName);
                AddXmlElementLevel2(ref serializedDoc, ref messageNode, X_UPLOADSPEED, UploadSpeed);
                retVal = XmlDocument2ByteArray(serializedDoc);

            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// Parses the payload only when the command passed in is this request type. Any other
        /// command, or any exception, marks the message as failed.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {

            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.E3PacsConfigurationReqCmd)
                {
                    // The integer is cast to the enum without a range check, so an unlisted number
                    // is kept as is.
                    int st = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)st;
                    LocalAET = GetXmlValueString(abstracts, X_LOCALAET);
                    LocalIP = GetXmlValueString(abstracts, X_LOCALIP);
                    LocalPort = GetXmlValueInt(abstracts, X_LOCALPORT);
                    MwlAET = GetXmlValueString(abstracts, X_MWLAET);
                    MwlIP = GetXmlValueString(abstracts, X_MWLIP);
                    MwlPort = GetXmlValueInt(abstracts, X_MWLPORT);
                    StorageAET = GetXmlValueString(abstracts, X_STORAGEAET);
                    StorageIP = GetXmlValueString(abstracts, X_STORAGEIP);
                    StoragePort = GetXmlValueInt(abstracts, X_STORAGEPORT);
                    UseTLS = GetXmlValueBool(abstracts, X_USETLS);
                    NumberOfRetries = GetXmlValueInt(abstracts, X_NUMRETRIES);
                    InstitutionName = GetXmlValueString(abstracts, X_INSTITUTIONNAME);
                    StationName = GetXmlValueString(abstracts, X_STATIONNAME);
                    // If any earlier read throws, the fields read before it stay set and the catch
                    // below still marks the message as failed.
                    UploadSpeed = GetXmlValueInt(abstracts, X_UPLOADSPEED);
                }
                else
                {
                    // This three-argument Init is a different overload from the one above. It sets
                    // Unknown endpoints and a Fail status and leaves the payload fields as they
                    // were.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
