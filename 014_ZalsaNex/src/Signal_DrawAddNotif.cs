/*
 * Carries one added drawing item: its uid, a type, an object text, the canvas width and height,
 * and the uid of the surface it belongs to. Init copies all six values. GetXml writes them after
 * the command id, and InitfromXmlInternal reads them back by the same element names when the
 * command id matches. The sizes travel as integers and the rest as text. A mismatched command id
 * or any exception resets the message through the inherited three-argument Init with unknown
 * endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class Signal_DrawAddNotif : BaseMessage<Signal_DrawAddNotif>
    {
        /// <summary>
        /// Each payload field maps to one XML element: uid to X_IDENTIFIER, doType to X_TYPE,
        /// doObject to X_OBJECT, the two canvas sizes to X_WIDTH and X_HEIGHT, and surfaceUID to
        /// X_SURFACEUID.
        /// </summary>
        public string uid;
        public string doType;
        public string doObject;
        /// <summary>
        /// The canvas sizes default to 0 and have no range check here, so a negative or zero width
        /// passes through unchanged.
        /// </summary>
        public int canvasWidth;
        public int canvasHeight;
        public string surfaceUID;

        // CTOR
        public Signal_DrawAddNotif()
        {
            CommandId = CapSureRemoteCmd.Signal_DrawAddNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            uid = "";
            doType = "";
            doObject = "";
            canvasWidth = 0;
            canvasHeight = 0;
            surfaceUID = "";
        }

        /// <summary>
        /// Copies all six values without validation and leaves StatusResultId as it was. No status
        /// element is written for this message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            string _uid,
            string _doType,
            string _doObject,
            int _canvasWidth,
            int _canvasHeight,
            string _surfaceUID)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Instance data
            uid = _uid;
            doType = _doType;
            doObject = _doObject;
            canvasWidth = _canvasWidth;
            canvasHeight = _canvasHeight;
            surfaceUID = _surfaceUID;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;

            // create root
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                // The element order here matches the read order in InitfromXmlInternal, and the
                // reader is given each element's name.
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, uid);
                AddXmlElementLevel2(ref doc, ref commandNode, X_TYPE, doType);
                AddXmlElementLevel2(ref doc, ref commandNode, X_OBJECT, doObject);
                AddXmlElementLevel2(ref doc, ref commandNode, X_WIDTH, canvasWidth);
                AddXmlElementLevel2(ref doc, ref commandNode, X_HEIGHT, canvasHeight);
                AddXmlElementLevel2(ref doc, ref commandNode, X_SURFACEUID, surfaceUID);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            } // end try-catch

            // done.
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.Signal_DrawAddNotifCmd)
                {
                    // Fields are filled one at a time. If a later read throws, the earlier fields
                    // keep their new values until the catch applies the reset.
                    uid = GetXmlValueString(abstracts, X_IDENTIFIER);
                    doType = GetXmlValueString(abstracts, X_TYPE);
                    doObject = GetXmlValueString(abstracts, X_OBJECT);
                    // The width and height are parsed as integers by GetXmlValueInt.
                    canvasWidth = GetXmlValueInt(abstracts, X_WIDTH);
                    canvasHeight = GetXmlValueInt(abstracts, X_HEIGHT);
                    surfaceUID = GetXmlValueString(abstracts, X_SURFACEUID);
                }
                else
                {
                    // With a mismatched command id all six fields keep their earlier values.
                    this.Init(ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown, 
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown, 
                    CapSureRemoteCmdResult.Fail);
            } // end try-catch
        } // end InitfromXml

    }
}
