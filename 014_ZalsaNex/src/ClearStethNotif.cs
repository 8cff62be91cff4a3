/*
 * Carries a ClearStethCommand code plus two strings as a ClearStethNotifCmd message and writes and
 * reads them as XML. The constructor picks ClearNoiseShapeNotifCmd with empty strings, and Init
 * replaces endpoints, code and strings but leaves the status alone. In XML the code goes into the
 * command id element as its integer, and InitfromXmlInternal casts it back. The JSON methods carry
 * none of these fields.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethNotif : BaseMessage<ClearStethNotif>
    {
        /// <summary>
        /// Values are fixed integers 0 to 6 because the XML carries the number, not the name;
        /// renumbering would change what a receiver decodes.
        /// </summary>
        public enum ClearStethCommand : int
        {
            EnableCylaroPinComboNotifCmd = 0,
            EnableLockLevelCheckboxNotifCmd = 1,
            EnableLockLevelSliderNotifCmd = 2,
            EnableAllAudioOptionsNotifCmd = 3,
            ClearNoiseShapeNotifCmd = 4,
            SetCheckBoxesChecked = 5,
            AddCylaroTab = 6
        };

        private ClearStethCommand _Command;
        private string _Var1;
        private string _Var2;

        public ClearStethNotif()
        {
            CommandId = CapSureRemoteCmd.ClearStethNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            // The default code is ClearNoiseShapeNotifCmd, written as 4.
            _Command = ClearStethCommand.ClearNoiseShapeNotifCmd;
            _Var1 = "";
            _Var2 = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethCommand Command, string Var1, string Var2)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            _Command = Command;
            _Var1 = Var1;
            _Var2 = Var2;
        }

        
        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        public string GetJSON()
        {
            // Always returns an empty object, whatever the fields hold.
            string json_str;

            //Build JSON formatted object
            json_str = "{}";
            return (json_str);
        }


        public override bool InitFromJSON(object json_o)
        {
            // Reports success without reading json_o or calling the base class, so no field
            // changes.
            bool Success = true;
            return (Success);
        }

        public override byte[] GetXml()
        {
            byte[] XmlStream = null;
            XmlDocument XmlDoc = null;
            XmlNode RootXmlDocNode = null;


            try
            {
                CreateInitialXml(ref XmlDoc, ref RootXmlDocNode);

                // The element named for the command id holds the ClearStethCommand value, not
                // CommandId; AddCylaroTab is written as 6.
                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_COMMAND_ID, (int)_Command);

                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_VAR1, _Var1);
                AddXmlElementLevel2(ref XmlDoc, ref RootXmlDocNode, X_VAR2, _Var2);

                XmlStream = XmlDocument2ByteArray(XmlDoc);
            }
            catch
            {
                XmlStream = null;
            }

            return (XmlStream);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == (CapSureRemoteCmd.ClearStethNotifCmd))
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    // The integer is cast without a range check, so 6 becomes AddCylaroTab while 9
                    // gives an unnamed value.
                    _Command = (ClearStethCommand)GetXmlValueInt(abstracts, X_COMMAND_ID);
                    _Var1 = GetXmlValueString(abstracts, X_VAR1);
                    _Var2 = GetXmlValueString(abstracts, X_VAR2);

                }
                else
                {
                    // A different command id, or any exception above, ends in the three-argument
                    // Init overload with Fail.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

            return;
        }

    }
    
}
