/*
 * Notifies about a process identified by a Guid and reports its ProcessState, alongside the usual
 * command id and status. A sender calls Init with the endpoints, the id and the state, and then
 * serializes the notification with GetXml into four elements. InitfromXmlInternal reads the same
 * four elements back in the same order when the received command matches. On a mismatch or a read
 * error, it calls the three-argument Init with Unknown endpoints and a Fail result.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable()]
    public class WDS_ProcessUpdateNotif : BaseMessage<WDS_ProcessUpdateNotif>
    {
        /// <summary>
        /// Identifies the process that the notification is about. It is written as a string and
        /// parsed back with GetXmlValueGuid.
        /// </summary>
        public Guid uid;
        /// <summary>
        /// Travels as the integer value of the enum in the X_SSSTATUS element.
        /// </summary>
        public ProcessState state;

        public WDS_ProcessUpdateNotif()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.WDSProcessUpdateNotifCmd;
            // Defaults make a message created by deserialization or left without Init hold no
            // process id and an Unknown state.
            uid = Guid.Empty;
            state = ProcessState.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                          Guid _uid, ProcessState _state)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            this.uid = _uid;
            this.state = _state;
            // A notification carries no outcome, so the status is set to NoStatus whatever it held
            // before.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] DataReturn = null;
            XmlDocument xmlDoc = null;
            XmlNode nodeRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref nodeRoot);

                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_STATUS, StatusResultId2Str());
                // Guid.ToString() with no format gives the hyphenated 36-character form, for
                // example 00112233-4455-6677-8899-aabbccddeeff.
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_IDENTIFIER, uid.ToString());
                // The state is converted to its integer, so a state whose underlying value is 3 is
                // written as 3.
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_SSSTATUS, (int)state);
                DataReturn = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building the XML returns null, so no partial message is
                // produced.
                DataReturn = null;
            }
            return DataReturn;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The received command is stored first, so the check below compares the incoming
                // value with this notification's command.
                this.CommandId = cmd;
                
                if (this.CommandId == CapSureRemoteCmd.WDSProcessUpdateNotifCmd)
                {
                    var result = GetXmlValueInt(abstracts, X_STATUS);
                    // The elements are read in order, and an exception on a later one leaves the
                    // earlier assignments in place before the catch calls Init.
                    StatusResultId = (CapSureRemoteCmdResult)result;
                    uid = GetXmlValueGuid(abstracts, X_IDENTIFIER);
                    // The integer is cast without range checking, so values that are not defined
                    // in ProcessState are accepted.
                    state = (ProcessState)GetXmlValueInt(abstracts, X_SSSTATUS);
                }
                else
                {
                    Init(
                            ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                            CapSureRemoteCmdResult.Fail            
                        );

                }
            }
            catch
            {
                Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail
                    );
            }
        }

    }
}
