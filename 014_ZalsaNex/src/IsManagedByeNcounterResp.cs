/*
 * Carries a single flag, _isManagedByeNcounter, alongside the inherited command id, endpoints and
 * status. A sender fills it with Init and serialises it with GetXml or GetTransportByteStream. A
 * receiver rebuilds it through InitfromXmlInternal, which reads the status and the flag under the
 * same element names that GetXml writes. There is no JSON form here. Failures are caught in both
 * directions: writing yields null, and reading falls back to a Fail status.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex;

namespace ZalsaNex
{
    [Serializable]
    public class IsManagedByeNcounterResp : BaseMessage<IsManagedByeNcounterResp>
    {
        public bool _isManagedByeNcounter;

        public IsManagedByeNcounterResp() : base()
        {
            CommandId = CapSureRemoteCmd.IsManagedByeNcounterRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // On a fresh instance the flag reads false until Init or XML parsing sets it.
            _isManagedByeNcounter = false;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, bool isManagedByeNcounter)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // No check ties the flag to the status, so a Fail status can travel with either flag
            // value.
            _isManagedByeNcounter = isManagedByeNcounter;
        }

        //Get Porotocal Message Function
        public override byte[] GetTransportByteStream()
        {
            return this.GetByteStream(this);
        }

        //função para generar o código XML
        public override byte[] GetXml()
        {
            byte[] xmlBuffer = null;
            XmlDocument xDoc = null; // create the XML doc
            XmlNode xPerson = null; // create a node for a person
            try
            {
                CreateInitialXml(ref xDoc, ref xPerson);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_STATUS, StatusResultId2Str());
                // The flag is written after the command id and status under X_ISMANAGED, the name
                // InitfromXmlInternal reads it back with.
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_ISMANAGED, _isManagedByeNcounter);
                xmlBuffer = XmlDocument2ByteArray(xDoc);
            }
            catch
            {
                xmlBuffer = null;
            }
            return xmlBuffer;
        }

        //função de inicialização do objeto de transcrição há partir do XML
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only an element tagged with this response's command is parsed; any other goes to
                // the inherited three-argument Init with a Fail status.
                if (CommandId == CapSureRemoteCmd.IsManagedByeNcounterRespCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;
                    _isManagedByeNcounter = GetXmlValueBool(abstracts, X_ISMANAGED);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // If reading the status or the flag throws, the same fallback as for a wrong
                // command applies, so both cases end with a Fail status.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
