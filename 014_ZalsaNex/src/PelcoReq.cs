/*
 * Carries a request made of a PelcoCommand value, a PelcoSpeed value and a serial port name, and
 * converts it to and from JSON and XML. Both text forms write the two enums as their integer
 * values and the port as a string. The readers cast those integers straight back, so enum
 * numbering must match on both ends. Init sets the payload and clears the status to NoStatus.
 * GetTransportByteStream hands the whole object to the base class's byte-stream routine.
 */
using ZalsaNex.Utilities;
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Message;

namespace ZalsaNex
{
	[Serializable()]
	public class PelcoReq : BaseMessage<PelcoReq>
	{
		public PelcoCommandEnm PelcoCommand;
		public PelcoSpeedEnm PelcoSpeed;
        public string COMPort;

        public PelcoReq() : base()
        {
            CommandId = DraneRenRemoteCmd.PelcoReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            PelcoCommand = PelcoCommandEnm.Unknown;
            PelcoSpeed = PelcoSpeedEnm.Unknown;
            // "COM1" stays the port until Init or one of the readers replaces it.
            COMPort = "COM1";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, PelcoCommandEnm pelcoCommand, PelcoSpeedEnm pelcoSpeed, string comPort)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            PelcoCommand = pelcoCommand;
            PelcoSpeed = pelcoSpeed;
            COMPort = comPort;
            // The status is reset on every Init, so a reused object does not carry an earlier
            // result into a new request.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON by concatenation: the enums appear as bare integers, and COMPort goes
        /// between quotes exactly as stored, under the keys InitFromJSON reads back.
        /// </summary>
        public string GetJSON()
        {
            return "{" +
                "\"PelcoCommand\"" + ":" + (int)PelcoCommand + "," +
                "\"PelcoSpeed\"" + ":" + (int)PelcoSpeed + "," +
                "\"COMPort\":\"" + COMPort + "\"" +
                "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base reader runs first for the common fields, and its result is not checked;
            // only the three fields below decide the return value.
            base.InitFromJSON((object)json_o);
            var ret = false;
            try
            {
                var o = json_o;
                // Fields are assigned in order, so if a later lookup or cast throws, the earlier
                // ones keep their new values while the method returns false.
                PelcoCommand = (PelcoCommandEnm)o.PelcoCommand;
                PelcoSpeed = (PelcoSpeedEnm)o.PelcoSpeed;
                COMPort = o.COMPort;
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        private string PelcoSpeed2Str(PelcoSpeedEnm speed)
        {
            return ((int)speed).ToString();
        }

        private string PelcoCommand2Str(PelcoCommandEnm cmd)
        {
            return ((int)cmd).ToString();
        }

        /// <summary>
        /// Emits command id, status, command, speed and port as second-level elements in that
        /// order; any exception yields null rather than a partial document.
        /// </summary>
        public override Byte[] GetXml()
        {
            Byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlRoot = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_PELCOCOMMAND, PelcoCommand2Str(PelcoCommand));
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_PELCOSPEED, PelcoSpeed2Str(PelcoSpeed));
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMPORT, COMPort);

                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }


        /// <summary>
        /// Fills the payload only when the command id is PelcoReqCmd. Any other id, or a failure
        /// while reading, resets the endpoints to Unknown with a Fail status through the
        /// three-argument Init.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;
				if (CommandId == DraneRenRemoteCmd.PelcoReqCmd)
				{
					var mode = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (DraneRenRemoteCmdResult)mode;

                    // The integers are cast without range checks, so a number with no named member
                    // still becomes an enum value.
                    PelcoCommand = (PelcoCommandEnm)GetXmlValueInt(abstracts, X_PELCOCOMMAND);

                    PelcoSpeed = (PelcoSpeedEnm)GetXmlValueInt(abstracts, X_PELCOSPEED);

                    COMPort = GetXmlValueString(abstracts, X_COMPORT);
                }
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
				}
			}
			catch 
			{
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
			}
		}
	}
}
