/*
 * Weight reading reply. The constructor presets unknown enums, a false Stabilization flag, zero
 * weight and pound display units, and Init overwrites all fields along with the status result.
 * Three getters derive grams, kilograms and pounds from the single WEIGHT integer.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class WeightDataResp:BaseMessage<WeightDataResp>
    {
      
        public MelreFen.WeightExtStatus ExtStatus;
        public MelreFen.WeightMethod Method;
        public MelreFen.WeightMode Mode;
        public MelreFen.WeightSource Source;
        public bool Stabilization;
        public MelreFen.DataStatus Status;
        public System.DateTime STime;   
        /// <summary>
        /// The getters treat this integer as grams: GetWeightInGrams returns it unchanged, and the
        /// other two scale it.
        /// </summary>
        public int WEIGHT;
        public MelreFen.WeightDisplayUnits DisplayUnits;
        public bool Enabled;
        public bool ManualWeight;
        public int WeightDefault;




        public WeightDataResp()
        {
            CommandId = GM_WA_Command.WeightDataRespCmd;
            ExtStatus = MelreFen.WeightExtStatus.WEIGHTEXTSTATUS_NONE;
            Method = MelreFen.WeightMethod.WEIGHTMETHOD_UNKNOWN;
            Mode = MelreFen.WeightMode.WEIGHTMODE_UNKNOWN;
            Source = MelreFen.WeightSource.WEIGHTSOURCE_UNKNOWN;
            Stabilization = false;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900,1,1);

            WEIGHT = 0;
            // DisplayUnits is only stored; none of the getters reads it.
            DisplayUnits = MelreFen.WeightDisplayUnits.UNITS_LBS;
            Enabled = false;
            ManualWeight = false;
            WeightDefault = 0;
        }

        public void Init(
          GM_WAStatusResult statusResultId,
          MelreFen.WeightExtStatus extStatus,
          MelreFen.WeightMethod method,
          MelreFen.WeightMode mode,
          MelreFen.WeightSource source,
          bool stabilization,
          MelreFen.DataStatus status,
          DateTime stime,
          int weight,
          MelreFen.WeightDisplayUnits displayUnits,
          bool enabled,
          bool manualWeight,
          int weightDefault
            )
        {
            StatusResultId=statusResultId;
          
            this.ExtStatus = extStatus;
            this.Method = method;
            this.Mode = mode;
            this.Source = source;
            this.Stabilization = stabilization;
            this.Status = status;
            this.STime = stime;

            this.WEIGHT = weight;
            this.DisplayUnits = displayUnits;
            this.Enabled = enabled;
            this.ManualWeight = manualWeight;
            this.WeightDefault = weightDefault;           
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);         
        }


        public int GetWeightInGrams()
        {           
                        
            return WEIGHT;
        }


        public double GetWeightInKG()
        {
            // Returns an unrounded double: 70500 gives about 70.5, subject to binary
            // floating-point error in the product.
            return WEIGHT * 0.001;

        }

        public int GetWeightInLbs()
        {
            // Example: 70000 times the factor is about 154.32, which rounds to 154. Math.Round
            // with no mode sends exact halves to the even integer, and the largest int weight
            // still fits after scaling.
            double gStolbs = WEIGHT * 0.00220462262;
            gStolbs = Math.Round(gStolbs);
            return Convert.ToInt32(gStolbs);      
        }

    

    }


   
}
