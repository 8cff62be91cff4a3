/*
 * Builds this response from caller-supplied collections whose element types are only known at run
 * time: it copies the endpoints and status, then maps each user's vitals and sleep records onto
 * the VitalsRx_* record types. Each source object is read through dynamic member access, so any
 * shape works as long as it has matching member names. Every level of the conversion is wrapped in
 * try/catch, so a record that cannot be read becomes a null entry rather than aborting the whole
 * Init.
 */
using System;
using System.Collections.Generic;


namespace ZalsaNex
{
    public partial class VitalsRxGetDataForUserResp : BaseMessage<VitalsRxGetDataForUserResp>
    {
        /// <summary>
        /// Only T and M can be inferred from the list arguments, so callers must name all eight
        /// type arguments: U, V, W and X are the element types of a user's SpO2, temperature,
        /// blood-pressure and daily-check arrays, and N and O are those of the sleep sessions and
        /// their SpO2 samples.
        /// </summary>
        public void Init<T, U, V, W, X, M, N, O>(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,
            List<T> vitalsCol, List<M> sleepCol)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;

            // vitalsCol is used outside any try, so a null list throws here. The result keeps the
            // same length and order as vitalsCol, with null wherever a user entry failed.
            this.VitalsCollection = vitalsCol.ConvertAll(x =>
            {
                try
                {
                    // Members are bound at run time, so a missing or wrongly typed member throws
                    // at that point and lands in the matching catch.
                    dynamic v = x;
                    return new VitalsRx_UserVitalsRec
                    {
                        UserId = v.UserId,
                        VitalsSpO2 = Array.ConvertAll<U, VitalsRx_SpO2Rec>((v.VitalsSpO2 as U[]) ?? new U[0], o =>
                        {
                            try
                            {
                                dynamic r = o;
                                return new VitalsRx_SpO2Rec { measureDateTime = r.measureDateTime, SpO2Value = r.SpO2Value, PulseRate = r.PulseRate, PI = r.PI };
                            }
                            catch
                            {
                                // A failed SpO2 record leaves a null slot at its index, so
                                // consumers of these arrays must tolerate null elements.
                                return null;
                            }
                        }),
                        VitalsTemp = Array.ConvertAll<V, VitalsRx_TemperatureRec>((v.VitalsTemp as V[]) ?? new V[0], o =>
                        {
                            try
                            {
                                dynamic r = o;
                                return new VitalsRx_TemperatureRec { measureDateTime = r.measureDateTime, TempValue_C = r.TempValue_C, TempValue_F = r.TempValue_F };
                            }
                            catch
                            {
                                return null;
                            }
                        }),
                        VitalsNibp = Array.ConvertAll<W, VitalsRx_NibpRec>((v.VitalsNibp as W[]) ?? new W[0], o =>
                        {
                            try
                            {
                                dynamic r = o;
                                return new VitalsRx_NibpRec { measureDateTime = r.measureDateTime, SystolicValue = r.SystolicValue, DiastolicValue = r.DiastolicValue, HeartRate = r.HeartRate };
                            }
                            catch
                            {
                                return null;
                            }
                        }),
                        VitalsDaily = Array.ConvertAll<X, VitalsRx_DailyCheckRec>((v.VitalsDaily as X[]) ?? new X[0], o =>
                        {
                            try
                            {
                                dynamic r = o;
                                // A null or incomplete ECGData throws on the first nested read, so
                                // the whole daily-check record becomes null, not just its ECG
                                // part.
                                return new VitalsRx_DailyCheckRec { measureDateTime = r.measureDateTime, HeartRate = r.HeartRate, SpO2 = r.SpO2, PI = r.PI, ECGData = new VitalsRx_ECGDataRec { HR = r.ECGData.HR, ST = r.ECGData.ST, QRS = r.ECGData.QRS, PVCs = r.ECGData.PVCs, QTc = r.ECGData.QTc, QT = r.ECGData.QT, ArrhythmiaResult = r.ECGData.ArrhythmiaResult, MeasureType = r.ECGData.MeasureType, FilteringMode = r.ECGData.FilteringMode, HeartRates = r.ECGData.HeartRates, ECGWaveData = r.ECGData.ECGWaveData } };
                            }
                            catch
                            {
                                return null;
                            }
                        })
                    };
                }
                catch
                {
                    // Reached when UserId cannot be read or an array cast throws; that user
                    // becomes a single null entry in VitalsCollection.
                    return null;
                }
            });

            // Like vitalsCol, sleepCol must be non-null. The result is one entry per sleep user,
            // in order.
            this.SleepCollection = sleepCol.ConvertAll(x =>
            {
                try
                {
                    dynamic s = x;
                    // VitalsSleep has no empty-array fallback. If it is not an N[], ConvertAll
                    // receives null and throws, and the catch below turns the whole user entry
                    // into null.
                    return new VitalsRx_UserSleepRec
                    {
                        UserId = s.UserId,
                        VitalsSleep = Array.ConvertAll<N, VitalsRx_SleepRec>(s.VitalsSleep as N[], o =>
                        {
                            try
                            {
                                dynamic r = o;
                                return new VitalsRx_SleepRec
                                {
                                    measureDateTime = r.measureDateTime,
                                    TotalTime = r.TotalTime,
                                    TotalTimeLowO2 = r.TotalTimeLowO2,
                                    TotalNumberLowO2 = r.TotalNumberLowO2,
                                    LowestO2Value = r.LowestO2Value,
                                    AverageO2Value = r.AverageO2Value,
                                    SleepSpO2Data = Array.ConvertAll<O, VitalsRx_SleepSpO2Rec>((r.SleepSpO2Data as O[]) ?? new O[0], sp =>
                                    {
                                        // Samples are converted one by one, so one unreadable SpO2
                                        // sample becomes null without discarding its sleep
                                        // session.
                                        try
                                        {
                                            dynamic p = sp;
                                            return new VitalsRx_SleepSpO2Rec { measureDateTime = p.measureDateTime, SpO2Value = p.SpO2Value, PulseRateValue = p.PulseRateValue };
                                        }
                                        catch
                                        {
                                            return null;
                                        }
                                    })
                                };
                            }
                            catch
                            {
                                // A session whose summary fields or sample array cannot be read
                                // becomes a null entry in VitalsSleep.
                                return null;
                            }
                        })
                    };
                }
                catch
                {
                    return null;
                }
            });
        }
    }
}
