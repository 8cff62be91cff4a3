/*
 * Carries a single readiness flag, _isReady, with the inherited command id, endpoints and status.
 * Init fills all of them at once for sending. GetXml writes the command id, status and flag in
 * that order, and GetTransportByteStream hands the instance to the inherited GetByteStream.
 * InitfromXmlInternal reads the status and flag back under the same element names. On a wrong
 * command or any exception it falls back to a Fail status through an inherited Init overload.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex;

namespace ZalsaNex
{
    [Serializable]
    public class IsMercuryAudioReceiveReadyResp : BaseMessage<IsMercuryAudioReceiveReadyResp>
    {
        public bool _isReady;

        public IsMercuryAudioReceiveReadyResp() : base()
        {
            CommandId = CapSureRemoteCmd.IsMercuryAudioReceiveReadyRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // A fresh instance reports not ready until Init or parsing sets the flag.
            _isReady = false;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, bool isReady)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // No check ties the flag to the status, so a response can report ready together with a
            // failure status.
            _isReady = isReady;
        }

        //Get Porotocal Message Function
        public override byte[] GetTransportByteStream()
        {
            return this.GetByteStream(this);
        }

        //função para generar o código XML
        public override byte[] GetXml()
        {
            // Null is returned when any step throws, so callers must test for it before sending.
            byte[] xmlBuffer = null;
            XmlDocument xDoc = null; // create the XML doc
            XmlNode xPerson = null; // create a node for a person
            try
            {
                CreateInitialXml(ref xDoc, ref xPerson);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_STATUS, StatusResultId2Str());
                // The flag goes under X_ISREADY, the same name InitfromXmlInternal reads.
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_ISREADY, _isReady);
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
                if (CommandId == CapSureRemoteCmd.IsMercuryAudioReceiveReadyRespCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;
                    // The flag is read after the status. If this read throws, the catch below
                    // calls the inherited Init with a Fail status.
                    _isReady = GetXmlValueBool(abstracts, X_ISREADY);
                }
                else
                {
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
