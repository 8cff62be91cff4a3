/*
 * Carries a block of audio samples and their sample rate between application endpoints, and
 * converts them to and from a transport byte stream, an XML payload and a JSON string. Init copies
 * the caller's samples and sets the endpoints and status. GetXml and GetJSON Base64-encode the
 * samples, and InitfromXmlInternal and InitFromJSON decode them back into the same fields. When
 * either reader fails partway, fields assigned before the failure keep their new values.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    public class ClearStethAudioMsg : BaseMessage<ClearStethAudioMsg>
    {
        // Members
        public ClearStethEqEnum     _eqSetting;
        /// <summary>
        /// Raw sample bytes, null until Init or a reader sets them; while null, GetJSON throws and
        /// GetXml returns null.
        /// </summary>
        public byte[]               _audioSamples;
        public int                  _sampleRate;
        
        public ClearStethAudioMsg()
        {
            CommandId = CapSureRemoteCmd.ClearStethAudioMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _audioSamples = null;
            _sampleRate = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, byte[] AudioSamples, int SampleRate)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            // Copies the caller's array instead of keeping it, so later changes to the caller's
            // buffer do not alter the message. A null AudioSamples throws here after the endpoints
            // are set but before the rate and status are.
            _audioSamples = new byte[AudioSamples.Length];
            System.Buffer.BlockCopy(AudioSamples, 0, _audioSamples, 0, AudioSamples.Length);

            _sampleRate = SampleRate;
            // Marks the message as carrying no result status; GetXml writes this value into the
            // status element.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

        public string GetJSON()
        {
            // Example: samples {1, 2, 3} with rate 8000 give
            // {"AudioSamples":"AQID","SampleRate":8000}; the rate is written unquoted, as a JSON
            // number.
            string audioSamplesString = System.Convert.ToBase64String(_audioSamples);
            string ret = "{" +
                "\"AudioSamples\":\"" + audioSamplesString + "\"," +
                "\"SampleRate\":" + _sampleRate +
                "}";
            return ret;

        }

        override public bool InitFromJSON(object json_o)
        {
            // The base reader's return value is ignored; only the steps below decide the result.
            base.InitFromJSON(json_o);

            bool ret = false;

            try
            {
                // Members are bound at runtime, so a missing AudioSamples or SampleRate, or a
                // value that cannot convert to string or int, throws, is swallowed below, and
                // makes the method return false.
                dynamic json = json_o;

                string audioSamplesString = (string)json.AudioSamples;
                this._audioSamples = System.Convert.FromBase64String(audioSamplesString);

                // If this line fails, _audioSamples has already been replaced by the decoded
                // array.
                this._sampleRate = json.SampleRate;

                ret = true;
            }
            catch (Exception)
            {

            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] ret       = null;
            XmlDocument doc  = null;
            XmlNode nodeRoot = null;

            try
            {
                // Encoded before the document is built, so a null _audioSamples throws here and
                // the catch returns null.
                string audioSomplesString = System.Convert.ToBase64String(_audioSamples);

                CreateInitialXml(ref doc, ref nodeRoot);
                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_AUDIOSAMPLES, audioSomplesString);
                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_SAMPLERATE, _sampleRate);

                ret = XmlDocument2ByteArray(doc);    
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Overrided method from Base class with the implementation of serialization.
        /// </summary>
        /// <param name="abstracts">Message source.</param>
        /// <param name="cmd">Command id.</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only the matching command id fills the fields. Any other id resets the message
                // with a Fail status through the three-argument Init overload, not the
                // four-argument one declared here. Any exception, such as invalid Base64, does the
                // same.
                if (CommandId == CapSureRemoteCmd.ClearStethAudioMsgCmd)
                {
                    // The integer is cast without a range check, so any number becomes a
                    // CapSureRemoteCmdResult value.
                    int  TmpStatus      = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId      = (CapSureRemoteCmdResult)TmpStatus;

                    string auddioSamples = GetXmlValueString(abstracts, X_AUDIOSAMPLES);
                    this._audioSamples = Convert.FromBase64String(auddioSamples);
                    this._sampleRate = GetXmlValueInt(abstracts, X_SAMPLERATE);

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
