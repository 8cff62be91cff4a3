/*
 * Height reading reply. The constructor presets the command id, unknown enums, centimetre display
 * units and zeros, and Init overwrites every field along with the status result. Three getters
 * derive millimetre, centimetre and inch values from the single stored HEIGHT integer.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class HeightDataResp:BaseMessage<HeightDataResp>
    {
        public MelreFen.HeightExtStatus ExtStatus;
        /// <summary>
        /// The getters treat this value as millimetres: it is returned unchanged or divided by 10
        /// or 25.4.
        /// </summary>
        public int HEIGHT;
        public MelreFen.HeightMethod Method;
        public MelreFen.HeightMode Mode;
        public MelreFen.HeightSource Source;
        public MelreFen.DataStatus Status;
        public System.DateTime STime;
        public MelreFen.HeightDisplayUnits DisplayUnits;
        public bool Enabled;
        public int HeightDefault;
        public bool ManualHeight;
        


        public HeightDataResp()
        {
            CommandId = GM_WA_Command.HeightDataRespCmd;
            ExtStatus = MelreFen.HeightExtStatus.HEIGHTEXTSTATUS_NONE;
            HEIGHT = 0;
            Method = MelreFen.HeightMethod.HEIGHTMETHOD_UNKNOWN;
            Mode = MelreFen.HeightMode.HEIGHTMODE_UNKNOWN;
            Source = MelreFen.HeightSource.HEIGHTSOURCE_UNKNOWN;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900,1,1);
            // DisplayUnits is only stored; none of the getters reads it.
            DisplayUnits = MelreFen.HeightDisplayUnits.UNITS_CENTIMETRES;
            Enabled = false;
            HeightDefault = 0;
            ManualHeight = false;
        
        }

        public void Init(
          GM_WAStatusResult statusResultId,
          MelreFen.HeightExtStatus extStatus,
          int height,
          MelreFen.HeightMethod method,
          MelreFen.HeightMode mode,
          MelreFen.HeightSource source,
          MelreFen.DataStatus status,
          System.DateTime stime,
          MelreFen.HeightDisplayUnits displayUnits,
          bool enabled,
          int heightDefault,
          bool manualHeight
            )
        {
            StatusResultId=statusResultId;
            this.ExtStatus = extStatus;
            this.HEIGHT = height;
            this.Method = method;
            this.Mode = mode;
            this.Source = source;
            this.Status = status;
            this.STime = stime;
            this.DisplayUnits = displayUnits;
            this.Enabled = enabled;
            this.HeightDefault = heightDefault;
            this.ManualHeight = manualHeight;            
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);         
        }

        public int GetHeightInMM()
        {
            return HEIGHT;
        }

        /// <summary>
        /// Math.Round without a mode rounds exact halves to the even integer: 1755 gives 175.5 and
        /// then 176, while 1745 gives 174.5 and then 174.
        /// </summary>
        public int GetHeightInCM()
        {
            double temp = HEIGHT / 10.0;
            temp = Math.Round(temp);
            return Convert.ToInt32(temp);
        }

        /// <summary>
        /// Example: 1800 / 25.4 is about 70.87, which rounds to 71 before Convert.ToInt32 narrows
        /// it to int.
        /// </summary>
        public int GetHeightInInches()
        {
            double temp = HEIGHT / 25.4;
            temp = Math.Round(temp);


            return Convert.ToInt32(temp);
             
        }

    }


   
}
