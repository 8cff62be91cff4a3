/*
 * Length units plus Pixel; calibration files store these member names and parse them back ignoring
 * case.
 */
namespace CapSure2.DrawingTool.Logic
{
    public enum MeasureUnit
    {
        Nanometer,
        Micrometer,
        Millimeter,
        Centimeter,
        Decimeter,
        Meter,
        Kilometer,
        Thousandth,
        Inch,
        Feet,
        Yard,
        Mile,
        AstronomicalUnit,
        LightYear,
        Pixel
    }
}
