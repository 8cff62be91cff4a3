/*
 * Calibration values with a unit name, raising change notifications through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace CapSure2.Core.Calibration
{
	public interface ICalibration : INotifyPropertyChanged
	{
		string MeasureUnit { get; }
		double CalibrationFactor1 { get; }
		double CalibrationFactor2 { get; }
	}
}
