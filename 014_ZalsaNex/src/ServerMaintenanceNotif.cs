using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using Microsoft.CSharp.RuntimeBinder;
using System.Xml;

// Scheduled maintenance notification message

namespace ZalsaNex
{
    /// <summary>
    /// This class instance is used to notify the server that a maintenance event has been
    /// scheduled.
    /// </summary>
    [Serializable]
    public class ServerMaintenanceNotif : BaseMessage<ServerMaintenanceNotif>
    {
        /// <summary>
        /// Holds state of the maintenance mode, false for off, true for on. If true, readers
        /// will appear offline.
        /// </summary>
        public bool enabled;

        /// <summary>
        /// Holds the scheduled time of the event. Used for both, to schedule the start of the
        /// event, as well as to notify the server of the end of the event.
        /// </summary>
        public String scheduledTime;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ServerMaintenanceNotif()
        {
            // The command id is fixed at construction so that the XML reader can later compare it
            // against the command parsed from the payload.
            CommandId = CapSureRemoteCmd.ServerMaintenanceNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            enabled = false;
            // Starts empty rather than null, so GetJSON and GetXml have a string to write before
            // Init is called.
            scheduledTime = "";
        }

        /// <summary>Initalizes class.</summary>
        /// <param name="sourceEndpoint">source (sender) application endpoint.</param>
        /// <param name="destinationEndpoint">destination application endpoint.</param>
        /// <param name="_enabled">state of the maintenance mode. false for off, true for on.</param>
        /// <param name="_scheduledTime">start or stop time of event, depending on use case response.</param>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         Boolean _enabled,
                         String _scheduledTime)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            enabled = _enabled;
            scheduledTime = _scheduledTime;
            // Init always clears any earlier status back to NoStatus, so a reused instance does
            // not carry a previous result.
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
        /// <returns>ReqResult class JSON string with relevant data.</returns>
        public String GetJSON()
        {
            // The time is percent-escaped so quotes or braces in it cannot break the hand-built
            // JSON, and null is written as an empty string. For example, "10:30 AM" becomes
            // "10%3A30%20AM".
            return "{\"enabled\":" + enabled.ToString().ToLower() + ",\"scheduledTime\":\"" +
                    (Uri.EscapeDataString(scheduledTime == null ? "" : scheduledTime)) + "\"}";
        }

        /// <summary>
        /// This method is used to init this class instance from its JSON serialized data.
        /// The json_o is a JSON type string read into a dynamic object. String properties
        /// will need their characters to be unescaped using Uri.EscapeDataString.
        /// </summary>
        /// <param name="json_o">JSON serialized object dynamic class. Implementing class can
        /// this class to; ex: ReqResult class instance = (ReqResult) json_o;</param>
        /// <returns>false with exception handled if error, true otherwise.</returns>
        public override Boolean InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            Boolean retVal = false;
            try
            {
                // If either field is missing or has the wrong type, the runtime binder throws, the
                // catch below swallows it, and false is returned. Any field assigned before the
                // throw keeps its new value.
                enabled = (Boolean)json_o.enabled;
                scheduledTime = Uri.UnescapeDataString((String)json_o.scheduledTime == null ?
                                "" : (String)json_o.scheduledTime);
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
                // Unlike the other messages, no status element is written here, so the status is
                // not carried in the XML form.
                AddXmlElementLevel2(ref xd, ref xDoot, X_ENABLED, enabled);
                // The scheduled time is written under the timestamp element name, and the reader
                // below must use the same name.
                AddXmlElementLevel2(ref xd, ref xDoot, X_TIMESTAMP, scheduledTime);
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
                // The command id is taken from the parsed payload first, so a mismatch leaves the
                // foreign command id on this instance while the status is set to Fail.
                CommandId = cmd;
                if (CommandId ==
                    CapSureRemoteCmd.ServerMaintenanceNotifCmd)
                {
                    enabled = GetXmlValueBool(abstracts, X_ENABLED);
                    scheduledTime = GetXmlValueString(abstracts, X_TIMESTAMP);
                }
                else
                {
                    // This calls the three-argument base Init, not the four-argument Init above,
                    // so enabled and scheduledTime keep their previous values.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any read error leaves the message marked as Fail with unknown endpoints rather
                // than letting the exception escape.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
