using System.Collections.ObjectModel;
using System.Windows;
using CapSure2.Core.Annotation.Abstract;
using CapSure2.DrawingTool.Abstract;

namespace CapSure2.DrawingTool.Logic
{
    /// <summary>
    /// Clase que define las opciones de entorno del módulo de diseño (maestra)
    /// </summary>
    public class DrawingToolSettings : DependencyObject
    {
        /// <summary>
        /// Opciones de dibujo de objetos
        /// </summary>
        public ObjectDrawSettings CurrentObjectSettings { get; set; }

        /// <summary>
        /// Opciones de dibujo de formas de área
        /// </summary>
        public AreaShapeSettings AreaShapeSettings { get; set; }

        /// <summary>
        /// Herramienta seleccionada actualmente
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public objType CurrentTool
        {
            // The tool is a dependency property so it can be bound. Its registered default is
            // None, and for None the factory returns no object.
            get { return (objType)GetValue(CurrentToolProperty); }
            set { SetValue(CurrentToolProperty, value); }
        }
        /// <summary>
        /// Identificador de herramienta seleccionada actualmente
        /// </summary>
        public static readonly DependencyProperty CurrentToolProperty =
            DependencyProperty.Register("CurrentTool", typeof(objType), typeof(DrawingToolSettings),
            new UIPropertyMetadata( objType.None));

        /// <summary>
        /// Opciones de fuente para etiquetas estáticas
        /// </summary>
        public ObjectDrawSettings.FontSettings StaticLabelsFontSettings { get; set; }

        /// <summary>
        /// Determina si se muestra un título en el lienzo de dibujo
        /// </summary>
        public bool ShowTitle { get; set; }

        /// <summary>
        /// Texto del título en el lienzo de dibujo
        /// </summary>
        public string TitleText { get; set; }

        /// <summary>
        /// Posición del título en el lienzo de dibujo
        /// </summary>
        public TextPosition TitlePostition { get; set; }

        /// <summary>
        /// Determina si se muestra la fecha del sistema en el lienzo de dibujo
        /// </summary>
        public bool ShowDate { get; set; }

        /// <summary>
        /// Posición de la fecha del sistema en el lienzo de dibujo
        /// </summary>
        public TextPosition DatePostition { get; set; }

        /// <summary>
        /// Determina si se cursor se muestra como guía con colores contrastantes
        /// </summary>
        public bool ShowCursorGuide
        {
            // Dependency property so it can be bound. Its registered default is false, so the
            // contrasting cursor guide is off until it is set.
            get { return (bool)GetValue(ShowCursorGuideProperty); }
            set { SetValue(ShowCursorGuideProperty, value); }
        }

        /// <summary>
        /// Identificador que determina si se cursor se muestra como guía con colores contrastantes
        /// </summary>
        public static readonly DependencyProperty ShowCursorGuideProperty =
            DependencyProperty.Register("ShowCursorGuide", typeof(bool), typeof(DrawingToolSettings),
            new UIPropertyMetadata( false));

        /// <summary>
        /// Lista de calibradores de planos
        /// </summary>
        public ObservableCollection<Calibration> Calibrations { get; set; }

        /// <summary>
        /// Indice del calibrador para calcular las dimensiones de objetos graficados
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DrawingToolSettings()
        {
            // Every nested settings object is created here, so none starts null. The factory reads
            // CurrentObjectSettings and AreaShapeSettings without any null check.
            CurrentObjectSettings = new ObjectDrawSettings();
            AreaShapeSettings = new AreaShapeSettings();
            CurrentTool = objType.None; 
            StaticLabelsFontSettings = new ObjectDrawSettings.FontSettings();
            Calibrations = new ObservableCollection<Calibration>();
            // -1 means no calibration is selected. Calibrations starts empty, so this index must
            // be checked against its count before use.
            SelectedIndex = -1;
            ShowTitle = false;
            // The title text starts empty rather than null, and title and date are both hidden
            // with no position.
            TitleText = "";
            TitlePostition = TextPosition.None;
            ShowDate = false;
            DatePostition = TextPosition.None;
        }
    }
}
