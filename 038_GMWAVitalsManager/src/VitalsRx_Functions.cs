using System;
using InTheHand.Net.Bluetooth;
using ZalsaNex;

namespace GM_WAVitalsManager
{
    /// <summary>
    /// The VitalsRx Bluetooth device, as VitalsManager drives it. Its records are parsed by
    /// VitalsRxData; the device's own Bluetooth link and commands are not in this tree, so the
    /// link requests are only logged. Without a Bluetooth radio m_bBtAvailable is false and
    /// VitalsManager drops this object.
    /// </summary>
    internal class VitalsRx_Functions
    {
        public bool m_bBtAvailable = false;

        Action<string> _logMethod;
        VitalsDevices _deviceType;
        ApplicationEndpoint _callingEndpoint;
        EC_Connection _EC_Connection;

        public VitalsRx_Functions(Action<string> logMethod, VitalsDevices dev, ApplicationEndpoint callingEP, EC_Connection ec)
        {
            _logMethod = logMethod;
            _deviceType = dev;
            _callingEndpoint = callingEP;
            _EC_Connection = ec;

            m_bBtAvailable = BluetoothRadio.PrimaryRadio != null;
            if (!m_bBtAvailable)
            {
                Log("VitalsRx - Bluetooth Not Available");
            }
        }

        void Log(string message)
        {
            if (_logMethod != null)
                _logMethod(message);
        }

        /// <summary>
        /// Drops every record read from the device.
        /// </summary>
        public void ResetAll()
        {
            VitalsRxData.UserData.ResetUserList();
            VitalsRxData.SpO2Data.ResetSpO2DataList();
            VitalsRxData.TemperatureData.ResetTemperatureDataList();
            VitalsRxData.SleepData.ResetSleepDataList();
            VitalsRxData.DailyCheckData.ResetDailyCheckDataList();
        }

        public void StartDiscovery()
        {
            Log("VitalsRx - discovery requested for " + _callingEndpoint + ": the VitalsRx link is not in this build");
        }

        public void ConnectToVitalsRx(string devAddress)
        {
            Log("VitalsRx - connect requested to " + devAddress + ": the VitalsRx link is not in this build");
        }

        public void BTDisconnect()
        {
            Log("VitalsRx - disconnect requested: the VitalsRx link is not in this build");
        }

        public void ReadVitalsRxData(string userList, string type)
        {
            Log("VitalsRx - data requested for users " + userList + " (" + type + "): the VitalsRx link is not in this build");
        }
    }
}
