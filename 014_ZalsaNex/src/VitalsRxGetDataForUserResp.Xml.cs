/*
 * Converts a response carrying per-user vitals and sleep data to and from XML. On receipt,
 * InitfromXmlInternal checks the command, reads the status, then passes the first list element to
 * GetVitalsCollection and the second to GetSleepCollection. GetSleepCollection rebuilds
 * SleepCollection as user records, each holding sleep rows with nested SpO2 samples. For sending,
 * GetXml writes the command id, status, vitals list and sleep list in that order, then converts
 * the document to bytes. Exceptions on either path are swallowed: GetXml returns null, and parsing
 * calls Init with a Fail result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    //This reply class shall be assembled by CAPSure Gateway Service Machine, and sent to CAPSure Remote.
    public partial class VitalsRxGetDataForUserResp : BaseMessage<VitalsRxGetDataForUserResp>
    {
        /// <summary>
        /// Assigns a fresh list, so any earlier SleepCollection content is dropped. One user record
        /// is added per record element, even when it has no sleep node, in which case its
        /// VitalsSleep stays unassigned.
        /// </summary>
        private void GetSleepCollection(XElement listNode)
        {
            this.SleepCollection = new List<VitalsRx_UserSleepRec>();

            IEnumerable<XElement> dt = listNode.Elements(X_RECORD);
            if (dt != null)
            {
                foreach (var k in dt)
                {
                    VitalsRx_UserSleepRec obj = new VitalsRx_UserSleepRec();
                    obj.UserId = GetXmlValueInt(k, X_IDENTIFIER);

                    XElement collectionNode = k.Element(X_VITALSSLEEP);
                    if (collectionNode != null)
                    {
                        var collection_row = collectionNode.Elements(X_VITALS);
                        if (collection_row != null)
                        {
                            // Count() enumerates the query, and the array is sized from it. The
                            // count index fills the array in document order. A sleep node with no
                            // vitals children leaves VitalsSleep unassigned rather than an empty
                            // array.
                            if (collection_row.Count() > 0)
                            {
                                obj.VitalsSleep = new VitalsRx_SleepRec[collection_row.Count()];
                                int count = 0;
                                foreach (var r in collection_row)
                                {
                                    VitalsRx_SleepRec elem = new VitalsRx_SleepRec();
                                    // The timestamp must match the fourteen-digit pattern exactly:
                                    // year, month, day, 24-hour hour, minute and second, with no
                                    // separators. A null provider means the current culture is
                                    // used. A malformed or missing value throws, which ends the
                                    // whole parse in the catch of InitfromXmlInternal.
                                    elem.measureDateTime = DateTime.ParseExact(
                                        GetXmlValueString(r, X_TIMESTAMP),
                                        "yyyyMMddHHmmss", null);
                                    elem.TotalTime = GetXmlValueInt(r, X_TOTALTIME);
                                    elem.TotalTimeLowO2 = GetXmlValueInt(r, X_TOTALTIMELOWO2);
                                    elem.TotalNumberLowO2 = GetXmlValueInt(r, X_TOTALNUMBERLOWO2);
                                    elem.LowestO2Value = GetXmlValueInt(r, X_LOWESTO2VALUE);
                                    elem.AverageO2Value = GetXmlValueInt(r, X_AVERAGEO2VALUE);


                                    // SpO2 samples are optional for each sleep row; without this
                                    // node SleepSpO2Data stays unassigned.
                                    XElement collectionNodeSleepSpO2 = r.Element(X_SLEEPSPO2COLLECTION);
                                    if (collectionNodeSleepSpO2 != null)
                                    {
                                        var collection_row0 = collectionNodeSleepSpO2.Elements(X_SLEEPSPO2DATA);
                                        if (collection_row0 != null)
                                        {
                                            if (collection_row0.Count() > 0)
                                            {
                                                elem.SleepSpO2Data = new VitalsRx_SleepSpO2Rec[collection_row0.Count()];
                                                int count0 = 0;
                                                foreach (var r0 in collection_row0)
                                                {
                                                    VitalsRx_SleepSpO2Rec elem0 = new VitalsRx_SleepSpO2Rec();
                                                    elem0.measureDateTime = DateTime.ParseExact(
                                                       GetXmlValueString(r0, X_TIMESTAMP),
                                                       "yyyyMMddHHmmss", null);
                                                    elem0.SpO2Value = GetXmlValueInt(r0, X_SPO2);
                                                    elem0.PulseRateValue = GetXmlValueInt(r0, X_PULSE);

                                                    elem.SleepSpO2Data[count0] = elem0;
                                                    count0++;
                                                }
                                            }
                                        }
                                    }
                                    // The row is stored whether or not it had SpO2 samples.
                                    obj.VitalsSleep[count] = elem;
                                    count++;
                                }
                            }
                        }
                    }

                    this.SleepCollection.Add(obj);
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when any step fails, so callers must check the result
        /// before sending.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] buf = null;

            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddVitalsCollection(ref doc, ref rootNode);
                AddSleepCollection(ref doc, ref rootNode);
                buf = XmlDocument2ByteArray(doc);
            }
            catch { buf = null; }
            return buf;
        }


        /// <summary>
        /// Only the response command is parsed; any other cmd falls through to Init with unknown
        /// endpoints and Fail.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.VitalsRxGetDataForUserRespCmd)
                {
                    int tempval = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast straight to the result enum, so an undefined number is
                    // kept as is.
                    this.StatusResultId = (CapSureRemoteCmdResult)tempval;

                    // Lists are positional: the first holds vitals and the second holds sleep, and
                    // any further lists are ignored. With a single list, only the vitals are read
                    // and SleepCollection is left as it was.
                    IEnumerable<XElement> dt = abstracts.Elements(X_LIST);
                    if (dt != null)
                    {
                        if (dt.Count() >= 1)
                        {
                            GetVitalsCollection(dt.ElementAt(0));
                        }
                        if (dt.Count() >= 2)
                        {
                            GetSleepCollection(dt.ElementAt(1));
                        }
                    }
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Fields set before the exception remain, including CommandId, the status and any
                // partly filled collections.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
