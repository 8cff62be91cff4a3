/*
 * Caches each tick line and label geometry by position, so pan and zoom reuse existing geometry
 * instead of creating new objects. Each cached entry is built once and given a TranslateTransform
 * along the ruler axis. That transform is bound to Padding and Zoom through
 * PanZoomToPositionConverter, with the tick position as parameter. PanZoomRuler still refills the
 * groups on every relevant change, but cached entries come back unchanged. The caches are emptied
 * only when Unit, ScaleFactor, Distance or Origin change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System;
using CapSure2.Ruler.Converters;

namespace CapSure2.Ruler.Model
{
    public class OptimizedPanZoomRuler : PanZoomRuler
    {
        /// <summary>
        /// Label cache, keyed by the bit pattern of the position; entries stay until
        /// OnPropertyChanged clears them.
        /// </summary>
        private Dictionary<long, Geometry> textGeometries = new Dictionary<long, Geometry>();
        /// <summary>
        /// Tick cache; every entry is built at position 0 and moved only by its bound transform.
        /// </summary>
        private Dictionary<long, LineGeometry> linesGeometries = new Dictionary<long, LineGeometry>();

        public OptimizedPanZoomRuler(UIElement el, RulerType type)
            : base(el, type)
        {
        }


        protected override Geometry BuildText(double position)
        {
            // The key is taken from the exact position, so each distinct position has its own
            // cached geometry.
            long key = BitConverter.DoubleToInt64Bits(position);

            if (!textGeometries.ContainsKey(key))
            {
                // ConcreteRuler.BuildText fixes the label text at creation from Origin and
                // ScaleFactor, which is why changing either one clears the cache.
                textGeometries[key] = base.BuildText(position);
                TransformGroup t = null;

                // Wraps any existing transform in a group so the translation added below is
                // applied after it. For left and right rulers, this keeps the label's rotation
                // ahead of the shift.
                if (!(textGeometries[key].Transform is TransformGroup))
                {
                    t = new TransformGroup();
                    if (textGeometries[key].Transform != Transform.Identity)
                    {
                        t.Children.Add(textGeometries[key].Transform);
                    }
                    textGeometries[key].Transform = t;
                }

                TranslateTransform transT = new TranslateTransform();

                // Padding binding

                MultiBinding multiBinding = new MultiBinding();
                Binding paddingBinding = new Binding();
                paddingBinding.Source = this;
                paddingBinding.Path = new PropertyPath(PanZoomRuler.PaddingProperty);
                paddingBinding.Converter = new DoubleToDoubleConverter();
                paddingBinding.ConverterParameter = -1.0;
                multiBinding.Bindings.Add(paddingBinding);

                // Zoom binding

                Binding zoomBinding = new Binding();
                zoomBinding.Source = this;
                zoomBinding.Path = new PropertyPath(PanZoomRuler.ZoomProperty);

                multiBinding.Bindings.Add(zoomBinding);

                // Position converter
                multiBinding.ConverterParameter = position;
                multiBinding.Converter = new PanZoomToPositionConverter();

                // Sets binding
                if (RulerPosition == RulerType.Top || RulerPosition == RulerType.Bottom)
                {
                    BindingOperations.SetBinding(transT, TranslateTransform.XProperty, multiBinding);
                }
                else
                {
                    BindingOperations.SetBinding(transT, TranslateTransform.YProperty, multiBinding);
                }

                // Adds to group
                (textGeometries[key].Transform as TransformGroup).Children.Add(transT);
            }

            return textGeometries[key];
        }

        protected override LineGeometry BuildLine(double position, double lineLength)
        {
            long key = BitConverter.DoubleToInt64Bits(position);

            if (!linesGeometries.ContainsKey(key))
            {
                // The line is built at 0, not at position, so its place along the axis comes only
                // from the bound translation.
                linesGeometries[key] = base.BuildLine(0.0, lineLength);

                TransformGroup t = null;

                if (!(linesGeometries[key].Transform is TransformGroup))
                {
                    t = new TransformGroup();
                    if (linesGeometries[key].Transform != Transform.Identity)
                    {
                        t.Children.Add(linesGeometries[key].Transform);
                    }
                    linesGeometries[key].Transform = t;
                }

                TranslateTransform transT = new TranslateTransform();

                // Padding binding

                MultiBinding multiBinding = new MultiBinding();
                Binding paddingBinding = new Binding();
                paddingBinding.Source = this;
                paddingBinding.Path = new PropertyPath(PanZoomRuler.PaddingProperty);
                paddingBinding.Converter = new DoubleToDoubleConverter();
                paddingBinding.ConverterParameter = -1.0;
                multiBinding.Bindings.Add(paddingBinding);

                // Zoom binding

                Binding zoomBinding = new Binding();
                zoomBinding.Source = this;
                zoomBinding.Path = new PropertyPath(PanZoomRuler.ZoomProperty);

                multiBinding.Bindings.Add(zoomBinding);

                // Position converter
                multiBinding.ConverterParameter = position;
                multiBinding.Converter = new PanZoomToPositionConverter();

                // Sets binding
                if (RulerPosition == RulerType.Top || RulerPosition == RulerType.Bottom)
                {
                    BindingOperations.SetBinding(transT, TranslateTransform.XProperty, multiBinding);
                }
                else
                {
                    BindingOperations.SetBinding(transT, TranslateTransform.YProperty, multiBinding);
                }

                // Adds to group
                (linesGeometries[key].Transform as TransformGroup).Children.Add(transT);
            }

            return linesGeometries[key];
        }

        /// <summary>
        /// The caches are cleared before PanZoomRuler's handler rebuilds the groups, so the rebuild
        /// creates fresh entries. Zoom and Padding are not listed because the cached transforms
        /// already follow them. C# runs field initializers before base constructors, so both
        /// dictionaries exist when the ConcreteRuler constructor sets properties and reaches this
        /// method.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == ConcreteRuler.UnitProperty || e.Property == ConcreteRuler.ScaleFactorProperty || e.Property == ConcreteRuler.DistanceProperty || e.Property == ConcreteRuler.OriginProperty)
            {
                textGeometries.Clear();
                linesGeometries.Clear();
            }
            base.OnPropertyChanged(e);
        }
    }
}
