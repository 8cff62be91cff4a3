/*
 * Decodes raw byte records from a vitals device into typed records and keeps them in static lists,
 * one per record kind. Each nested class follows the same cycle: SetData decodes one record and
 * appends it, the getter hands back the live list, and Reset clears it. Multi-byte fields are read
 * with BitConverter, so they follow the host's byte order, and most records start with the
 * seven-byte date read by MeasurementDatetime. SleepSpO2Data keeps its list per instance instead
 * of statically, and ECG data is gathered in chunks by SetData, then decoded in one pass by
 * ParseECGDataFile.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace GM_WAVitalsManager
{
    public class VitalsRxData
    {
        /// <summary>
        /// Reads bytes 0-1 as a 16-bit year, then month, day, hour, minute and second from bytes
        /// 2-6; out-of-range values such as month 0 make the DateTime constructor throw.
        /// </summary>
        private static DateTime MeasurementDatetime(byte[] inBuffer)
        {
            int year = BitConverter.ToInt16(new byte[2] { inBuffer[0], inBuffer[1] }, 0);
            int month = (int)inBuffer[2];
            int day = (int)inBuffer[3];
            int hours = (int)inBuffer[4];
            int minutes = (int)inBuffer[5];
            int seconds = (int)inBuffer[6];
            DateTime measureDate = new DateTime(year, month, day, hours, minutes, seconds);
            return measureDate;
        }

        // UserRec has DOB field for date of birth
        // Return as DateTime
        private static DateTime ConvertDOB(byte[] inBuffer)
        {
            int year = BitConverter.ToInt16(new byte[2] { inBuffer[19], inBuffer[20] }, 0);
            int month = (int)inBuffer[21];
            int day = (int)inBuffer[22];
            DateTime dob = new DateTime(year, month, day);
            return dob;
        }

        /// <summary>
        /// Returns the read Users List
        /// </summary>
        /// 
        public class UserData
        {
            /// <summary>
            /// Shared by all callers and grows with every SetData until ResetUserList is called.
            /// </summary>
            private static List<UserRec> UsersList = new List<UserRec>();
            public class UserRec
            {
                public string name = "";
                public int gender = 99;
                public DateTime dob = DateTime.MinValue;
                public int userId = 0;
                public bool pacemaker = false;
                public bool SpO2Available = false;
                public bool TemperatureAvailable = false;
                public bool VitalsAvailable = false;
                public bool SleepAvailable = false;
            }
            /// <summary>
            /// Saves the data to UserList
            /// </summary>
            /// <param name="data"></param>
         public static void SetData(byte[] data)
            {
                UserRec userRecord = new UserRec();
                userRecord.dob = ConvertDOB(data);
                userRecord.userId = data[0];
                // Searches bytes 1-17 for a zero terminator. A zero at index 6 gives
                // GetString(data, 1, 5), so bytes 1-5. A zero at index 1 gives an empty name. No
                // zero in that range gives 17 bytes, 1-17.
                int nameEnd = Array.FindIndex(data, 1, 17, (byte x) => { return x == 0; });
                userRecord.name = System.Text.Encoding.UTF8.GetString(data, 1, (nameEnd < 0 ? 18 : nameEnd) - 1);
                userRecord.gender = data[18];
                // Any nonzero byte counts as true.
                userRecord.pacemaker = Convert.ToBoolean(data[27]);
                UsersList.Add(userRecord);
            }
            public static List<UserRec> GetUsersList()
            {
                // Returns the list itself, so a later Reset or SetData changes what the caller
                // holds.
                return UsersList;
            }
            public static void ResetUserList()
            {
                UsersList.Clear();
            }
        }

        public class SpO2Data
        {
            private static List<SpO2Rec> SpO2DataReadings = new List<SpO2Rec>();
            public class SpO2Rec
            {
                public DateTime measureDateTime = DateTime.MinValue;
                public int SpO2Value = 0;
                public int PulseRate = 0;
                public float PI = 0.0f;
            }
            /// <summary>
            /// Byte 7 is not read. Saturation and pulse rate are single unsigned bytes at 8 and 9.
            /// </summary>
            public static void SetData(byte[] data)
            {
                SpO2Rec spo2Record = new SpO2Rec();
                spo2Record.measureDateTime = MeasurementDatetime(data);
                spo2Record.SpO2Value = (int)data[8];
                spo2Record.PulseRate = (int)data[9];
                // PI is stored in tenths, so a raw byte of 25 becomes 2.5.
                spo2Record.PI = (float)(Convert.ToInt16(data[10]) / 10.0f);
                SpO2DataReadings.Add(spo2Record);
            }
            public static List<SpO2Rec> GetSpO2Data()
            {
                return SpO2DataReadings;
            }
            public static void ResetSpO2DataList()
            {
                SpO2DataReadings.Clear();
            }

        }

        public class TemperatureData
        {
            private static List<TemperatureRec> TempDataReadings = new List<TemperatureRec>();
            public class TemperatureRec
            {
                public DateTime measureDateTime = DateTime.MinValue;
                public float TempValue_C = 0.0f;
                public float TempValue_F = 0.0f;
            }
            public static void SetData(byte[] data)
            {
                TemperatureRec tempRecord = new TemperatureRec();
                tempRecord.measureDateTime = MeasurementDatetime(data);
                // Bytes 8-9 hold a signed value in tenths of a degree Celsius, so 100 becomes 10.0
                // °C.
                float tempInCelsius = BitConverter.ToInt16(new byte[2] { data[8], data[9] }, 0);
                tempRecord.TempValue_C = tempInCelsius / 10.0f;
                // Fahrenheit is floored to one decimal, not rounded. For 10.0 °C: 10.0 * 1.8 + 32
                // = 50.0, times 10 is 500, floored back to 50.0 °F.
                tempRecord.TempValue_F = (float)(Math.Floor((double)((tempRecord.TempValue_C * 1.8f + 32) * 10)) / 10);
                TempDataReadings.Add(tempRecord);
            }
            public static List<TemperatureRec> GetTemperatureData()
            {
                return TempDataReadings;
            }
            public static void ResetTemperatureDataList()
            {
                TempDataReadings.Clear();
            }
        }

        public class SleepData
        {
            private static List<SleepRec> SleepDataReadings = new List<SleepRec>();
            public class SleepRec
            {
                public DateTime measureDateTime = DateTime.MinValue;
                public int TotalTime = 0;
                public int TotalTimeLowO2 = 0;
                public int TotalNumberLowO2 = 0;
                public int LowestO2Value = 0;
                public int AverageO2Value = 0;
                /// <summary>
                /// Not filled by SetData, so it stays null unless set elsewhere.
                /// </summary>
                public SleepSpO2Data.SleepSpO2Rec[] SleepSpO2Data;
            }
            public static void SetData(byte[] data)
            {
                SleepRec sleepRecord = new SleepRec();
                sleepRecord.measureDateTime = MeasurementDatetime(data);
                // Total time is a 32-bit value in bytes 7-10. It starts right after the date, so
                // byte 7 here is data, not padding.
                byte[] totalTime = new byte[4] { data[7], data[8], data[9], data[10] };
                sleepRecord.TotalTime = BitConverter.ToInt32(totalTime, 0);
                byte[] totalTimeLowO2 = new byte[2] { data[11], data[12] };
                sleepRecord.TotalTimeLowO2 = BitConverter.ToInt16(totalTimeLowO2, 0);
                byte[] totalNumberLowO2 = new byte[2] { data[13], data[14] };
                sleepRecord.TotalNumberLowO2 = BitConverter.ToInt16(totalNumberLowO2, 0);
                sleepRecord.LowestO2Value = (int)data[15];
                sleepRecord.AverageO2Value = (int)data[16];
                SleepDataReadings.Add(sleepRecord);
            }
            public static List<SleepRec> GetSleepData()
            {
                return SleepDataReadings;
            }
            public static void ResetSleepDataList()
            {
                SleepDataReadings.Clear();
            }
        }

        public class SleepSpO2Data
        {
            /// <summary>
            /// Unlike the other readers, this list belongs to each instance, so separate
            /// SleepSpO2Data objects do not share readings.
            /// </summary>
            private List<SleepSpO2Rec> SleepSpO2DataReadings = new List<SleepSpO2Rec>();
            public class SleepSpO2Rec
            {
                public DateTime measureDateTime = DateTime.MinValue;
                public int SpO2Value = 0;
                public int PulseRateValue = 0;
            }
            /// <summary>
            /// Returns false for null input, fewer than 7 bytes, or a declared length (bytes 5-6)
            /// longer than the bytes after offset 7. No date is decoded, so each record keeps
            /// DateTime.MinValue.
            /// </summary>
            public bool SetData(byte[] data)
            {
                if (data != null && data.Length >= 7)
                {
                    // A negative length passes the range check below, so the loop adds nothing and
                    // the method still returns true.
                    int dataLenght = BitConverter.ToInt16(new byte[2] { data[5], data[6] }, 0);
                    if (dataLenght <= data.Length - 7)
                    {
                        // Reads pairs from offset 7: SpO2 at j, pulse rate at j + 1. A length of 4
                        // yields two records, from bytes 7-8 and 9-10.
                        for (int i = 0, j = 7; i < dataLenght; i += 2, j += 2)
                        {
                            if (j >= data.Length)
                                continue;
                            // Drops a trailing odd byte. With length 5 and 12 bytes in all, the
                            // third pair would start at 11 and need byte 12, so it is skipped.
                            if (j + 1 >= data.Length)
                                continue;
                            SleepSpO2Rec sleepSpo2Record = new SleepSpO2Rec();
                            sleepSpo2Record.SpO2Value = (int)data[j];
                            sleepSpo2Record.PulseRateValue = (int)data[j + 1];
                            SleepSpO2DataReadings.Add(sleepSpo2Record);
                        }
                        return true;
                    }
                }
                return false;
            }
            public List<SleepSpO2Rec> GetSleepSpO2Data()
            {
                return SleepSpO2DataReadings;
            }
            public void ResetSleepSpO2Readings()
            {
                SleepSpO2DataReadings.Clear();
            }
        }

        public class DailyCheckData
        {
            private static List<DailyCheckRec> DailyCheckDataReadings = new List<DailyCheckRec>();
            public class DailyCheckRec
            {
                public DateTime measureDateTime = DateTime.MinValue;
                public int HeartRate = 0;
                public int SpO2 = 0;
                public float PI = 0.0f;
                public ECGReadingData.ECGDataRec ECGData;
            }
            /// <summary>
            /// Heart rate is 16-bit at bytes 7-8 and byte 9 is not read. PI at byte 11 is in
            /// tenths, like SpO2Data. ECGData is left null here.
            /// </summary>
            public static void SetData(byte[] data)
            {
                DailyCheckRec dailyCheckRecord = new DailyCheckRec();
                dailyCheckRecord.measureDateTime = MeasurementDatetime(data);
                byte[] hr = new byte[2] { data[7], data[8] };
                dailyCheckRecord.HeartRate = BitConverter.ToInt16(hr, 0);
                dailyCheckRecord.SpO2 = (int)data[10];
                dailyCheckRecord.PI = (float)(Convert.ToInt16(data[11]) / 10.0f);
                DailyCheckDataReadings.Add(dailyCheckRecord);
            }
            public static List<DailyCheckRec> GetDailyCheckData()
            {
                return DailyCheckDataReadings;
            }
            public static void ResetDailyCheckDataList()
            {
                DailyCheckDataReadings.Clear();
            }

        }

        public class ECGReadingData
        {
            /// <summary>
            /// Holds the result of the last successful ParseECGDataFile. Before that it is an empty
            /// record whose HeartRates and ECGWaveData arrays are null.
            /// </summary>
            private static ECGDataRec ECGDataReadings = new ECGDataRec();
            /// <summary>
            /// Buffer that collects ECG payload chunks across SetData calls. It is emptied only
            /// after a successful parse.
            /// </summary>
            private static byte[] ECGDataFile = new byte[0];
            public class ECGDataRec
            {
                public int HR = 0;
                public float ST = 0.0f;
                public int QRS = 0;
                public int PVCs = 0;
                public int QTc = 0;
                public int QT = 0;
                public int ArrhythmiaResult = 0;
                public int MeasureType = 0;
                public int FilteringMode = 0;
                public int[] HeartRates;
                public short[] ECGWaveData;
            }
            /// <summary>
            /// Bytes 5-6 give the payload length, and the payload starting at byte 7 is appended to
            /// ECGDataFile. Chunks therefore have to arrive in order. A length that is negative or
            /// runs past the end throws InvalidDataException and appends nothing.
            /// </summary>
            public static void SetData(byte[] data)
            {
                if (data.Length < 7)
                    throw new InvalidDataException("ECG data record is too short.");
                int dataLenght = BitConverter.ToInt16(new byte[2] { data[5], data[6] }, 0);
                if (dataLenght < 0 || dataLenght > data.Length - 7)
                    throw new InvalidDataException("ECG data record length is out of range.");
                // Copies the old buffer and the new payload into a fresh array, so each call costs
                // the whole collected size.
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(ECGDataFile, 0, ECGDataFile.Length);
                    stream.Write(data, 7, dataLenght);
                    ECGDataFile = stream.ToArray();
                }
            }
            /// <summary>
            /// Expects at least a 21-byte header: bytes 2-5 give the wave length, followed by the
            /// vitals fields up to QT at 19-20. Heart-rate samples come next, and the wave samples
            /// take up the last WaveDataTotalLen bytes.
            /// </summary>
            public static void ParseECGDataFile()
            {
                ECGDataRec dataRecord = new ECGDataRec();

                if (ECGDataFile.Length < 21)
                    throw new InvalidDataException("ECG data file is too short.");

                byte[] wafeDataLen = new byte[4] { ECGDataFile[2], ECGDataFile[3], ECGDataFile[4], ECGDataFile[5] };
                int WaveDataTotalLen = BitConverter.ToInt32(wafeDataLen, 0);
                // A failed check throws before anything is changed, so the buffer and the previous
                // result stay as they were.
                if (WaveDataTotalLen < 0 || WaveDataTotalLen > ECGDataFile.Length - 21)
                    throw new InvalidDataException("ECG wave data length is out of range.");

                byte[] heartRate = new byte[2] { ECGDataFile[6], ECGDataFile[7] };
                dataRecord.HR = BitConverter.ToInt16(heartRate, 0);

                byte[] st = new byte[2] { ECGDataFile[8], ECGDataFile[9] };
                // ST is stored in hundredths, so a raw -15 becomes -0.15.
                dataRecord.ST = BitConverter.ToInt16(st, 0) / 100.0f;

                byte[] qrs = new byte[2] { ECGDataFile[10], ECGDataFile[11] };
                dataRecord.QRS = BitConverter.ToInt16(qrs, 0);

                byte[] pvcs = new byte[2] { ECGDataFile[12], ECGDataFile[13] };
                dataRecord.PVCs = BitConverter.ToInt16(pvcs, 0);

                byte[] qtc = new byte[2] { ECGDataFile[14], ECGDataFile[15] };
                dataRecord.QTc = BitConverter.ToInt16(qtc, 0);

                dataRecord.ArrhythmiaResult = (int)ECGDataFile[16];
                dataRecord.MeasureType = (int)ECGDataFile[17];
                dataRecord.FilteringMode = (int)ECGDataFile[18];

                byte[] qt = new byte[2] { ECGDataFile[19], ECGDataFile[20] };
                dataRecord.QT = BitConverter.ToInt16(qt, 0);

                // Offset where the wave section starts. For a 121-byte buffer with a wave length
                // of 80, it is 41.
                int HeartRateDataLen = ECGDataFile.Length - WaveDataTotalLen;

                int UserDataLen = 21;
                // In that example, 41 - 21 = 20 bytes, giving 10 heart-rate values at offsets
                // 21-40.
                int HeartRateRecDataLen = HeartRateDataLen - UserDataLen;
                List<int> hRates = new List<int>();
                // Both loops read 16-bit pairs and stop before a lone trailing byte.
                for (int i = 0; i + 1 < HeartRateRecDataLen; i += 2)
                {
                    hRates.Add((int)BitConverter.ToInt16(ECGDataFile.Skip(UserDataLen + i).Take(2).ToArray(), 0));
                }
                dataRecord.HeartRates = hRates.ToArray();

                List<short> ECG = new List<short>();
                // In the example, this gives 40 wave samples from offsets 41-120.
                for (int i = 0; i + 1 < WaveDataTotalLen; i += 2)
                {
                    ECG.Add(BitConverter.ToInt16(ECGDataFile.Skip(HeartRateDataLen + i).Take(2).ToArray(), 0));
                }
                dataRecord.ECGWaveData = ECG.ToArray();

                ECGDataReadings = dataRecord;
                // Clearing the buffer starts the next recording from empty; any SetData calls made
                // after this begin a new file.
                ECGDataFile = new byte[0];
            }
            public static ECGDataRec GetECGReadingData()
            {
                return ECGDataReadings;
            }
        }
    }
}
