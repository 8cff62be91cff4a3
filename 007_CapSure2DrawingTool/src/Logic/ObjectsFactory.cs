/*
 * Builds a ready-to-draw object for a chosen tool type by wrapping base shapes (lines, rectangles,
 * ellipses, path measures, text boxes) in arrow, distance or size text decorators. It then copies
 * the pen and label font options from the shared DrawingToolSettings onto the result.
 * CreateCurrentObjectDraw just routes Settings.CurrentTool into CreateObjectDraw. The rightButton
 * flag picks the arrow end for pointer lines and is handed to the distance decorators for the
 * other line tools. Settings are read on each call, so a change there affects only objects created
 * afterwards.
 */
using CapSure2.Core.Annotation;
using CapSure2.Core.Annotation.Abstract;
using CapSure2.DrawingTool.Abstract;
using CapSure2.DrawingTool.Decorators;
using CapSure2.DrawingTool.Draw;

namespace CapSure2.DrawingTool.Logic
{
    /// <summary>
    /// Clase que crea los objetos de dibujo que están listos para agregar al lienzo
    /// </summary>
    public class ObjectsFactory
    {

        /// <summary>
        /// Type passed to the latest CreateObjectDraw call; it is overwritten on every call and
        /// stored as the created object's Tag.
        /// </summary>
        private objType currentType;
        /// <summary>
        /// Starts from a default DrawingToolSettings whose CurrentTool is None, so
        /// CreateCurrentObjectDraw returns null until a tool is chosen.
        /// </summary>
        private DrawingToolSettings settings = new DrawingToolSettings();

        /// <summary>
        /// Opciones de dibujo
        /// </summary>
        public DrawingToolSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// Crea una instancia del objeto seleccionado como herramienta en Settings.CurrentTool
        /// </summary>
        /// <param name="rightButton">Símbolo según comportamientos</param>
        /// <returns>Instancia del objeto generada</returns>
        public ObjectDraw CreateCurrentObjectDraw(bool rightButton)
        {
            return CreateObjectDraw( settings.CurrentTool, rightButton); 
        }

        /// <summary>
        /// Crea una instancia del objeto dado en el argumento tp
        /// </summary>
        /// <param name="tp">Herramienta del objeto que se instancia</param>
        /// <param name="rightButton">Símbolo según comportamientos</param>
        /// <returns>Instancia del objeto generada</returns>
        public ObjectDraw CreateObjectDraw(objType tp, bool rightButton)
        {
            ObjectDraw obj = null;

            currentType = tp;

            switch (currentType)
            {
            case objType.None:
                obj = null;
                break;
            case objType.PointerLineObject:

                // Right button places the arrow head at the start point; left button places it at
                // the end point.
                if (rightButton)
                {
                    obj = new ArrowDecorator(new LineObject(), ArrowDecoratorSettings.StartPoint);
                }
                else
                {
                    obj = new ArrowDecorator(new LineObject(), ArrowDecoratorSettings.EndPoint);
                }

                break;

            case objType.ArrowCappedLineObject:
                // Flags are combined with bitwise OR, so a single ArrowDecorator caps both ends,
                // and the distance text decorator wraps it.
                obj = new DistanceTextDecorator(new ArrowDecorator(new LineObject(), ArrowDecoratorSettings.StartPoint |
                      ArrowDecoratorSettings.EndPoint), rightButton);
                break;

            case objType.ExtensionCappedLineObject:
                obj = new DistanceTextDecorator(new ArrowDecorator(new LineObject(), ArrowDecoratorSettings.StartPoint |
                      ArrowDecoratorSettings.EndPoint | ArrowDecoratorSettings.AddDelimitationLines), rightButton);
                break;

            case objType.ExtensionCappedSpaceObject:
                // Adds the gap direction and gap line flags to the extension-capped set, and uses
                // the LineObject(false) constructor.
                obj = new DistanceTextDecorator(new ArrowDecorator(new LineObject(false), ArrowDecoratorSettings.StartPoint |
                    ArrowDecoratorSettings.EndPoint |
                    ArrowDecoratorSettings.GapDirection |
                    ArrowDecoratorSettings.AddDelimitationLines |
                    ArrowDecoratorSettings.AddGapLines), rightButton);
                break;

            case objType.RectangleObject:
                // StartPointIsCenter and PerfectShape are read from AreaShapeSettings at the
                // moment of creation.
                obj = new RectangleObject(settings.AreaShapeSettings.StartPointIsCenter, settings.AreaShapeSettings.PerfectShape);

                if (settings.AreaShapeSettings.ShowMeasurements)
                {
                    // The decorator replaces obj, so the styling below is applied to the decorator
                    // rather than the bare rectangle.
                    obj = new SizeTextDecorator(obj as SizeableObjectDraw);
                }

                break;

            case objType.EllipseObject:
                obj = new EllipseObject(settings.AreaShapeSettings.StartPointIsCenter, settings.AreaShapeSettings.PerfectShape);

                if (settings.AreaShapeSettings.ShowMeasurements)
                {
                    obj = new SizeTextDecorator(obj as SizeableObjectDraw);
                }

                break;

            case objType.DynamicText:
                // The text box is seeded with the current DynamicText and given the callback used
                // to push later text updates.
                obj = new TextBoxObject();
                (obj as TextBoxObject).Textbox.Text = settings.CurrentObjectSettings.DynamicText;
                (obj as TextBoxObject).SendDynamicTextFunction = settings.CurrentObjectSettings.SendDynamicTextFunction;
                break;

            case objType.PathMeasureObject:
                // Highlighting is switched off only for the path measurement tool.
                obj = new DistanceTextDecorator(new PathMeasureObject(ArrowDecoratorSettings.StartPoint | ArrowDecoratorSettings.EndPoint), rightButton);
                (obj as DistanceTextDecorator).HighLight = false;
                break;

            default:
                // Unhandled types return here and skip styling; the None case also yields null and
                // is skipped by the check below.
                return null;
            }
            
            // Styles the outermost object; the text path uses the foreground brush for both stroke
            // and fill.
            if (obj != null)
            {
                obj.Tag = currentType;
                obj.DrawPath.StrokeThickness = settings.CurrentObjectSettings.ShapeSettings.PenThickness;               
                obj.DrawPath.Stroke = settings.CurrentObjectSettings.ShapeSettings.Foreground;
                obj.TextPath.Stroke = settings.CurrentObjectSettings.ShapeSettings.Foreground;
                obj.TextPath.Fill = settings.CurrentObjectSettings.ShapeSettings.Foreground;
            }

            // Only objects implementing IFormattedText get label font options, with a font brush
            // matching the stroke colour.
            if (obj is IFormattedText)
            {
                IFormattedText tor = obj as IFormattedText;
                tor.FontBrush = settings.CurrentObjectSettings.ShapeSettings.Foreground;
                tor.FontFamily = settings.CurrentObjectSettings.LabelsFontSettings.FontFamily;
                tor.FontSize = settings.CurrentObjectSettings.LabelsFontSettings.FontSize;
                tor.FontStyle = settings.CurrentObjectSettings.LabelsFontSettings.FontStyle;
                tor.FontWeight = settings.CurrentObjectSettings.LabelsFontSettings.FontWeight;
            }
            
            // Can be null for None or unhandled types, so callers must check before adding it to
            // the canvas.
            return obj;
        }
    }
}
