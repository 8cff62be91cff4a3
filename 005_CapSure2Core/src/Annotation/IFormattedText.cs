/*
 * Font settings that an annotation text object exposes for reading and changing: family, size,
 * brush, style and weight, each as a WPF media type.
 */
using System.Windows.Media;

namespace CapSure2.Core.Annotation
{
    public interface IFormattedText
    {
        FontFamily FontFamily
        {
            get;
            set;
        }

        double FontSize
        {
            get;
            set;
        }

        Brush FontBrush
        {
            get;
            set;
        }

        System.Windows.FontStyle FontStyle
        {
            get;
            set;
        }

        System.Windows.FontWeight FontWeight
        {
            get;
            set;
        }

    }
}
