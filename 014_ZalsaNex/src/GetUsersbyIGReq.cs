/*
 * GetUsersByIGReq is a request message for the users of one group, carrying only GroupPk on top of
 * the base message fields. It can be turned into a byte stream through GetByteStream, into JSON of
 * the form {"GroupPk":n}, or into XML with command id, status and group key, and it can be read
 * back from JSON or XML. The JSON form carries no status, while the XML form does.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class GetUsersByIGReq : BaseMessage<GetUsersByIGReq>
    {
        public decimal GroupPk;

        // Usually used in receiving side who is waiting for a GetUsersByIGReq and do not know who is calling it
        public GetUsersByIGReq()
        {
          
            CommandId = CapSureRemoteCmd.GetUsersByIGReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            // Starts at -1 until Init or one of the readers sets it, unlike the response message,
            // which starts at 0.
            GroupPk = decimal.MinusOne;
        }

       /// <summary>
       /// 调用方向系统发送一个请求
       /// </summary>
       /// <param name="sourceEndpoint"></param>
       /// <param name="destinationEndpoint"></param>
       /// <param name="grouppk"></param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal grouppk)
        {
          

            // Besides storing the endpoints and key, this resets StatusResultId to NoStatus, which
            // is the value GetXml then writes as X_STATUS.
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            GroupPk  = grouppk;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {

            return GetByteStream(this);


        }

       public string GetJSON()
        {
            // A GroupPk of 12 gives {"GroupPk":12}.
            string result = "{\"GroupPk\":" +
                this.GroupPk + "}";

            return result;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base reader runs first and its return value is ignored. Here only GroupPk is
            // read, so the status stays as the base left it.
            base.InitFromJSON(json_o);

            bool result = false;

            try
            {
               
                    dynamic json = json_o;



                    // A missing or non-numeric GroupPk throws inside the try, so the method
                    // returns false and GroupPk keeps its earlier value.
                    GroupPk = (decimal)json.GroupPk;


                    result = true;
              
            }
            catch (Exception)
            {
                result = false;
            }

            return result;

        }

        public override byte[] GetXml()
        {
            byte[] result = null;
            XmlDocument doc = null;
            XmlNode cmdNode = null;

            // The elements are written in the order command id, status, group key. Any exception
            // leaves the result null.
            try
            {
                //createinital XMlDoc
                CreateInitialXml(ref doc, ref cmdNode);

                //model数据
                AddXmlElementLevel2(ref doc, ref cmdNode, X_COMMAND_ID, this.CommandId2Str());

                //CapSure xml 自身的状态
                AddXmlElementLevel2(ref doc, ref cmdNode, X_STATUS, this.StatusResultId2Str());

                //Add GroupPk
                AddXmlElementLevel2(ref doc, ref cmdNode, X_PK, GroupPk);


                result = XmlDocument2ByteArray(doc);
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
                CommandId = cmd;
                // Only GetUsersByIGReqCmd is parsed. Any other command id, or a failed read,
                // resets the message through base.Init to Unknown endpoints and a Fail result.
                if (CommandId == CapSureRemoteCmd.GetUsersByIGReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    // The status is read before the key. If reading the key throws, the catch
                    // replaces the status with Fail.
                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    

                }
                else
                {
                    base.Init( ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
               
            }
            catch
            {
                base.Init( ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
