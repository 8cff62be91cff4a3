/*
 * Keeps a collection of drawing objects attached to a WPF canvas and in step with the manager's
 * calibration settings. Adding or removing objects binds or unbinds them on the current canvas
 * through the collection's change event, and replacing the canvas moves every object across.
 * Setting either calibration factor or the measure unit raises PropertyChanged, which the manager
 * handles itself to copy the new values to each calibrable object. DrawToBitmap briefly moves the
 * objects onto an off-screen canvas to render them over an image, then binds them back to the live
 * one.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using CapSure2.Core.Annotation.Abstract;
using CapSure2.Core.Calibration;
using CapSure2.DrawingTool.Interfaces;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;

namespace CapSure2.DrawingTool.Logic
{
    public class DrawingToolManager : ICalibrable, ICalibration, INotifyPropertyChanged
    {
        private Canvas canvas;

        public Canvas Canvas
        {
            get { return canvas; }
            set
            {
                // Objects are unbound from the old canvas before the field changes, because Unbind
                // needs that canvas's children; assigning null leaves every object unbound.
                if (canvas != null)
                {
                    foreach (ObjectDraw d in DrawObjects)
                        d.Unbind(canvas.Children);
                }
                canvas = value;
                if (canvas != null)
                {
                    foreach (ObjectDraw d in DrawObjects)
                        d.Bind(canvas.Children);
                }
            }
        }

        /// <summary>
        /// The canvas must be set and already laid out, because its actual size defines the
        /// coordinate space of the drawings. The bitmap takes the image's pixel size and DPI. For
        /// example, a canvas shown at 800 by 600 with a 1600 by 1200 image at 96 DPI gives a
        /// uniform Viewbox scale of 2, so a shape at (100, 50) lands at (200, 100) in the bitmap.
        /// </summary>
        public BitmapSource DrawToBitmap(BitmapImage img)
        {
            Size imageSize = new Size(img.Width, img.Height);
            Size canvasSize = new Size(canvas.ActualWidth, canvas.ActualHeight);

            RenderTargetBitmap bitmap =
                new RenderTargetBitmap(
                    img.PixelWidth,
                    img.PixelHeight,
                    img.DpiX,
                    img.DpiY,
                    PixelFormats.Pbgra32);

            Image imageToPrint = new Image();
            imageToPrint.Source = img;
            // Width and Height are in device-independent units, so with the image's own DPI on the
            // bitmap the image fills it exactly.
            imageToPrint.Measure(imageSize);
            imageToPrint.Arrange(new Rect(imageSize));
            imageToPrint.UpdateLayout();

            Grid grid = new Grid();
            grid.Width = canvasSize.Width;
            grid.Height = canvasSize.Height;

            Canvas canvasToDrawOn = new Canvas();
            canvasToDrawOn.Width = canvasSize.Width;
            canvasToDrawOn.Height = canvasSize.Height;
            grid.Children.Add(canvasToDrawOn);
            // This clears every child of the live canvas, not only the draw-object elements,
            // before the objects are bound to the off-screen canvas. Only the draw objects are
            // bound back at the end.
            canvas.Children.Clear();
            foreach (ObjectDraw d in DrawObjects)
                d.Bind(canvasToDrawOn.Children);

            Viewbox viewbox = new Viewbox();
            viewbox.Stretch = System.Windows.Media.Stretch.Uniform;
            viewbox.Child = grid;
            viewbox.Width = imageSize.Width;
            viewbox.Height = imageSize.Height;
            viewbox.Measure(imageSize);
            viewbox.Arrange(new Rect(imageSize));
            viewbox.UpdateLayout();

            // The image is rendered first so that the drawings are composited on top of it.
            bitmap.Render(imageToPrint);
            bitmap.Render(viewbox);

            //remove objects from result
            canvasToDrawOn.Children.Clear();
            foreach (ObjectDraw d in DrawObjects)
                d.Bind(canvas.Children);

            return bitmap;
        }

        public DrawingToolManager()
            : this(null)
        {
            
        }


        /// <summary>
        /// Field initialisers run before the constructor body, so the Canvas setter called there
        /// can already iterate this collection.
        /// </summary>
        ObservableCollection<ObjectDraw> drawObjects = new ObservableCollection<ObjectDraw>();
        public DrawingToolManager(Canvas ctrl)
        {
            Canvas = ctrl;
            drawObjects.CollectionChanged += drawObjects_CollectionChanged;
            // This subscription must come before the factors are set. The setters raise
            // PropertyChanged without a null check, and this handler keeps the event non-null.
            PropertyChanged += DrawingToolManager_PropertyChanged;
            CalibrationFactor1 = 1.0;
            CalibrationFactor2 = 1.0;
        }

        void DrawingToolManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both factors are copied to every object, whichever one of them changed.
            if (e.PropertyName == "CalibrationFactor1" || e.PropertyName == "CalibrationFactor2")
            {
                foreach (ObjectDraw draw in drawObjects)
                {
                    if (draw is ICalibrable)
                    {
                        ((ICalibrable)draw).CalibrationFactor1 = calibrationFactor1;
                        ((ICalibrable)draw).CalibrationFactor2 = calibrationFactor2;
                    }
                }
            }
            if (e.PropertyName == "MeasureUnit")
            {
                foreach (ObjectDraw draw in drawObjects)
                {
                    if (draw is ICalibrable)
                    {
                        ((ICalibrable)draw).MeasureUnit = measureUnit;
                    }              
                }
            }
        }

        void drawObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Without a canvas, added objects are neither bound nor given the calibration values.
            // A later Canvas assignment binds them, but they receive calibration only on the next
            // factor or unit change.
            if (canvas == null)
                return;
            if (e.NewItems != null)
            {
                foreach (Object draw in e.NewItems)
                {
                    if (draw is ObjectDraw)
                    {
                        ObjectDraw d = draw as ObjectDraw;
                        d.Bind(canvas.Children);
                        // New objects receive the current unit and factors at once, so they match
                        // the objects already present.
                        if (d is ICalibrable)
                        {
                            ((ICalibrable)d).MeasureUnit = measureUnit;
                            ((ICalibrable)d).CalibrationFactor1 = calibrationFactor1;
                            ((ICalibrable)d).CalibrationFactor2 = calibrationFactor2;
                        }
                    }
                }
            }
            // A Replace change fills both NewItems and OldItems, so the old item is unbound here
            // after the new one was bound above.
            if (e.OldItems != null)
            {
                foreach (Object draw in e.OldItems)
                {
                    if (draw is ObjectDraw)
                    {
                        ObjectDraw d = draw as ObjectDraw;
                        d.Unbind(canvas.Children);
                    }
                }
            }
        }

        internal ObservableCollection<ObjectDraw> DrawObjects
        {
            get { return drawObjects; }
        }

        /// <summary>
        /// Defaults to the pixel unit until a caller assigns another description.
        /// </summary>
        private MeasureUnitDescription measureUnit = new MeasureUnitDescription(CapSure2.DrawingTool.Logic.MeasureUnit.Pixel);
        public MeasureUnitDescription MeasureUnit
        {
            get { return measureUnit; }
            set
            {
                measureUnit = value;
                PropertyChanged(this, new PropertyChangedEventArgs("MeasureUnit"));
            }
        }

        private double calibrationFactor1;
        public double CalibrationFactor1
        {
            get { return calibrationFactor1; }
            set
            {
                calibrationFactor1 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CalibrationFactor1"));
            }
        }

        private double calibrationFactor2;
        public double CalibrationFactor2
        {
            get { return calibrationFactor2; }
            set
            {
                calibrationFactor2 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CalibrationFactor2"));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// ICalibration callers see only the unit's short name, while the public property exposes
        /// the full description.
        /// </summary>
        string ICalibration.MeasureUnit
        {
            get
            {
                return measureUnit.ShortName;
            }            
        }
    }
}
