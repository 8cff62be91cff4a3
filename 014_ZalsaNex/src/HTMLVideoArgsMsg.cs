/*
 * Wraps a single string of arguments for an HTML video command in a message that can be sent as a
 * transport byte stream or as XML. Init sets the endpoints, resets the status to NoStatus and
 * stores the arguments. GetXml writes the command id, status and arguments, and
 * InitfromXmlInternal reads the status and arguments back.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class HTMLVideoArgsMsg : BaseMessage<HTMLVideoArgsMsg>
    {
        /// <summary>
        /// Argument text carried as-is; the constructor starts it empty, and Init may replace it
        /// with any string, including null.
        /// </summary>
        public string _theArgs;

        public HTMLVideoArgsMsg()
        {
            CommandId = CapSureRemoteCmd.HTMLVideoArgsMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _theArgs = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                        ApplicationEndpoint destinationEndpoint,
                        string theArgs)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            _theArgs = theArgs;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The arguments go into the X_HTMLARGS element; an exception while building the document
        /// returns null rather than propagating.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] res = null;
            XmlDocument document = null;
            XmlNode level1 = null;
            try
            {
                CreateInitialXml(ref document, ref level1);

                AddXmlElementLevel2(ref document, ref level1, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref document, ref level1, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref document, ref level1, X_HTMLARGS, _theArgs);

                res = XmlDocument2ByteArray(document);
            }
            catch
            {
                res = null;
            }

            return res;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A command id other than HTMLVideoArgsMsgCmd, or any exception while reading,
                // resets the message with a Fail status and leaves _theArgs at its previous value.
                if (CommandId == CapSureRemoteCmd.HTMLVideoArgsMsgCmd)
                {
                    int ivalue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ivalue;
                    _theArgs = GetXmlValueString(abstracts, X_HTMLARGS);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }

        }
    }
}
