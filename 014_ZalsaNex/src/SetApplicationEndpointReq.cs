using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;

// Set application endpoint req class

namespace ZalsaNex
{
    /// <summary>
    /// This class instance is used for tool to set the application/operation mode or the
    /// endpoint on MSG/Proximity pipe.
    /// </summary>
    [Serializable]
    public class SetApplicationEndpointReq : BaseMessage<SetApplicationEndpointReq>
    {
        /// <summary>
        /// Setting the application endpoint for proximity pipe operation.
        /// </summary>
        public ApplicationEndpoint _appEndpoint;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SetApplicationEndpointReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // The enum member name is spelled with a trailing "e", and the XML reader below
            // compares against that same name.
            CommandId = CapSureRemoteCmd.SetApplicationEndpointeReqCmd;
            _appEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>Initalizes class.</summary>
        /// <param name="sourceEndpoint">source (sender) application endpoint.</param>
        /// <param name="destinationEndpoint">destination application endpoint.</param>
        /// <param name="appEndpoint">Application endpoint for proximity messages
        /// from msg application to the board running this and PCSC server.</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         ApplicationEndpoint appEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _appEndpoint = appEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Gets byte stream representation of this class.
        /// </summary>
        /// <returns>byte array of this + serializer UUID.</returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Gets JSON representation of this class.
        /// </summary>
        /// <returns>class JSON string with relevant data.</returns>
        public String GetJSON()
        {
            int mode_endpoint = (int)_appEndpoint;

            // The endpoint is sent as its integer value, so both sides must agree on the enum
            // numbering.
            return "{\"appEndpoint\":" + mode_endpoint + "}";
        }

        /// <summary>
        /// This method is used to init this class instance from its JSON serialized data.
        /// The json_o is a JSON type string read into a dynamic object.
        /// </summary>
        /// <param name="json_o">JSON serialized object dynamic class. Implementing class can
        /// this class to; ex: class instance = (class) json_o;</param>
        /// <returns>false with exception handled if error, true otherwise.</returns>
        public override Boolean InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            Boolean retVal = false;
            try
            {
                // The dynamic value is cast straight to the enum, so any numeric value is accepted
                // without a range check. A missing value throws, and the method returns false.
                _appEndpoint = (ApplicationEndpoint)json_o.appEndpoint;

                retVal = true;
            }
            catch (Exception)
            {
            }
            return (retVal);
        }

        /// <summary>
        /// Gets XML of instance.
        /// </summary>
        /// <returns>byte array XML</returns>
        public override byte[] GetXml()
        {
            byte[] bRetArray = null;
            XmlDocument xd = null;
            XmlNode xDoot = null;

            try
            {
                CreateInitialXml(ref xd, ref xDoot);
                AddXmlElementLevel2(ref xd, ref xDoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xd, ref xDoot, X_STATUS, StatusResultId2Str());
                // The endpoint is written as an integer so that GetXmlValueInt can read it back.
                AddXmlElementLevel2(ref xd, ref xDoot, X_ENDPOINT, (int)_appEndpoint);
                bRetArray = XmlDocument2ByteArray(xd);
            }
            catch
            {
                bRetArray = null;
            }
            return (bRetArray);
        }

        protected override void InitfromXmlInternal(
            XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId ==
                    CapSureRemoteCmd.SetApplicationEndpointeReqCmd)
                {
                    // The status is read before the endpoint, so a missing endpoint still leaves
                    // the new status set, until the catch below overwrites it with Fail.
                    int ss = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ss;

                    _appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                }
                else
                {
                    // base.Init is named explicitly because this class's Init takes an endpoint
                    // rather than a status. _appEndpoint is left unchanged.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
