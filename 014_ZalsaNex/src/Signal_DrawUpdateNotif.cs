/*
 * Carries an update to an existing drawing item: its uid, the object text, the canvas width and
 * height, and the surface uid. It uses the same element names as the add message but has no type
 * field. Init copies the five values. GetXml writes them after the command id, and
 * InitfromXmlInternal reads them back when the command id matches. A mismatched command id or any
 * exception resets the message through the inherited three-argument Init with unknown endpoints
 * and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class Signal_DrawUpdateNotif : BaseMessage<Signal_DrawUpdateNotif>
    {
        /// <summary>
        /// uid travels in X_IDENTIFIER and doObject in X_OBJECT, matching the element names used by
        /// the add message.
        /// </summary>
        public string uid;
        public string doObject;
        /// <summary>
        /// The canvas sizes default to 0 and are written and read as integer elements with no range
        /// check.
        /// </summary>
        public int canvasWidth;
        public int canvasHeight;
        public string surfaceUID;

        // CTOR
        public Signal_DrawUpdateNotif()
        {
            CommandId = CapSureRemoteCmd.Signal_DrawUpdateNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            uid = "";
            doObject = "";
            canvasWidth = 0;
            canvasHeight = 0;
            surfaceUID = "";
        }

        /// <summary>
        /// Copies the five values without validation and leaves StatusResultId as it was. No status
        /// element is written for this message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint,
            string _uid,
            string _doObject,
            int _canvasWidth,
            int _canvasHeight,
            string _surfaceUID)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Instance data
            uid = _uid;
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

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                // Elements are written in the same order the reader takes them, and each one is
                // read by name.
                AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, uid);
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

                if (CommandId == CapSureRemoteCmd.Signal_DrawUpdateNotifCmd)
                {
                    // Fields are filled one at a time. If one read throws, the earlier fields keep
                    // their new values while the later ones keep their old values until the catch
                    // resets the message.
                    uid = GetXmlValueString(abstracts, X_IDENTIFIER);
                    doObject = GetXmlValueString(abstracts, X_OBJECT);
                    // The width and height are parsed as integers by GetXmlValueInt.
                    canvasWidth = GetXmlValueInt(abstracts, X_WIDTH);
                    canvasHeight = GetXmlValueInt(abstracts, X_HEIGHT);
                    surfaceUID = GetXmlValueString(abstracts, X_SURFACEUID);
                }
                else
                {
                    // With a mismatched command id all five fields keep their earlier values.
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
