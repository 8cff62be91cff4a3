/*
 * Contract for the drawing tool: setting and reading font, pen and colour information, putting
 * text on the active dynamic text object, erasing all drawn objects and getting the calibration
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CapSure2.Core.UserInterface
{
    public interface IDrawingTool
    {
        bool SetTextOnActiveDynamicTextObject( string text );

        void SetDrawingInformation(FontFamily fontFamily,
            FontStyle fontStyle,
            FontWeight fontWeight,
            double fontSize,
            double penThickness,
            SolidColorBrush foreground,
            string dynamicText);

        /// <summary>
        /// Implementers must assign all seven out values, with the same order and meaning as in
        /// SetDrawingInformation.
        /// </summary>
        void GetDrawingInformation(out FontFamily fontFamily,
            out FontStyle fontStyle,
            out FontWeight fontWeight,
            out double fontSize,
            out double penThickness,
            out SolidColorBrush foreground,
            out string dynamicText);

        void EraseAllDrawingObjects();

        Window GetCalibrationWindow();
    }
}
