/*
 * Defines the request that asks for a license key to be authenticated, holding the key string and
 * the _validateLicKeyOnly flag. Init fills both for sending and resets the status to NoStatus.
 * GetXml emits the command id, status, key and flag. InitfromXmlInternal reads the status, key and
 * flag back when the command matches and falls back to Fail otherwise.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class AuthenticateLicenseKeyReq : BaseMessage<AuthenticateLicenseKeyReq>
    {
        public string _licenseKey;
        public bool   _validateLicKeyOnly;        


        public AuthenticateLicenseKeyReq()
        {            
            CommandId           = CapSureRemoteCmd.AuthenticateLicenseKeyReqCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Empty and false are the values a freshly built request sends if Init is never
            // called.
            _licenseKey         = "";
            _validateLicKeyOnly = false;
        }


        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string licenseKey, bool validateLicKeyOnly)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _licenseKey         = licenseKey;
            _validateLicKeyOnly = validateLicKeyOnly;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }




        #region "Xml Initialization Routines"
        
        public override byte[] GetXml()
        {
            byte[] pArry = null;
            //
            XmlDocument xmlDoc = null;
            XmlNode     root   = null;
            //
            try
            {
                CreateInitialXml(ref xmlDoc, ref root);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_COMMAND_ID, CommandId2Str()); 
                AddXmlElementLevel2(ref xmlDoc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref root, X_LICENSEKEY, _licenseKey);
                // The flag is passed as a bool, and InitfromXmlInternal reads it back with
                // GetXmlValueBool under the same element name.
                AddXmlElementLevel2(ref xmlDoc, ref root, X_VALLICENSEKEY, _validateLicKeyOnly);
                pArry = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                pArry = null;
            }
            return (pArry);   
        }


        override protected void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.AuthenticateLicenseKeyReqCmd)
                {
                    // The status is read as an integer and cast, so any number in the element is
                    // accepted even if it names no defined result.
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId      = (CapSureRemoteCmdResult)temp;
                    _licenseKey         = GetXmlValueString(abstracts, X_LICENSEKEY);
                    _validateLicKeyOnly = GetXmlValueBool(abstracts, X_VALLICENSEKEY);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A failed read of any element resets to Unknown endpoints and Fail, while fields
                // already assigned keep their new values.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
