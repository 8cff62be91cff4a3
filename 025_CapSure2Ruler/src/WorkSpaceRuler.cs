/*
 * Attaches a top and a left ruler as adorners to a workspace and keeps them in step with that
 * workspace's view and calibration. BindRuler picks the element to adorn, creates the two rulers,
 * and, when the workspace supports pan and zoom, binds each ruler's zoom and padding to the main
 * area's scale and translate transforms. Changes to the IRuler properties raise PropertyChanged,
 * and the class handles its own event to apply them to the rulers. BindRuler must run before those
 * changes can reach the rulers. Calibration changes recompute the ruler scale factor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using CapSure2.Core;
using CapSure2.Core.Ruler;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.WorkSpace;
using CapSure2.Ruler.Model;
using System.Windows.Data;
using CapSure2.Ruler.Converters;
using CapSure2.Core.Calibration;

namespace CapSure2.Ruler
{
    public class WorkSpaceRuler : IRuler, INotifyPropertyChanged
    {
        /// <summary>
        /// Element the rulers adorn: the pan/zoom element when the workspace offers one, else the
        /// base work area.
        /// </summary>
        UIElement adornedElement;
        /// <summary>
        /// Both rulers stay null until BindRuler creates them.
        /// </summary>
        ConcreteRuler topRuler;
        ConcreteRuler leftRuler;

        bool visible;
        /// <summary>
        /// Fraction, 0.05 by default, copied as is to both rulers' RulerThickness only when the
        /// property changes.
        /// </summary>
        double rulerThicknessPercent;
        Point originPointPercent;
        private Canvas rulerSizeCanvas = new Canvas();
        private event PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkSpaceRuler()
        {
            visible = false;
            rulerThicknessPercent = 0.05;
            originPointPercent = new Point(0, 0);
            // Subscribing to its own event lets the IRuler setters reach the rulers through
            // RulerModule_PropertyChanged.
            this.PropertyChanged += new PropertyChangedEventHandler(this.RulerModule_PropertyChanged);
        }

        /// <summary>
        /// Any exception thrown while binding is caught and logged, which can leave the rulers
        /// unbound or only partly set up.
        /// </summary>
        public void BindRuler(IWorkSpace ws, ICore core)
        {
            try
            {
                IPanZoom pzi = ws.QueryInterface<IPanZoom>();
                ICalibration ci = ws.QueryInterface<ICalibration>();

                // The layer is looked up on the base work area first, and for pan/zoom workspaces
                // it falls back to the pan/zoom element's layer.
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(ws.BaseWorkArea);

                if (pzi != null)
                {
                    if (adornerLayer == null)
                        adornerLayer = AdornerLayer.GetAdornerLayer(pzi.PanZoom);
                    adornedElement = pzi.PanZoom;
                }
                else
                {
                    adornedElement = ws.BaseWorkArea;
                }
                if (adornedElement != null)
                {
                    if (pzi != null)
                    {
                        topRuler = new OptimizedPanZoomRuler(adornedElement, RulerType.Top);
                        leftRuler = new OptimizedPanZoomRuler(adornedElement, RulerType.Left);

                        // The main area transform is expected to be a TransformGroup holding at
                        // least one ScaleTransform and one TranslateTransform; First throws when
                        // none matches, and the catch below logs that.
                        TransformGroup tg = pzi.GetMainAreaTransform() as TransformGroup;

                        // Top ruler zoom follows horizontal scale (ScaleX) and left ruler zoom
                        // follows vertical scale (ScaleY), so each ruler tracks zoom on its own
                        // axis.
                        Binding scaleTransformBinding = new Binding();
                        scaleTransformBinding.Source = tg.Children.First((Transform tr) => { return tr is ScaleTransform; });
                        scaleTransformBinding.Path = new PropertyPath(ScaleTransform.ScaleXProperty);
                        topRuler.SetBinding(PanZoomRuler.ZoomProperty, scaleTransformBinding);

                        Binding scaleTransformBinding2 = new Binding();
                        scaleTransformBinding2.Source = tg.Children.First((Transform tr) => { return tr is ScaleTransform; });
                        scaleTransformBinding2.Path = new PropertyPath(ScaleTransform.ScaleYProperty);
                        leftRuler.SetBinding(PanZoomRuler.ZoomProperty, scaleTransformBinding2);

                        // Translate offsets reach the rulers' Padding through
                        // DoubleToDoubleConverter with parameter -1, X for the top ruler and Y for
                        // the left.
                        Binding scaleTransformBinding3 = new Binding();
                        scaleTransformBinding3.Source = tg.Children.First((Transform tr) => { return tr is TranslateTransform; });
                        scaleTransformBinding3.Path = new PropertyPath(TranslateTransform.XProperty);
                        scaleTransformBinding3.Converter = new DoubleToDoubleConverter();
                        scaleTransformBinding3.ConverterParameter = -1d;
                        topRuler.SetBinding(PanZoomRuler.PaddingProperty, scaleTransformBinding3);

                        Binding scaleTransformBinding4 = new Binding();
                        scaleTransformBinding4.Source = tg.Children.First((Transform tr) => { return tr is TranslateTransform; });
                        scaleTransformBinding4.Path = new PropertyPath(TranslateTransform.YProperty);
                        scaleTransformBinding4.Converter = new DoubleToDoubleConverter();
                        scaleTransformBinding4.ConverterParameter = -1d;

                        leftRuler.SetBinding(PanZoomRuler.PaddingProperty, scaleTransformBinding4);
                    }
                    else
                    {
                        topRuler = new ConcreteRuler(adornedElement, RulerType.Top);
                        leftRuler = new ConcreteRuler(adornedElement, RulerType.Left);
                    }

                    adornerLayer.Add(topRuler);
                    adornerLayer.Add(leftRuler);

                    // Applying the stored flag here means a Visible value set before binding still
                    // takes effect.
                    leftRuler.Visibility = topRuler.Visibility = visible ? Visibility.Visible : Visibility.Collapsed; //Hide by default until method is called
                    BindOriginPoint();
                    BindRulerSize();

                    // Scale factor is CalibrationFactor2 / CalibrationFactor1; for example,
                    // factors 2 and 5 give 2.5.
                    if (ci != null)
                    {
                        topRuler.ScaleFactor = ci.CalibrationFactor2 / ci.CalibrationFactor1;
                        leftRuler.ScaleFactor = ci.CalibrationFactor2 / ci.CalibrationFactor1;
                        ci.PropertyChanged += new PropertyChangedEventHandler(calibration_PropertyChanged);
                    }
                }
            }
            catch (Exception ex)
            {
                // The logger may be absent, so the failure is then dropped silently.
                if (RulerModule.C2Logger != null)
                    RulerModule.C2Logger.Fatal("Cannot Load Ruler", ex);
            }
        }

        /// <summary>
        /// Explicit interface implementation: these properties are reachable only through an IRuler
        /// reference.
        /// </summary>
        bool IRuler.Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                // The event is raised directly, with no null check.
                propertyChanged(this, new PropertyChangedEventArgs("Visible"));
            }
        }

        Point IRuler.OriginPointPercent
        {
            get
            {
                return originPointPercent;
            }
            set
            {
                originPointPercent = value;
                propertyChanged(this, new PropertyChangedEventArgs("OriginPointPercent"));
            }
        }

        double IRuler.RulerThicknessPercent
        {
            get
            {
                return rulerThicknessPercent;
            }

            set
            {
                rulerThicknessPercent = value;
                propertyChanged(this, new PropertyChangedEventArgs("RulerThicknessPercent"));
            }
        }

        /// <summary>
        /// Custom accessors update the private delegate without locks: each pass reads the current
        /// delegate, builds the combined one, and swaps it in only if the field still holds what
        /// was read.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    // Same compare-and-swap retry as add, using Delegate.Remove.
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        
        #region Private methods

        /// <summary>
        /// Binds each ruler's Origin to its own Distance, passing the matching origin percentage as
        /// converter parameter: Y for the left ruler, X for the top.
        /// </summary>
        private void BindOriginPoint()
        {
            Binding bindingLeft = new Binding();
            bindingLeft.Source = leftRuler;
            bindingLeft.Path = new PropertyPath(ConcreteRuler.DistanceProperty);
            bindingLeft.Converter = new DoubleToDoubleConverter();
            // The parameter is a copy of the double taken at bind time, so a later change to
            // originPointPercent needs this method to run again.
            bindingLeft.ConverterParameter = originPointPercent.Y;
            leftRuler.SetBinding(ConcreteRuler.OriginProperty, bindingLeft);


            Binding bindingTop = new Binding();
            bindingTop.Source = topRuler;
            bindingTop.Path = new PropertyPath(ConcreteRuler.DistanceProperty);
            bindingTop.Converter = new DoubleToDoubleConverter();
            bindingTop.ConverterParameter = originPointPercent.X;
            topRuler.SetBinding(ConcreteRuler.OriginProperty, bindingTop);
        }

        private void BindRulerSize()
        {
        }

        /// <summary>
        /// Only changes to either calibration factor trigger a recompute; other calibration
        /// properties are ignored.
        /// </summary>
        private void calibration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CalibrationFactor1" || e.PropertyName == "CalibrationFactor2")
            {
                // Both rulers get the same ratio, read from the sender cast to ICalibration.
                leftRuler.ScaleFactor = 
                topRuler.ScaleFactor = (sender as ICalibration).CalibrationFactor2 / (sender as ICalibration).CalibrationFactor1;
            }
        }

        /// <summary>
        /// Applies IRuler property changes to the rulers, matching on the property name strings
        /// raised by the setters.
        /// </summary>
        private void RulerModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Setters can fire before BindRuler has created the rulers; the new values stay in the
            // fields until then.
            if (topRuler == null || leftRuler == null)
                return;
            if (e.PropertyName == "Visible")
                topRuler.Visibility = leftRuler.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            else if (e.PropertyName == "OriginPointPercent")
                BindOriginPoint();
            else if (e.PropertyName == "RulerThicknessPercent")
                topRuler.RulerThickness = leftRuler.RulerThickness = rulerThicknessPercent;
        }

        #endregion
    }
}
