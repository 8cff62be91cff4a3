/*
 * Contract for objects that carry a measure unit and two calibration factors, all readable and
 * writable.
 */
namespace CapSure2.DrawingTool.Interfaces
{
    using CapSure2.DrawingTool.Logic;

    public interface ICalibrable
    {
        MeasureUnitDescription MeasureUnit { get; set; }
        double CalibrationFactor1 { get; set; }
        double CalibrationFactor2 { get; set; }
    }
}
