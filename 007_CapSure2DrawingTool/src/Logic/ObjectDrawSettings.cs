using System;
using System.Windows;
using System.Windows.Media;
using CapSure2.DrawingTool.Draw;

namespace CapSure2.DrawingTool.Logic
{
    /// <summary>
    /// Clase que especifica opciones de dibujo de objetos
    /// </summary>
    public class ObjectDrawSettings : DependencyObject
    {
        /// <summary>
        /// Opciones de dibujo de formas
        /// </summary>
        public ShapesSettings ShapeSettings { get; set; }      

        /// <summary>
        /// Opciones de la fuente para las etiquetas de texto
        /// </summary>
        public FontSettings LabelsFontSettings { get; set; }

        /// <summary>
        /// Texto dinámico, que se envía como parámetro a acciones y se actualiza en forma periódica
        /// </summary>
        public String DynamicText {
            // The registered default is an empty string, so the factory copies "" into a new text
            // box until this is set.
            get { return (string)GetValue(DynamicTextProperty); }
            set { SetValue(DynamicTextProperty, value); }
        }
        
        /// <summary>
        /// Propiedad de dependencia para DynamicText
        /// </summary>
        public static readonly DependencyProperty DynamicTextProperty =
            DependencyProperty.Register("DynamicText", typeof(string), typeof(ObjectDrawSettings),
            new UIPropertyMetadata(""));
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectDrawSettings()
        {
            // Both nested objects must exist before the next two lines, which write into
            // ShapeSettings.
            ShapeSettings = new ShapesSettings();
            LabelsFontSettings = new FontSettings();
            // White repeats the registered default. A thickness of 5 overrides the registered
            // default of 2, so shapes styled from this class start at 5 while a bare
            // ShapesSettings reads 2.
            ShapeSettings.Foreground = Brushes.White;
            ShapeSettings.PenThickness = 5;
        }

        /// <summary>
        /// Especifica el color del lapiz en los objetos graficados
        /// </summary>
        /// <param name="brsh">color</param>
        public void SetAllPathBrush(Brush brsh)
        {
            // This replaces only the stored brush. Objects the factory already built keep the
            // brush they were given, because the factory assigns the value once at creation.
            ShapeSettings.Foreground = brsh;
        }

        /// <summary>
        /// Función para enviar texto a bloques de dibujo para mostrar o actualizar, ver delegado
        /// </summary>
        public Draw.SendDynamicText SendDynamicTextFunction { get; set; }

        /// <summary>
        /// Opciones de la fuente de fuentes
        /// </summary>
        public class FontSettings : DependencyObject
        {
            /// <summary>
            /// Fuente de la fuente
            /// </summary>
            public FontFamily FontFamily
            {
                // The Arial default is created once at registration and shared by every
                // FontSettings that leaves FontFamily unset.
                get { return (FontFamily)GetValue(FontFamilyProperty); }
                set { SetValue(FontFamilyProperty, value); }
            }
            /// <summary>
            /// Propiedad de dependencia para FontFamily
            /// </summary>
            public static readonly DependencyProperty FontFamilyProperty =
                DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(FontSettings),
                new UIPropertyMetadata(new FontFamily("Arial")));


            /// <summary>
            /// Estilo de la fuente
            /// </summary>
            public FontStyle FontStyle
            {
                get { return (FontStyle)GetValue(FontStyleProperty); }
                set { SetValue(FontStyleProperty, value); }
            }

            /// <summary>
            /// Propiedad de dependencia para FontStyle
            /// </summary>
            public static readonly DependencyProperty FontStyleProperty =
                DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(FontSettings),
                new UIPropertyMetadata(FontStyles.Normal));


            /// <summary>
            /// Tamaño del texto
            /// </summary>
            public double FontSize
            {
                // The default is registered as (double)24 because WPF checks the default's type
                // against the property type. A plain int literal would fail at registration.
                // PenThickness's (double)2 follows the same rule.
                get { return (double)GetValue(FontSizeProperty); }
                set { SetValue(FontSizeProperty, value); }
            }

            /// <summary>
            /// Propiedad de dependencia para FontSize
            /// </summary>
            public static readonly DependencyProperty FontSizeProperty =
                DependencyProperty.Register("FontSize", typeof(double), typeof(FontSettings),
                new UIPropertyMetadata((double)24));


            /// <summary>
            /// Peso de la fuente
            /// </summary>
            public FontWeight FontWeight
            {
                get { return (FontWeight)GetValue(FontWeightProperty); }
                set { SetValue(FontWeightProperty, value); }
            }

            /// <summary>
            /// Propiedad de dependencia para FontWeight
            /// </summary>
            public static readonly DependencyProperty FontWeightProperty =
                DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(FontSettings),
                new UIPropertyMetadata(FontWeights.Normal));
        }

        /// <summary>
        /// Opciones de dibujo de formas
        /// </summary>
        public class ShapesSettings : DependencyObject
        {
            /// <summary>
            /// Grosor del trazo al dibujar el objeto
            /// </summary>
            public double PenThickness
            {
                // The registered default is 2, but ObjectDrawSettings sets 5 in its constructor.
                get { return (double)GetValue(PenThicknessProperty); }
                set { SetValue(PenThicknessProperty, value); }
            }

            /// <summary>
            /// Propiedad de dependencia para PenThickness
            /// </summary>
            public static readonly DependencyProperty PenThicknessProperty =
                DependencyProperty.Register("PenThickness", typeof(double), typeof(ShapesSettings),
                new UIPropertyMetadata((double)2));

            /// <summary>
            /// Color del trazo al dibujar el objeto
            /// </summary>
            public Brush Foreground
            {
                // Brushes.White is a frozen shared brush, so it cannot be changed in place. Assign
                // a new brush to change the colour.
                get { return (Brush)GetValue(ForegroundProperty); }
                set { SetValue(ForegroundProperty, value); }
            }

            /// <summary>
            /// Propiedad de dependencia para Foreground
            /// </summary>
            public static readonly DependencyProperty ForegroundProperty =
                DependencyProperty.Register("Foreground", typeof(Brush), typeof(ShapesSettings),
                new UIPropertyMetadata( Brushes.White));
        }

    }

}
