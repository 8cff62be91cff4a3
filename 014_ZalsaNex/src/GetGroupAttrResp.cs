/*
 * Carries one institution's and one group's keys, names, description and postal address as the
 * reply message for the group-attribute command. It can be written and read in three forms: a
 * binary transport stream built by the base class, a hand-built JSON string, and an XML document.
 * The constructor sets the command id and defaults, and Init fills every field at once when a
 * reply is built. GetJSON pairs with InitFromJSON, and GetXml pairs with InitfromXmlInternal; each
 * pair uses the same field names, so renaming a key on one side breaks the other.
 */
using System;
using System.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetGroupAttrResp : BaseMessage<GetGroupAttrResp>
    {
        public decimal   InstPk;
        public string    InstitutionName;
        public decimal   GroupPk;
        public string    GroupName;
        public string    Description;
        public string    Street1;
        public string    Street2;
        public string    Country;
        public string    City;
        public string    StateProv;
        public string    Zip;

        /// <summary>
        /// Keys start at -1 and strings start empty, so an instance that is never passed to Init
        /// still yields valid output from GetJSON, where Uri.EscapeDataString throws on a null
        /// string.
        /// </summary>
        public GetGroupAttrResp()
        {
            CommandId = CapSureRemoteCmd.GetGroupAttrRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            InstPk = decimal.MinusOne;
            InstitutionName= "";
            GroupPk= decimal.MinusOne;
            GroupName= "";
            Description= "";
            Street1= "";
            Street2= "";
            Country= "";
            City= "";
            StateProv= "";
            Zip = "";
        }

        /// <summary>
        /// Sets every field with no checks; passing a null string here makes GetJSON throw later.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, 
            CapSureRemoteCmdResult statusResultId,
            decimal instpk, string instName, decimal grouppk, string groupN, string description,
            string street1, string street2, string country, string city, string stateprov, string zip)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            InstPk = instpk;
            InstitutionName = instName;
            GroupPk = grouppk;
            GroupName = groupN;
            Description = description;
            Street1 = street1;
            Street2 = street2;
            Country = country;
            City = city;
            StateProv = stateprov;
            Zip = zip;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Each string value is percent-encoded before being placed in quotes, so quotes,
        /// backslashes or non-ASCII characters cannot break the JSON syntax; for example "A &amp;
        /// B" is written as "A%20%26%20B". The result code and both keys are written as bare
        /// numbers, with the result code cast to its Int32 value.
        /// </summary>
        public string GetJSON()
        {
            Int32 statusA = (Int32)StatusResultId;
            return "{" +
                '\u0022' + "Result" + '\u0022' + ":" + statusA + ',' +
                    '\u0022' + "InstPk" + '\u0022' + ":" + InstPk + ',' +
                    '\u0022' + "GroupPk" + '\u0022' + ":" + GroupPk + ',' +
                    '\u0022' + "InstitutionName" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(InstitutionName) + '\u0022' + ',' +
                    '\u0022' + "GroupName" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(GroupName) + '\u0022' + ',' +
                    '\u0022' + "Description" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(Description) + '\u0022' + ',' +
                    '\u0022' + "Street1" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(Street1) + '\u0022' + ',' +
                    '\u0022' + "Street2" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(Street2) + '\u0022' + ',' +
                    '\u0022' + "Country" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(Country) + '\u0022' + ',' +
                    '\u0022' + "City" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(City) + '\u0022' + ',' +
                    '\u0022' + "StateProv" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(StateProv) + '\u0022' + ',' +
                    '\u0022' + "Zip" + '\u0022' + ":" + '\u0022' + Uri.EscapeDataString(Zip) + '\u0022' +
                "}";
        }

        /// <summary>
        /// Reverses GetJSON by decoding each string with Uri.UnescapeDataString. A missing member
        /// or a failed cast on the dynamic object lands in the catch and returns false. Fields
        /// assigned before the failing member keep their new values, so a false result can leave
        /// the object partly updated.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            // The base class reads its own part of the object first; its return value is ignored,
            // so only this method's own steps decide the result.
            base.InitFromJSON(json_o);
            bool init = false;
            try
            {
                dynamic json = json_o;
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                InstPk = (decimal)json.InstPk;
                GroupPk = (decimal)json.GroupPk;
                InstitutionName = Uri.UnescapeDataString((string)json.InstitutionName);
                GroupName = Uri.UnescapeDataString((string)json.GroupName);
                Description = Uri.UnescapeDataString((string)json.Description);
                Street1 = Uri.UnescapeDataString((string)json.Street1);
                Street2 = Uri.UnescapeDataString((string)json.Street2);
                Country = Uri.UnescapeDataString((string)json.Country);
                City = Uri.UnescapeDataString((string)json.City);
                StateProv = Uri.UnescapeDataString((string)json.StateProv);
                Zip = Uri.UnescapeDataString((string)json.Zip);
                init = true;
            }
            catch (Exception )
            {
            }
            return init;
        }

        /// <summary>
        /// Builds the XML under the shared top node with the command id and status first, then the
        /// fields in a fixed order. Any exception is swallowed and yields null, so callers must
        /// check for null instead of catching.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xml_b = null;
            System.Xml.XmlDocument xml_d = null;
            System.Xml.XmlNode topNode = null;
            try
            {
                CreateInitialXml(ref xml_d, ref topNode);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml_d, ref topNode, X_STATUS, StatusResultId2Str());
                // The group key is written under X_PK, not a group-specific name, and
                // InitfromXmlInternal reads it back from the same element.
                AddXmlElementLevel2(ref xml_d, ref topNode, X_INSTPK, InstPk);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_INSTNAME, InstitutionName);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_PK, GroupPk);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_GROUPNAME, GroupName);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_DESC, Description);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_STREET1, Street1);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_STREET2, Street2);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_COUNTRY, Country);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_CITY, City);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_STATEPROV, StateProv);
                AddXmlElementLevel2(ref xml_d, ref topNode, X_ZIP, Zip);
                xml_b = XmlDocument2ByteArray(xml_d);
            }
            catch 
            {
                xml_b = null;
            }
            return xml_b;
        }
        /// <summary>
        /// Reads the fields only when the parsed command matches this message type. A different
        /// command, or any read that throws, falls back to Init with Unknown endpoints and a Fail
        /// result.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetGroupAttrRespCmd)
                {
                    // The status arrives as an integer and is cast straight to the enum, so an
                    // undefined number gives an enum value with no named member instead of an
                    // error.
                    int val = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)val;
                    InstPk = GetXmlValueDecimal(abstracts, X_INSTPK);
                    InstitutionName = GetXmlValueString(abstracts, X_INSTNAME);
                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    GroupName = GetXmlValueString(abstracts, X_GROUPNAME);
                    Description = GetXmlValueString(abstracts, X_DESC);
                    Street1 = GetXmlValueString(abstracts, X_STREET1);
                    Street2 = GetXmlValueString(abstracts, X_STREET2);
                    Country = GetXmlValueString(abstracts, X_COUNTRY);
                    City = GetXmlValueString(abstracts, X_CITY);
                    StateProv = GetXmlValueString(abstracts, X_STATEPROV);
                    Zip = GetXmlValueString(abstracts, X_ZIP);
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
