using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Request message that carries a group key, a page size and page number, a username search
    /// string and filter flags, and converts them to and from JSON, XML and a transport byte
    /// stream.
    /// </summary>
    [Serializable]
    public class GetUsersByPage2Req : BaseMessage<GetUsersByPage2Req>
    {
        public GetUsersByPage2Req() // constructor
            : base()
        {
            // Fixes the command id so that InitfromXmlInternal later fills the fields only from
            // XML carrying this same command.
            CommandId = DraneRenRemoteCmd.GetUsersByPage2ReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            // Defaults stay in place until Init or one of the parse methods overwrites them:
            // GroupPk is -1, paging is zero and the search text is empty.
            GroupPk = -1;

            Quantity = 0;
            Page = 0;
            SearchCriteria_Username = "";
            SearchFilter = FilterFlags.None;
        }

        /// <summary>
        /// Sets every payload field and resets StatusResultId to NoStatus; CommandId keeps the
        /// value set by the constructor.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal groupPk, int quantity, int page, string searchCriteria_username, FilterFlags searchFilter)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            GroupPk = groupPk;

            Quantity = quantity;
            Page = page;
            SearchCriteria_Username = searchCriteria_username;
            SearchFilter = searchFilter;

            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public decimal GroupPk;

        public int Quantity;
        public int Page;
        public string SearchCriteria_Username;
        public FilterFlags SearchFilter;


        // *****************************  Shared Interfaces ***********************************************//
        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }


        public string GetJSON()
        {
            // The JSON is built by hand, and only backslash and double quote are escaped in the
            // username. A null username is written as an empty string, and the filter is written
            // as its 16-bit numeric value.
            return "{\"GroupPk\":" + GroupPk +
            ",\"Quantity\":" + Quantity +
            ",\"Page\":" + Page +
            ",\"SearchCriteria_Username\":\"" + (SearchCriteria_Username ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" +
            ",\"SearchFilter\":" + (Int16)SearchFilter +
            "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base class parses first and its result is ignored; this method returns true only
            // when all five fields below convert.
            base.InitFromJSON(json_o);

            bool ret = false;
            try
            {
                // Dynamic member access throws when a member is missing or cannot be cast. The
                // catch then returns false, and any fields assigned before the failure keep their
                // new values.
                dynamic json = json_o;

                GroupPk = (decimal)json.GroupPk;

                Quantity = (int)json.Quantity;
                Page = (int)json.Page;
                SearchCriteria_Username = (string)json.SearchCriteria_Username;
                SearchFilter = (FilterFlags)json.SearchFilter;

                ret = true;
            }
            catch (Exception e)
            {
            }
            return ret;
        }




        public override byte[] GetXml()
        {
            byte[] ba;

            XmlDocument xmlDoc = null;
            XmlNode xmlBodyNode = null;

            try
            {

                CreateInitialXml(ref xmlDoc, ref xmlBodyNode);

                AddXmlElementLevel2(ref xmlDoc, ref xmlBodyNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlBodyNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref xmlBodyNode, X_PK, GroupPk);

                // Quantity and Page go under the generic TAG1 and TAG2 elements, and
                // InitfromXmlInternal reads them back from the same tags, so both methods must
                // change together.
                AddXmlElementLevel2(ref xmlDoc, ref xmlBodyNode, X_TAG1, Quantity);
                AddXmlElementLevel2(ref xmlDoc, ref xmlBodyNode, X_TAG2, Page);
                AddXmlElementLevel2(ref xmlDoc, ref xmlBodyNode, X_SEARCHCRITERIA_USERNAME, SearchCriteria_Username);
                // The filter is narrowed to Int16 and then widened, which mirrors the Int16 cast
                // applied when it is read back.
                AddXmlElementLevel2(ref xmlDoc, ref xmlBodyNode, X_FILTER, (Int32)(Int16)SearchFilter);

                ba = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure while building the XML yields null instead of an exception, so
                // callers must check for null.
                ba = null;
            }
            return ba;

        }


        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only the matching command fills the fields; any other command goes through the
                // base Init overload with a Fail status and unknown endpoints.
                if (CommandId == DraneRenRemoteCmd.GetUsersByPage2ReqCmd)
                {
                    Int32 temp_status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)temp_status;

                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);

                    Quantity = GetXmlValueInt(abstracts, X_TAG1);
                    Page = GetXmlValueInt(abstracts, X_TAG2);
                    SearchCriteria_Username = GetXmlValueString(abstracts, X_SEARCHCRITERIA_USERNAME);
                    SearchFilter = (FilterFlags)(Int16)GetXmlValueInt(abstracts, X_FILTER);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A missing or malformed element ends the same way, as a Fail status.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }

    }
}
