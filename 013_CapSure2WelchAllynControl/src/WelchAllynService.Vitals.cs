using System;
using System.Net.Sockets;
using GM_WAMessage;

namespace CapSure2.WelchAllynControl
{
	/// <summary>
	/// The other part of WelchAllynService: the vital signs group request that the worker thread
	/// sends when VitalSignsData is read, and the display and report strings built from the
	/// blood pressure, temperature and SpO2 replies the vitals panel asks for.
	/// </summary>
	internal partial class WelchAllynService
	{
		private void GetVitalSignsData()
		{
			// HandleSocketCommunications stores the reply as the vital signs group string.
			SendAsyncCommand(GM_WA_Command.GetVitalSignsGroupDataReq);
		}

		private string GetVitalSignsGroupData(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			CapSure2.Core.Dicom.Interfaces.IDicomPatient panel = _vitalsPanel;
			// The panel holds which vitals come from the device: without it nothing is shown.
			if (panel == null)
			{
				return "";
			}
			// Locked values are not read again: the last string stays, marked as locked.
			if (panel.AreVitalsValuesLocked())
			{
				string last = GetVitalSignsGroupDataStr();
				return last.EndsWith(LOCK_VITALS_STRING) ? last : last + LOCK_VITALS_STRING;
			}

			string vitals = "";
			if (panel.GetBPFromDeviceChecked())
			{
				GM_WAMessage.BloodPressureDataResp bp = GetBloodPressureRespRecord(ref inStream, ref serverStream);
				if (bp != null && bp.GetStatusResult() == GM_WAStatusResult.Success)
				{
					vitals += "Blood Pressure: " + bp.GetSystolicInmmHg() + "/" + bp.GetDiastolicInmmHg() + " mmHg\n";
				}
			}
			else
			{
				vitals += panel.GetBPManualEnteredData();
			}

			if (panel.GetTempFromDeviceChecked())
			{
				GM_WAMessage.TemperatureDataResp temp = GetTemperatureRespRecord(ref inStream, ref serverStream);
				if (temp != null && temp.GetStatusResult() == GM_WAStatusResult.Success)
				{
					bool fahrenheit = panel.GetTempInFahrenheitChecked();
					float value = fahrenheit ? temp.GetTemperatureFahrenheit() : temp.GetTemperatureCelsius();
					vitals += "Temperature: " + value.ToString("0.0") + " " + degreeSym + (fahrenheit ? "F" : "C") + "\n";
				}
			}
			else
			{
				vitals += panel.GetTempManualEnteredData();
			}

			// SpO2 and the pulse rate come from the same SpO2 reply.
			GM_WAMessage.SpO2DataResp spo2 = null;
			if (panel.GetSpO2FromDeviceChecked() || panel.GetPulseFromDeviceChecked())
			{
				spo2 = GetSpO2DataRespRecord(ref inStream, ref serverStream);
				if (spo2 != null && spo2.GetStatusResult() != GM_WAStatusResult.Success)
				{
					spo2 = null;
				}
			}
			if (!panel.GetSpO2FromDeviceChecked())
			{
				vitals += panel.GetSpO2ManualEnteredData();
			}
			else if (spo2 != null)
			{
				vitals += "SpO2: " + spo2.Sat + "%\n";
			}
			if (!panel.GetPulseFromDeviceChecked())
			{
				vitals += panel.GetPulseRateManualEnteredData();
			}
			else if (spo2 != null)
			{
				vitals += "Pulse Rate: " + spo2.HR + "\n";
			}

			// The report keeps the lines with the "\n\r" breaks of the Dicom report template.
			SetVitalSignsReportDataStr(vitals.TrimEnd('\n').Replace("\n", "\n\r"));
			return panel.ShowVitalSigns() ? vitals : "";
		}
	}
}
