/*
 * Contract for an annotation layer exposing its drawing canvas, name label text and font size.
 */
using System.Windows.Controls;

namespace CapSure2.Core.Annotation
{
    public interface IAnnotation
    {
        Canvas AnnotationCanvas { get; }

        string NameLabelText { get; set; }

        void SetFontSize(double size);

        void SaveSettings();
    }
}
