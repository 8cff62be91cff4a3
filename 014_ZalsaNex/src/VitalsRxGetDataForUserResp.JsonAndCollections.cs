/*
 * Serializes a response holding per-user vital-sign readings and sleep summaries, and reads
 * vital-sign readings back from XML. GetJSON hand-builds JSON text in one shared StringBuilder,
 * passing it to a helper for each of VitalsCollection and SleepCollection. AddVitalsCollection and
 * AddSleepCollection each append an XML list under a caller-supplied command node.
 * GetVitalsCollection rebuilds VitalsCollection from an XElement list using the same element names
 * and value formats. Every timestamp is written and parsed as "yyyyMMddHHmmss", and every float is
 * written and parsed in the invariant culture, so both ends agree regardless of machine locale.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZalsaNex
{
    public partial class VitalsRxGetDataForUserResp : BaseMessage<VitalsRxGetDataForUserResp>
    {
        #region == public methods ============================

        /// <summary>
        /// Passes this instance to the inherited GetByteStream and returns whatever bytes that
        /// produces; no serialization logic of its own lives here.
        /// </summary>
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }

        /// <summary>
        /// Builds the JSON text by plain string concatenation rather than a serializer, so the key
        /// names and nesting below are the wire contract. "Result" is always present. Each
        /// collection key is emitted only when its list is non-null and has items, so a consumer
        /// must treat an absent key as "no records". For example, a status whose numeric value is 0
        /// with both lists empty yields {"Result":0}.
        /// </summary>
        public string GetJSON()
        {
            // Casting the enum to int puts its numeric value in the JSON instead of its name.
            int result = (int)this.StatusResultId;
            StringBuilder json = new StringBuilder();
            json.Append("{");
            json.Append("\"Result\":" + result);
            // The key and brackets are written here, and the helper fills in only the
            // comma-separated elements between them; this check also guarantees the helper never
            // sees a null list.
            if (VitalsCollection != null && VitalsCollection.Count > 0)
            {
                json.Append(",\"VitalsCollection\":[");
                AddVitalsCollection_JSON(ref json);
                json.Append("]");
            }
            if (SleepCollection != null && SleepCollection.Count > 0)
            {
                json.Append(",\"SleepCollection\":[");
                AddSleepCollection_JSON(ref json);
                json.Append("]");
            }
            json.Append("}");
            return json.ToString();
        }
        /// <summary>
        /// Appends one JSON object per user record into the caller's builder. Each object always
        /// carries all four arrays, written as [] when the source array is null or empty, so the
        /// shape is fixed for consumers. Commas are placed with per-loop counters compared against
        /// the collection length, because foreach gives no "is last" signal.
        /// </summary>
        private void AddVitalsCollection_JSON(ref StringBuilder json)
        {
            int index = 0;
            foreach (VitalsRx_UserVitalsRec record in VitalsCollection)
            {
                json.Append("{");
                // Only numbers and digit-only timestamps are written, none of which need JSON
                // escaping, so no escaping step is applied anywhere in this builder.
                json.Append("\"UserId\":" + record.UserId + ",");
                json.Append("\"VitalsSpO2\":[");
                if (record.VitalsSpO2 != null && record.VitalsSpO2.Length > 0)
                {
                    int spo2_index = 0;
                    foreach (VitalsRx_SpO2Rec val in record.VitalsSpO2)
                    {
                        json.Append("{");
                        // The timestamp is quoted as a 14-digit string with no separators, the
                        // same form the XML writer uses and GetVitalsCollection parses.
                        json.Append("\"measureDateTime\":\"" + val.measureDateTime.ToString("yyyyMMddHHmmss") + "\",");
                        json.Append("\"SpO2Value\":" + val.SpO2Value + ",");
                        json.Append("\"PulseRate\":" + val.PulseRate + ",");
                        // InvariantCulture forces '.' as the decimal separator; under a culture
                        // that uses ',', a value like 1.5 would be written as 1,5 and split into
                        // two JSON tokens.
                        json.Append("\"PI\":" + val.PI.ToString(CultureInfo.InvariantCulture));
                        json.Append("}");
                        // Adds a comma after every element except the last. With Length 3, commas
                        // follow indexes 0 and 1, giving {..},{..},{..} with no trailing comma.
                        if (spo2_index < record.VitalsSpO2.Length - 1) { json.Append(","); }
                        spo2_index++;
                    }
                }
                // Closes with "]," because another array always follows. Only the last array,
                // VitalsDaily, closes with a bare "]".
                json.Append("],");
                json.Append("\"VitalsTemp\":[");
                if (record.VitalsTemp != null && record.VitalsTemp.Length > 0)
                {
                    int temp_index = 0;
                    foreach (VitalsRx_TemperatureRec val in record.VitalsTemp)
                    {
                        json.Append("{");
                        json.Append("\"measureDateTime\":\"" + val.measureDateTime.ToString("yyyyMMddHHmmss") + "\",");
                        // Both temperature scales are written as stored; this code does not
                        // convert one into the other.
                        json.Append("\"TempValue_C\":" + val.TempValue_C.ToString(CultureInfo.InvariantCulture) + ",");
                        json.Append("\"TempValue_F\":" + val.TempValue_F.ToString(CultureInfo.InvariantCulture));
                        json.Append("}");
                        if (temp_index < record.VitalsTemp.Length - 1) { json.Append(","); }
                        temp_index++;
                    }
                }
                json.Append("],");
                json.Append("\"VitalsNibp\":[");
                if (record.VitalsNibp != null && record.VitalsNibp.Length > 0)
                {
                    int nibp_index = 0;
                    foreach (VitalsRx_NibpRec val in record.VitalsNibp)
                    {
                        json.Append("{");
                        json.Append("\"measureDateTime\":\"" + val.measureDateTime.ToString("yyyyMMddHHmmss") + "\",");
                        json.Append("\"SystolicValue\":" + val.SystolicValue + ",");
                        json.Append("\"DiastolicValue\":" + val.DiastolicValue + ",");
                        json.Append("\"HeartRate\":" + val.HeartRate);
                        json.Append("}");
                        if (nibp_index < record.VitalsNibp.Length - 1) { json.Append(","); }
                        nibp_index++;
                    }
                }
                json.Append("],");
                json.Append("\"VitalsDaily\":[");
                if (record.VitalsDaily != null && record.VitalsDaily.Length > 0)
                {
                    int daily_index = 0;
                    foreach (VitalsRx_DailyCheckRec val in record.VitalsDaily)
                    {
                        json.Append("{");
                        json.Append("\"measureDateTime\":\"" + val.measureDateTime.ToString("yyyyMMddHHmmss") + "\",");
                        json.Append("\"HeartRate\":" + val.HeartRate + ",");
                        json.Append("\"SpO2\":" + val.SpO2 + ",");
                        json.Append("\"PI\":" + val.PI.ToString(CultureInfo.InvariantCulture));
                        // The ECG object is added only for daily checks that have ECGData, and it
                        // starts with a comma because the PI field before it was written without
                        // one.
                        if (val.ECGData != null)
                        {
                        json.Append(",\"ECGData\":{");
                        json.Append("\"HR\":" + val.ECGData.HR + ",");
                        json.Append("\"ST\":" + val.ECGData.ST.ToString(CultureInfo.InvariantCulture) + ",");
                        json.Append("\"QRS\":" + val.ECGData.QRS + ",");
                        json.Append("\"PVCs\":" + val.ECGData.PVCs + ",");
                        json.Append("\"QTc\":" + val.ECGData.QTc + ",");
                        json.Append("\"QT\":" + val.ECGData.QT + ",");
                        json.Append("\"ArrhythmiaResult\":" + val.ECGData.ArrhythmiaResult + ",");
                        json.Append("\"MeasureType\":" + val.ECGData.MeasureType + ",");
                        json.Append("\"FilteringMode\":" + val.ECGData.FilteringMode + ",");
                        json.Append("\"HeartRates\":[");
                        if (val.ECGData.HeartRates != null && val.ECGData.HeartRates.Length > 0)
                        {
                            // string.Join writes the integers comma-separated inside the brackets;
                            // a null or empty array leaves [] so the key is still present.
                            json.Append(string.Join(",", val.ECGData.HeartRates));
                        }
                        json.Append("],");
                        json.Append("\"ECGWaveData\":[");
                        if (val.ECGData.ECGWaveData != null && val.ECGData.ECGWaveData.Length > 0)
                        {
                            // Wave samples use the same join, so a long recording becomes one long
                            // flat numeric array.
                            json.Append(string.Join(",", val.ECGData.ECGWaveData));
                        }
                        json.Append("]");
                        json.Append("}");
                        }
                        // Closes the daily-check object whether or not ECG data was written.
                        json.Append("}");
                        if (daily_index < record.VitalsDaily.Length - 1) { json.Append(","); }
                        daily_index++;
                    }
                }
                json.Append("]");
                json.Append("}");
                // The comma between user records is based on VitalsCollection.Count, matching the
                // inner arrays' last-element rule.
                if (index < VitalsCollection.Count - 1) { json.Append(","); }
                index++;
            }
        }
        /// <summary>
        /// Applies the same pattern to SleepCollection: one object per user, holding a VitalsSleep
        /// array in which each night's summary contains its own SleepSpO2Data array. The nested
        /// samples use the key PulseRateValue, unlike "PulseRate" in the VitalsSpO2 entries, so
        /// consumers must not share one parser between them.
        /// </summary>
        private void AddSleepCollection_JSON(ref StringBuilder json)
        {
            int index = 0;
            foreach (var record in SleepCollection)
            {
                json.Append("{");
                json.Append("\"UserId\":" + record.UserId + ",");
                json.Append("\"VitalsSleep\":[");
                if (record.VitalsSleep != null && record.VitalsSleep.Length > 0)
                {
                    int vital_index = 0;
                    foreach (var val in record.VitalsSleep)
                    {
                        json.Append("{");
                        json.Append("\"measureDateTime\":\"" + val.measureDateTime.ToString("yyyyMMddHHmmss") + "\",");
                        json.Append("\"TotalTime\":" + val.TotalTime + ",");
                        json.Append("\"TotalTimeLowO2\":" + val.TotalTimeLowO2 + ",");
                        json.Append("\"TotalNumberLowO2\":" + val.TotalNumberLowO2 + ",");
                        json.Append("\"LowestO2Value\":" + val.LowestO2Value + ",");
                        json.Append("\"AverageO2Value\":" + val.AverageO2Value + ",");
                        json.Append("\"SleepSpO2Data\":[");
                        if (val.SleepSpO2Data != null && val.SleepSpO2Data.Length > 0)
                        {
                            int sleep_index = 0;
                            foreach (var spo2 in val.SleepSpO2Data)
                            {
                                json.Append("{");
                                json.Append("\"measureDateTime\":\"" + spo2.measureDateTime.ToString("yyyyMMddHHmmss") + "\",");
                                json.Append("\"SpO2Value\":" + spo2.SpO2Value + ",");
                                json.Append("\"PulseRateValue\":" + spo2.PulseRateValue);
                                json.Append("}");
                                // Uses the inner array's own length, so a comma separates samples
                                // within one sleep record only.
                                if (sleep_index < val.SleepSpO2Data.Length - 1) { json.Append(","); }
                                sleep_index++;
                            }
                        }
                        json.Append("]");
                        json.Append("}");
                        if (vital_index < record.VitalsSleep.Length - 1) { json.Append(","); }
                        vital_index++;
                    }
                }
                json.Append("]");
                json.Append("}");
                // Separates user objects; the counters at each of the three nesting levels are
                // independent.
                if (index < SleepCollection.Count - 1) { json.Append(","); }
                index++;
            }
        }
        #region JSON
        /// <summary>
        /// Runs the base initialization and then reports true. The base call sits outside the try,
        /// so an exception it throws reaches the caller instead of becoming a false result.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool result = false;
            try
            {
                result = true;
            }
            catch (Exception)
            { }
            return result;
        }
        #endregion //JSON
        #region XML
        /// <summary>
        /// Appends a list element to commandNode even when VitalsCollection is null or empty, so
        /// readers find an empty list instead of a missing one. Each user becomes a record holding
        /// an identifier followed by the SpO2, temperature, NIBP and daily groups in a fixed order.
        /// Every group element is always created and holds zero or more X_VITALS children.
        /// </summary>
        private void AddVitalsCollection(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode list = doc.CreateElement(X_LIST);
            commandNode.AppendChild(list);
            if (VitalsCollection != null && VitalsCollection.Count > 0)
            {
                foreach (var item in VitalsCollection)
                {
                    XmlNode rec = doc.CreateElement(X_RECORD);
                    list.AppendChild(rec);

                    XmlNode id = doc.CreateElement(X_IDENTIFIER);
                    id.AppendChild(doc.CreateTextNode(item.UserId.ToString()));
                    rec.AppendChild(id);

                    // The group element is appended before the null check, so an absent array
                    // still produces an empty group that the reader skips.
                    XmlNode vitalsspo2 = doc.CreateElement(X_VITALSSPO2);
                    rec.AppendChild(vitalsspo2);

                    if (item.VitalsSpO2 != null && item.VitalsSpO2.Length > 0)
                    {
                        foreach (var vitals in item.VitalsSpO2)
                        {
                            XmlNode vitals_itemx = doc.CreateElement(X_VITALS);
                            vitalsspo2.AppendChild(vitals_itemx);

                            XmlNode time_stamp = doc.CreateElement(X_TIMESTAMP);
                            // Uses the same 14-digit timestamp format that GetVitalsCollection
                            // passes to ParseExact; changing one side alone makes every read
                            // throw.
                            time_stamp.AppendChild(doc.CreateTextNode(vitals.measureDateTime.ToString("yyyyMMddHHmmss")));
                            vitals_itemx.AppendChild(time_stamp);

                            XmlNode spo2 = doc.CreateElement(X_SPO2);
                            spo2.AppendChild(doc.CreateTextNode(vitals.SpO2Value.ToString()));
                            vitals_itemx.AppendChild(spo2);

                            XmlNode pulse = doc.CreateElement(X_PULSE);
                            pulse.AppendChild(doc.CreateTextNode(vitals.PulseRate.ToString()));
                            vitals_itemx.AppendChild(pulse);

                            XmlNode pi = doc.CreateElement(X_PI);
                            // Invariant-culture text here is what float.Parse with
                            // InvariantCulture expects on the reading side.
                            pi.AppendChild(doc.CreateTextNode(vitals.PI.ToString(CultureInfo.InvariantCulture)));
                            vitals_itemx.AppendChild(pi);
                        }
                    }

                    XmlNode vitalstemp = doc.CreateElement(X_VITALSTEMP);
                    rec.AppendChild(vitalstemp);

                    if (item.VitalsTemp != null && item.VitalsTemp.Length > 0)
                    {
                        foreach (var vitals in item.VitalsTemp)
                        {
                            XmlNode vitals_itemx = doc.CreateElement(X_VITALS);
                            vitalstemp.AppendChild(vitals_itemx);

                            XmlNode time_stamp = doc.CreateElement(X_TIMESTAMP);
                            time_stamp.AppendChild(doc.CreateTextNode(vitals.measureDateTime.ToString("yyyyMMddHHmmss")));
                            vitals_itemx.AppendChild(time_stamp);

                            XmlNode celcius = doc.CreateElement(X_CELCIUS);
                            // Both scales are stored as separate elements, so the reader restores
                            // each one directly without conversion.
                            celcius.AppendChild(doc.CreateTextNode(vitals.TempValue_C.ToString(CultureInfo.InvariantCulture)));
                            vitals_itemx.AppendChild(celcius);

                            XmlNode fahrenheit = doc.CreateElement(X_FAHRENHEIT);
                            fahrenheit.AppendChild(doc.CreateTextNode(vitals.TempValue_F.ToString(CultureInfo.InvariantCulture)));
                            vitals_itemx.AppendChild(fahrenheit);
                        }
                    }

                    XmlNode vitalsnibp = doc.CreateElement(X_VITALSNIBP);
                    rec.AppendChild(vitalsnibp);

                    if (item.VitalsNibp != null && item.VitalsNibp.Length > 0)
                    {
                        foreach (var vitals in item.VitalsNibp)
                        {
                            XmlNode vitals_itemx = doc.CreateElement(X_VITALS);
                            vitalsnibp.AppendChild(vitals_itemx);

                            XmlNode time_stamp = doc.CreateElement(X_TIMESTAMP);
                            time_stamp.AppendChild(doc.CreateTextNode(vitals.measureDateTime.ToString("yyyyMMddHHmmss")));
                            vitals_itemx.AppendChild(time_stamp);

                            XmlNode systolic = doc.CreateElement(X_SYSTOLIC);
                            systolic.AppendChild(doc.CreateTextNode(vitals.SystolicValue.ToString()));
                            vitals_itemx.AppendChild(systolic);

                            XmlNode diastolic = doc.CreateElement(X_DIASTOLIC);
                            diastolic.AppendChild(doc.CreateTextNode(vitals.DiastolicValue.ToString()));
                            vitals_itemx.AppendChild(diastolic);

                            // NIBP heart rate goes under X_HR, the same element name the daily
                            // group uses; the parent group element is what tells them apart when
                            // reading.
                            XmlNode heartrate = doc.CreateElement(X_HR);
                            heartrate.AppendChild(doc.CreateTextNode(vitals.HeartRate.ToString()));
                            vitals_itemx.AppendChild(heartrate);
                        }
                    }

                    XmlNode vitalsdaily = doc.CreateElement(X_VITALSDAILY);
                    rec.AppendChild(vitalsdaily);

                    if (item.VitalsDaily != null && item.VitalsDaily.Length > 0)
                    {
                        foreach (var vitals in item.VitalsDaily)
                        {
                            XmlNode vitals_itemx = doc.CreateElement(X_VITALS);
                            vitalsdaily.AppendChild(vitals_itemx);

                            XmlNode time_stamp = doc.CreateElement(X_TIMESTAMP);
                            time_stamp.AppendChild(doc.CreateTextNode(vitals.measureDateTime.ToString("yyyyMMddHHmmss")));
                            vitals_itemx.AppendChild(time_stamp);

                            // A daily check stores heart rate under X_HR, SpO2 under X_SPO2 and PI
                            // under X_PI, reusing names from the other groups.
                            XmlNode nrml_umbral = doc.CreateElement(X_HR);
                            nrml_umbral.AppendChild(doc.CreateTextNode(vitals.HeartRate.ToString()));
                            vitals_itemx.AppendChild(nrml_umbral);

                            XmlNode ttilt_umbral = doc.CreateElement(X_SPO2);
                            ttilt_umbral.AppendChild(doc.CreateTextNode(vitals.SpO2.ToString()));
                            vitals_itemx.AppendChild(ttilt_umbral);

                            XmlNode fall_umbral = doc.CreateElement(X_PI);
                            fall_umbral.AppendChild(doc.CreateTextNode(vitals.PI.ToString(CultureInfo.InvariantCulture)));
                            vitals_itemx.AppendChild(fall_umbral);

                            // The ECG element is written only when ECGData exists, and the reader
                            // creates ECGData only when that element is present, so a null
                            // round-trips as null.
                            if(vitals.ECGData != null)
                            {
                                XmlNode ecgdata = doc.CreateElement(X_ECGDATA);
                                vitals_itemx.AppendChild(ecgdata);

                                XmlNode nrml_umbral_ecg = doc.CreateElement(X_HR);
                                nrml_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.HR.ToString()));
                                ecgdata.AppendChild(nrml_umbral_ecg);

                                XmlNode ttilt_umbral_ecg = doc.CreateElement(X_ST);
                                // ST is the one ECG value formatted with the invariant culture; it
                                // is parsed back as a float, while the other ECG values are parsed
                                // as ints.
                                ttilt_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.ST.ToString(CultureInfo.InvariantCulture)));
                                ecgdata.AppendChild(ttilt_umbral_ecg);

                                XmlNode fall_umbral_ecg = doc.CreateElement(X_QRS);
                                fall_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.QRS.ToString()));
                                ecgdata.AppendChild(fall_umbral_ecg);

                                XmlNode bend_umbral_ecg = doc.CreateElement(X_PVCS);
                                bend_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.PVCs.ToString()));
                                ecgdata.AppendChild(bend_umbral_ecg);

                                XmlNode lifta_umbral_ecg = doc.CreateElement(X_QTC);
                                lifta_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.QTc.ToString()));
                                ecgdata.AppendChild(lifta_umbral_ecg);

                                XmlNode liftd_umbral_ecg = doc.CreateElement(X_QT);
                                liftd_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.QT.ToString()));
                                ecgdata.AppendChild(liftd_umbral_ecg);

                                XmlNode liftc_umbral_ecg = doc.CreateElement(X_ARRHYTHMIARESULT);
                                liftc_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.ArrhythmiaResult.ToString()));
                                ecgdata.AppendChild(liftc_umbral_ecg);

                                XmlNode liftt_umbral_ecg = doc.CreateElement(X_MEASURETYPE);
                                liftt_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.MeasureType.ToString()));
                                ecgdata.AppendChild(liftt_umbral_ecg);

                                XmlNode med_umbral_ecg = doc.CreateElement(X_FILTERINGMODE);
                                med_umbral_ecg.AppendChild(doc.CreateTextNode(vitals.ECGData.FilteringMode.ToString()));
                                ecgdata.AppendChild(med_umbral_ecg);

                                // The HeartRates element is always written but gets text only when
                                // there are values. The reader splits on commas with empty entries
                                // removed, so an empty element comes back as a zero-length array,
                                // not null. For example, {72,75} is written as "72,75" and read
                                // back as {72,75}.
                                XmlNode hr_umbral_ecg = doc.CreateElement(X_HEARTRATES);
                                if (vitals.ECGData.HeartRates != null && vitals.ECGData.HeartRates.Length>0) 
                                {
                                    hr_umbral_ecg.AppendChild(doc.CreateTextNode(string.Join(",", vitals.ECGData.HeartRates)));
                                }
                                ecgdata.AppendChild(hr_umbral_ecg);

                                // Wave data uses the same comma-joined text, and the reader parses
                                // each piece as a short.
                                XmlNode wave_umbral_ecg = doc.CreateElement(X_ECGWAVEDATA);
                                if (vitals.ECGData.ECGWaveData != null && vitals.ECGData.ECGWaveData.Length > 0)
                                {
                                    wave_umbral_ecg.AppendChild(doc.CreateTextNode(string.Join(",", vitals.ECGData.ECGWaveData)));
                                }
                                ecgdata.AppendChild(wave_umbral_ecg);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes the sleep collection in the same list and record layout as the vitals writer: an
        /// identifier, then one sleep group whose X_VITALS items each hold a timestamp, five
        /// summary values and a nested collection of SpO2 samples. As with vitals, the list and
        /// each group element are appended even when there is nothing to put in them.
        /// </summary>
        private void AddSleepCollection(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode list = doc.CreateElement(X_LIST);
            commandNode.AppendChild(list);
            if (SleepCollection != null && SleepCollection.Count > 0)
            {
                foreach (var item in SleepCollection)
                {
                    XmlNode rec = doc.CreateElement(X_RECORD);
                    list.AppendChild(rec);

                    XmlNode id = doc.CreateElement(X_IDENTIFIER);
                    id.AppendChild(doc.CreateTextNode(item.UserId.ToString()));
                    rec.AppendChild(id);

                    XmlNode vitalssleep = doc.CreateElement(X_VITALSSLEEP);
                    rec.AppendChild(vitalssleep);

                    if (item.VitalsSleep != null && item.VitalsSleep.Length > 0)
                    {
                        foreach (var vitals in item.VitalsSleep)
                        {
                            XmlNode vitals_itemx = doc.CreateElement(X_VITALS);
                            vitalssleep.AppendChild(vitals_itemx);

                            XmlNode time_stamp = doc.CreateElement(X_TIMESTAMP);
                            time_stamp.AppendChild(doc.CreateTextNode(vitals.measureDateTime.ToString("yyyyMMddHHmmss")));
                            vitals_itemx.AppendChild(time_stamp);

                            XmlNode alert_n = doc.CreateElement(X_TOTALTIME);
                            alert_n.AppendChild(doc.CreateTextNode(vitals.TotalTime.ToString()));
                            vitals_itemx.AppendChild(alert_n);

                            XmlNode alert_s = doc.CreateElement(X_TOTALTIMELOWO2);
                            alert_s.AppendChild(doc.CreateTextNode(vitals.TotalTimeLowO2.ToString()));
                            vitals_itemx.AppendChild(alert_s);

                            XmlNode alert_w = doc.CreateElement(X_TOTALNUMBERLOWO2);
                            alert_w.AppendChild(doc.CreateTextNode(vitals.TotalNumberLowO2.ToString()));
                            vitals_itemx.AppendChild(alert_w);

                            XmlNode alerts_nlw = doc.CreateElement(X_LOWESTO2VALUE);
                            alerts_nlw.AppendChild(doc.CreateTextNode(vitals.LowestO2Value.ToString()));
                            vitals_itemx.AppendChild(alerts_nlw);

                            XmlNode alert_nws = doc.CreateElement(X_AVERAGEO2VALUE);
                            alert_nws.AppendChild(doc.CreateTextNode(vitals.AverageO2Value.ToString()));
                            vitals_itemx.AppendChild(alert_nws);

                            // The sample collection element is created for every sleep item, so an
                            // item without samples still has an empty collection node.
                            XmlNode sleepspo2collection = doc.CreateElement(X_SLEEPSPO2COLLECTION);
                            vitals_itemx.AppendChild(sleepspo2collection);

                            if(vitals.SleepSpO2Data != null && vitals.SleepSpO2Data.Length > 0)
                            {
                                // Each sample becomes an X_SLEEPSPO2DATA element with a timestamp,
                                // SpO2 under X_SPO2 and PulseRateValue under X_PULSE, the same
                                // element names used for SpO2 readings in the vitals list.
                                foreach (var spo2Data in vitals.SleepSpO2Data)
                                {
                                    XmlNode sleepspo2data_itemx = doc.CreateElement(X_SLEEPSPO2DATA);
                                    sleepspo2collection.AppendChild(sleepspo2data_itemx);

                                    XmlNode sleepspo2data_time_stamp = doc.CreateElement(X_TIMESTAMP);
                                    sleepspo2data_time_stamp.AppendChild(doc.CreateTextNode(spo2Data.measureDateTime.ToString("yyyyMMddHHmmss")));
                                    sleepspo2data_itemx.AppendChild(sleepspo2data_time_stamp);

                                    XmlNode sleepspo2data_spo2 = doc.CreateElement(X_SPO2);
                                    sleepspo2data_spo2.AppendChild(doc.CreateTextNode(spo2Data.SpO2Value.ToString()));
                                    sleepspo2data_itemx.AppendChild(sleepspo2data_spo2);

                                    XmlNode sleepspo2data_pulse = doc.CreateElement(X_PULSE);
                                    sleepspo2data_pulse.AppendChild(doc.CreateTextNode(spo2Data.PulseRateValue.ToString()));
                                    sleepspo2data_itemx.AppendChild(sleepspo2data_pulse);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces VitalsCollection with a new list built from the X_RECORD children of listNode,
        /// one user record per element. A group element that is missing or has no X_VITALS children
        /// leaves that array unassigned on the new record. Parsing errors are not caught here: a
        /// bad timestamp or number throws out of the method, leaving VitalsCollection holding only
        /// the records completed before the failing one.
        /// </summary>
        private void GetVitalsCollection(XElement listNode)
        {
            VitalsCollection = new List<VitalsRx_UserVitalsRec>();
            IEnumerable<XElement> recs = listNode.Elements(X_RECORD);
            if (recs != null)
            {
                foreach (XElement rec in recs)
                {
                    var item = new VitalsRx_UserVitalsRec();
                    // The identifier is read through GetXmlValueInt, so its handling of a missing
                    // element is whatever that helper does.
                    item.UserId = GetXmlValueInt(rec, X_IDENTIFIER);

                    XElement vitalsspo2 = rec.Element(X_VITALSSPO2);
                    if (vitalsspo2 != null)
                    {
                        var spo2_rec = vitalsspo2.Elements(X_VITALS);
                        // Count() enumerates the child sequence. The array is sized from that
                        // count and then filled by a manual index in document order.
                        if (spo2_rec != null && spo2_rec.Count()>0)
                        {
                            item.VitalsSpO2 = new VitalsRx_SpO2Rec[spo2_rec.Count()];

                            int index = 0;
                            foreach (XElement spo2_item in spo2_rec)
                            {
                                var spo2 = new VitalsRx_SpO2Rec();

                                // ParseExact requires exactly the 14-digit "yyyyMMddHHmmss" form
                                // the writers produce; any other text throws, and this method does
                                // not catch it.
                                spo2.measureDateTime = DateTime.ParseExact(GetXmlValueString(spo2_item, X_TIMESTAMP), "yyyyMMddHHmmss", null);
                                spo2.SpO2Value = GetXmlValueInt(spo2_item, X_SPO2);
                                spo2.PulseRate = GetXmlValueInt(spo2_item, X_PULSE);
                                // PI is read as a float in the invariant culture, the same form
                                // the sending side wrote, whatever either side's culture.
                                spo2.PI = float.Parse(GetXmlValueString(spo2_item, X_PI), CultureInfo.InvariantCulture);

                                item.VitalsSpO2[index] = spo2;
                                index += 1;
                            }
                        }
                    }

                    XElement vitalstemp = rec.Element(X_VITALSTEMP);
                    if (vitalstemp != null)
                    {
                        var temp_rec = vitalstemp.Elements(X_VITALS);
                        if (temp_rec != null && temp_rec.Count() > 0)
                        {
                            item.VitalsTemp = new VitalsRx_TemperatureRec[temp_rec.Count()];

                            int index = 0;
                            foreach (XElement temp_item in temp_rec)
                            {
                                var temp = new VitalsRx_TemperatureRec();

                                temp.measureDateTime = DateTime.ParseExact(GetXmlValueString(temp_item, X_TIMESTAMP), "yyyyMMddHHmmss", null);
                                // Both temperatures are parsed with InvariantCulture to match the
                                // writer, so a '.' decimal reads correctly on any locale.
                                temp.TempValue_C = float.Parse(GetXmlValueString(temp_item,X_CELCIUS), CultureInfo.InvariantCulture);
                                temp.TempValue_F = float.Parse(GetXmlValueString(temp_item, X_FAHRENHEIT), CultureInfo.InvariantCulture);

                                item.VitalsTemp[index] = temp;
                                index += 1;
                            }
                        }
                    }

                    XElement vitalsnibp = rec.Element(X_VITALSNIBP);
                    if (vitalsnibp != null)
                    {
                        var nibp_rec = vitalsnibp.Elements(X_VITALS);
                        if (nibp_rec != null && nibp_rec.Count() > 0)
                        {
                            item.VitalsNibp = new VitalsRx_NibpRec[nibp_rec.Count()];

                            int index = 0;
                            foreach (XElement nibp_item in nibp_rec)
                            {
                                var nibp = new VitalsRx_NibpRec();

                                nibp.measureDateTime = DateTime.ParseExact(GetXmlValueString(nibp_item, X_TIMESTAMP), "yyyyMMddHHmmss", null);
                                nibp.SystolicValue = GetXmlValueInt(nibp_item,X_SYSTOLIC);
                                nibp.DiastolicValue = GetXmlValueInt(nibp_item, X_DIASTOLIC);
                                // NIBP heart rate is read from X_HR inside this group, distinct
                                // from the daily group's X_HR because each lookup is scoped to its
                                // own item element.
                                nibp.HeartRate = GetXmlValueInt(nibp_item, X_HR);

                                item.VitalsNibp[index] = nibp;
                                index += 1;
                            }
                        }
                    }

                    XElement vitalsdaily = rec.Element(X_VITALSDAILY);
                    if (vitalsdaily != null)
                    {
                        var daily_rec = vitalsdaily.Elements(X_VITALS);
                        if (daily_rec != null && daily_rec.Count() > 0)
                        {
                            item.VitalsDaily = new VitalsRx_DailyCheckRec[daily_rec.Count()];

                            int index = 0;
                            foreach (XElement daily_item in daily_rec)
                            {
                                var daily = new VitalsRx_DailyCheckRec();

                                daily.measureDateTime = DateTime.ParseExact(GetXmlValueString(daily_item, X_TIMESTAMP), "yyyyMMddHHmmss", null);
                                daily.HeartRate = GetXmlValueInt(daily_item, X_HR);
                                daily.SpO2 = GetXmlValueInt(daily_item, X_SPO2);
                                daily.PI = float.Parse(GetXmlValueString(daily_item, X_PI), CultureInfo.InvariantCulture);
                                // ECGData is allocated only when the element is present; otherwise
                                // the daily record keeps no ECG object, matching the writer's null
                                // check.
                                XElement ecgdata = daily_item.Element(X_ECGDATA);
                                if(ecgdata != null)
                                {
                                    daily.ECGData = new VitalsRx_ECGDataRec();
                                    daily.ECGData.HR = GetXmlValueInt(ecgdata, X_HR);
                                    // ST is the only ECG field parsed as a float, with the
                                    // invariant culture matching how it was written.
                                    daily.ECGData.ST = float.Parse(GetXmlValueString(ecgdata, X_ST), CultureInfo.InvariantCulture);
                                    daily.ECGData.QRS = GetXmlValueInt(ecgdata, X_QRS);
                                    daily.ECGData.PVCs = GetXmlValueInt(ecgdata, X_PVCS);
                                    daily.ECGData.QTc = GetXmlValueInt(ecgdata, X_QTC);
                                    daily.ECGData.QT = GetXmlValueInt(ecgdata, X_QT);
                                    daily.ECGData.ArrhythmiaResult = GetXmlValueInt(ecgdata, X_ARRHYTHMIARESULT);
                                    daily.ECGData.MeasureType = GetXmlValueInt(ecgdata, X_MEASURETYPE);
                                    daily.ECGData.FilteringMode = GetXmlValueInt(ecgdata, X_FILTERINGMODE);

                                    // The ?? "" lets Split run when the helper returns null.
                                    // RemoveEmptyEntries drops blank pieces, so "72,,75" gives
                                    // {72,75} and empty text gives a zero-length array. Any
                                    // non-numeric piece makes int.Parse throw.
                                    string heartRateArray = GetXmlValueString(ecgdata, X_HEARTRATES) ?? "";
                                    daily.ECGData.HeartRates = Array.ConvertAll(heartRateArray.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), o => int.Parse(o));

                                    string ecgWaveArray = GetXmlValueString(ecgdata, X_ECGWAVEDATA) ?? "";
                                    // Each wave sample must fit a short (-32768 to 32767); a
                                    // larger value throws an overflow error and aborts the whole
                                    // read.
                                    daily.ECGData.ECGWaveData = Array.ConvertAll(ecgWaveArray.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), o => short.Parse(o));
                                }

                                item.VitalsDaily[index] = daily;
                                index += 1;
                            }
                        }
                    }

                    // A record is added only after all four groups have parsed, so the list never
                    // holds a half-filled user entry.
                    VitalsCollection.Add(item);
                }
            }
        }
        #endregion //XML
        #endregion // == public methods ============================
    }
}
