/*
 * Converts a source object of generic type M into a VitalsRx_UserSleepRec, reading its members
 * through dynamic binding and mapping its nested sleep and SpO2 arrays (element types N and O)
 * into their VitalsRx counterparts; a failure at any level yields null for that level.
 */
using System;

namespace ZalsaNex {
  public partial class VitalsRxGetDataForUserResp : BaseMessage<VitalsRxGetDataForUserResp> {

    #region Vitalsグラフデータ
    private static VitalsRx_UserSleepRec ToUserSleepRec<M, N, O>(M o1) {
      try {
        // Members are resolved at runtime, so a missing or mistyped member throws here and the
        // outer catch returns null.
        dynamic d1 = o1;
        return new VitalsRx_UserSleepRec() {
          UserId = d1.UserId,
          VitalsSleep = Array.ConvertAll(d1.VitalsSleep as N[], (Converter<N, VitalsRx_SleepRec>)((o2) => {
            // A failing sleep entry becomes a null array element and leaves its siblings intact.
            try {
              dynamic d2 = o2;
              return new VitalsRx_SleepRec() {
                measureDateTime = d2.measureDateTime,
                TotalTime = d2.TotalTime,
                TotalTimeLowO2 = d2.TotalTimeLowO2,
                TotalNumberLowO2 = d2.TotalNumberLowO2,
                LowestO2Value = d2.LowestO2Value,
                AverageO2Value = d2.AverageO2Value,
                SleepSpO2Data = Array.ConvertAll(d2.SleepSpO2Data as O[], (Converter<O, VitalsRx_SleepSpO2Rec>)((o3) => {
                  // SpO2 samples are isolated the same way, one null element per failure.
                  try {
                    dynamic d3 = o3;
                    return new VitalsRx_SleepSpO2Rec() {
                      measureDateTime = d3.measureDateTime,
                      SpO2Value = d3.SpO2Value,
                      PulseRateValue = d3.PulseRateValue
                    };
                  } catch { return null; }
                }))
              };
            } catch { return null; }
          }))
        };
      } catch { return null; }
    }
    #endregion
  }
}
