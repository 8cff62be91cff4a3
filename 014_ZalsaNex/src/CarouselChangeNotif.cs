/*
 * Carries a notice that a carousel item changed, holding an action code, an integer uid, a
 * thumbnail and four text fields. It converts that notice to and from a hand-built JSON string and
 * an XML byte array. A sender creates it with the parameterless constructor and then calls Init,
 * which also sets the status to success. A receiver fills it with InitFromJSON or the XML reader.
 * Thumbnail bytes travel as Base64 in both formats, but only the JSON form percent-escapes its
 * text.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class CarouselChangeNotif : BaseMessage<CarouselChangeNotif>
    {
        public CarouselAction action;
        public int uid;
        public byte[] thumbnail;
        public string fileType;
        public string modality;
        public string camera;
        public string patientName;

        /// <summary>
        /// Defaults are Unknown for the action, -1 for the uid and empty values rather than null,
        /// so the serializers start from non-null fields.
        /// </summary>
        public CarouselChangeNotif()
        {
            CommandId = CapSureRemoteCmd.CarouselChangeNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            action = CarouselAction.Unknown;
            uid = -1;
            thumbnail = new byte[0];
            fileType = "";
            modality = "";
            camera = "";
            patientName = "";
        }

        /// <summary>
        /// Arguments are stored as given with no null checks, so a null thumbnail or string can
        /// reach the serializers. GetJSON turns such nulls into empty text.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CarouselAction _action, int _uid, byte[] _thumbnail, string _fileType, string _modality, string _camera, string _patientName)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            action = _action;
            uid = _uid;
            thumbnail = _thumbnail;
            fileType = _fileType;
            modality = _modality;
            camera = _camera;
            patientName = _patientName;

            StatusResultId = CapSureRemoteCmdResult.Success;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int action_i = (int)action;

            string thumbnail_str = "";
            if (thumbnail != null)
            {
                thumbnail_str = Convert.ToBase64String(thumbnail);
            }
            // Each text value goes through Uri.EscapeDataString, so quotes or backslashes cannot
            // break the hand-built JSON. Base64 characters such as '+' become %2B. The action is
            // written as its integer value. Command id, status and endpoints are not in this
            // string.
            string json = "{\"action\":" + action_i.ToString() + ",\"uid\":" + uid.ToString() + ",\"thumbnail\":\"" + Uri.EscapeDataString(thumbnail_str ?? "") + "\",\"fileType\":\"" + Uri.EscapeDataString(fileType ?? "") + "\",\"modality\":\"" + Uri.EscapeDataString(modality ?? "") + "\",\"camera\":\"" + Uri.EscapeDataString(camera ?? "") + "\",\"patientName\":\"" + Uri.EscapeDataString(patientName ?? "") + "\"}";

            return json;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base class reads its own fields first, but its return value is discarded, so
            // only the parsing below decides the result.
            base.InitFromJSON((object)json_o);

            bool result = false;
            // A failed cast, escape or Base64 decode lands in the empty catch and returns false.
            // Fields assigned before the failure keep their new values.
            try
            {
                action = (CarouselAction)(json_o.action);
                uid = (int)(json_o.uid);
                string thumbnail_str = (string)(json_o.thumbnail);
                if (!string.IsNullOrEmpty(thumbnail_str))
                {
                    // Unescaping comes before Base64 decoding, which reverses GetJSON's order, so
                    // %2B becomes '+' again before decoding.
                    thumbnail = Convert.FromBase64String(Uri.UnescapeDataString(thumbnail_str));
                }
                else
                {
                    thumbnail = new byte[0];
                }
                // A null JSON value becomes an empty string before unescaping.
                fileType = Uri.UnescapeDataString((string)(json_o.fileType) ?? "");
                modality = Uri.UnescapeDataString((string)(json_o.modality) ?? "");
                camera = Uri.UnescapeDataString((string)(json_o.camera) ?? "");
                patientName = Uri.UnescapeDataString((string)(json_o.patientName) ?? "");

                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }

        public override byte[] GetXml()
        {
            // Any exception while building the document makes the method return null rather than
            // partial XML.
            byte[] result = null;
            XmlDocument xml = null;
            XmlNode rootElem = null;

            try
            {
                CreateInitialXml(ref xml, ref rootElem);

                //Level 2
                AddXmlElementLevel2(ref xml, ref rootElem, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml, ref rootElem, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xml, ref rootElem, X_ACTION, (int)action);
                AddXmlElementLevel2(ref xml, ref rootElem, X_IDENTIFIER, uid);
                // A null thumbnail is written as empty text, which the XML reader turns back into
                // an empty array rather than null.
                string thumb_str = "";
                if (thumbnail != null)
                {
                    thumb_str = Convert.ToBase64String(thumbnail);
                }
                AddXmlElementLevel2(ref xml, ref rootElem, X_BYTES, thumb_str);
                AddXmlElementLevel2(ref xml, ref rootElem, X_TYPE, fileType);
                AddXmlElementLevel2(ref xml, ref rootElem, X_MODALITY, modality);
                AddXmlElementLevel2(ref xml, ref rootElem, X_CAMERANAME, camera);
                AddXmlElementLevel2(ref xml, ref rootElem, X_PATIENTNAME, patientName);

                result = XmlDocument2ByteArray(xml);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The command id comes from the caller and is stored before it is checked.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.CarouselChangeNotifCmd)
                {
                    //Status
                    int stat = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)stat;

                    action = (CarouselAction)(GetXmlValueInt(abstracts, X_ACTION));
                    uid = GetXmlValueInt(abstracts, X_IDENTIFIER);
                    string thumb_str = GetXmlValueString(abstracts, X_BYTES);
                    if (!string.IsNullOrEmpty(thumb_str))
                    {
                        // Unlike the JSON path, the XML text is decoded as plain Base64 with no
                        // unescaping, which matches what GetXml writes.
                        thumbnail = Convert.FromBase64String(thumb_str);
                    }
                    else
                    {
                        thumbnail = new byte[0];
                    }
                    fileType = GetXmlValueString(abstracts, X_TYPE);
                    modality = GetXmlValueString(abstracts, X_MODALITY);
                    camera = GetXmlValueString(abstracts, X_CAMERANAME);
                    patientName = GetXmlValueString(abstracts, X_PATIENTNAME);
                }
                else
                {
                    // Any other command, or any exception while reading the values, calls the
                    // three-argument Init with Unknown endpoints and a Fail status.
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
