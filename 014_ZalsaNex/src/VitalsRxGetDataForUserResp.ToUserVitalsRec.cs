/*
 * Builds a VitalsRx_UserVitalsRec from a source object of any type by reading its members through
 * dynamic binding. It copies the user id, then maps four arrays element by element into the
 * matching record types: SpO2, temperature, blood pressure, and daily checks with nested ECG data.
 * U, V, W and X are the element types of those source arrays. A failing element becomes null in
 * its array, and a failure outside the element copies makes the whole result null.
 */
using System;

namespace ZalsaNex
{
    public partial class VitalsRxGetDataForUserResp : BaseMessage<VitalsRxGetDataForUserResp>
    {
        private static VitalsRx_UserVitalsRec ToUserVitalsRec<T, U, V, W, X>(T o1)
        {
            try
            {
                // Member lookups on a dynamic value bind at runtime, so a missing member or an
                // incompatible value throws here rather than failing to compile, and the catch
                // blocks absorb it.
                dynamic user = o1;
                VitalsRx_UserVitalsRec rec = new VitalsRx_UserVitalsRec();
                rec.UserId = user.UserId;
                // If the property is not a U[], the as-cast yields null and Array.ConvertAll
                // throws, so the outer catch returns null for the whole record rather than leaving
                // this one array empty.
                rec.VitalsSpO2 = Array.ConvertAll(user.VitalsSpO2 as U[], new Converter<U, VitalsRx_SpO2Rec>((U o2) =>
                {
                    try
                    {
                        dynamic src = o2;
                        VitalsRx_SpO2Rec spo2 = new VitalsRx_SpO2Rec();
                        spo2.measureDateTime = src.measureDateTime;
                        spo2.SpO2Value = src.SpO2Value;
                        spo2.PulseRate = src.PulseRate;
                        spo2.PI = src.PI;
                        return spo2;
                    }
                    catch
                    {
                        // Returning null keeps the output array the same length and order as the
                        // source, so a three-element source with a bad second entry gives [record,
                        // null, record].
                        return null;
                    }
                }));
                rec.VitalsTemp = Array.ConvertAll(user.VitalsTemp as V[], new Converter<V, VitalsRx_TemperatureRec>((V o3) =>
                {
                    try
                    {
                        dynamic src = o3;
                        VitalsRx_TemperatureRec temp = new VitalsRx_TemperatureRec();
                        temp.measureDateTime = src.measureDateTime;
                        temp.TempValue_C = src.TempValue_C;
                        temp.TempValue_F = src.TempValue_F;
                        return temp;
                    }
                    catch
                    {
                        return null;
                    }
                }));
                rec.VitalsNibp = Array.ConvertAll(user.VitalsNibp as W[], new Converter<W, VitalsRx_NibpRec>((W o2) =>
                {
                    try
                    {
                        dynamic src = o2;
                        VitalsRx_NibpRec nibp = new VitalsRx_NibpRec();
                        nibp.measureDateTime = src.measureDateTime;
                        nibp.SystolicValue = src.SystolicValue;
                        nibp.DiastolicValue = src.DiastolicValue;
                        nibp.HeartRate = src.HeartRate;
                        return nibp;
                    }
                    catch
                    {
                        return null;
                    }
                }));
                rec.VitalsDaily = Array.ConvertAll(user.VitalsDaily as X[], new Converter<X, VitalsRx_DailyCheckRec>((X o4) =>
                {
                    try
                    {
                        dynamic src = o4;
                        VitalsRx_DailyCheckRec daily = new VitalsRx_DailyCheckRec();
                        daily.measureDateTime = src.measureDateTime;
                        daily.HeartRate = src.HeartRate;
                        daily.SpO2 = src.SpO2;
                        daily.PI = src.PI;
                        VitalsRx_ECGDataRec ecg = new VitalsRx_ECGDataRec();
                        // A null ECGData makes this access throw, so the whole daily entry becomes
                        // null, not only its ECG part.
                        ecg.HR = src.ECGData.HR;
                        ecg.ST = src.ECGData.ST;
                        ecg.QRS = src.ECGData.QRS;
                        ecg.PVCs = src.ECGData.PVCs;
                        ecg.QTc = src.ECGData.QTc;
                        ecg.QT = src.ECGData.QT;
                        ecg.ArrhythmiaResult = src.ECGData.ArrhythmiaResult;
                        ecg.MeasureType = src.ECGData.MeasureType;
                        ecg.FilteringMode = src.ECGData.FilteringMode;
                        ecg.HeartRates = src.ECGData.HeartRates;
                        ecg.ECGWaveData = src.ECGData.ECGWaveData;
                        daily.ECGData = ecg;
                        return daily;
                    }
                    catch
                    {
                        return null;
                    }
                }));
                return rec;
            }
            catch
            {
                // An exception here discards any arrays already converted, so the caller receives
                // null rather than a partly filled record.
                return null;
            }
        }
    }
}
