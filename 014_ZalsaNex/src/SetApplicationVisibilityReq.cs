using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;

// Set application visibility req class

namespace ZalsaNex
{
    /// <summary>
    /// This class instance is used for tool to set the application visibility state.
    /// </summary>
    [Serializable]
    public class SetApplicationVisibilityReq : BaseMessage<SetApplicationVisibilityReq>
    {
        /// <summary>
        /// The requested application visibility state.
        /// </summary>
        public ApplicationVisibilityState _visibilityState;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SetApplicationVisibilityReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.SetApplicationVisibilityReqCmd;
            _visibilityState = ApplicationVisibilityState.Unknown;
        }

        /// <summary>Initalizes class.</summary>
        /// <param name="sourceEndpoint">source (sender) application endpoint.</param>
        /// <param name="destinationEndpoint">destination application endpoint.</param>
        /// <param name="visibilityState">the intented visibility state.</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         ApplicationVisibilityState visibilityState)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _visibilityState = visibilityState;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// The state is written as its integer value, so the reader can parse it back with
        /// GetXmlValueInt.
        /// </summary>
        private String ApplicationVisibilityState2Str(ApplicationVisibilityState visState)
        {
            return (((int)visState).ToString());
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
        /// <returns>this class JSON string with relevant data.</returns>
        public String GetJSON()
        {
            int vis_state = (int)_visibilityState;
            // The key is capitalised, unlike the other messages, and InitFromJSON reads the same
            // "VisibilityState" name.
            return "{\"VisibilityState\":" + vis_state.ToString() + "}";
        }

        /// <summary>
        /// This method is used to init this class instance from its JSON serialized data.
        /// The json_o is a JSON type string read into a dynamic object.
        /// </summary>
        /// <param name="json_o">JSON serialized object dynamic class. Implementing class can
        /// this class to; ex: this class instance = (this class) json_o;</param>
        /// <returns>false with exception handled if error, true otherwise.</returns>
        public override Boolean InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            Boolean retVal = false;
            try
            {
                // A missing or non-numeric value throws inside the try, and the method returns
                // false while _visibilityState keeps its old value.
                _visibilityState = (ApplicationVisibilityState)json_o.VisibilityState;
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
                AddXmlElementLevel2(ref xd, ref xDoot, X_VISIBILITYSTATE,
                    ApplicationVisibilityState2Str(_visibilityState));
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
                    CapSureRemoteCmd.SetApplicationVisibilityReqCmd)
                {
                    int ss = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ss;

                    // A missing or bad visibility element only resets the state to Unknown. It
                    // does not fail the whole message, unlike a bad status element.
                    try
                    {
                        _visibilityState = (ApplicationVisibilityState)GetXmlValueInt(abstracts, X_VISIBILITYSTATE);
                    }
                    catch
                    {
                        _visibilityState = ApplicationVisibilityState.Unknown;
                    }
                }
                else
                {
                    // This is the three-argument base Init, which sets Fail, and _visibilityState
                    // is left as it was.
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
