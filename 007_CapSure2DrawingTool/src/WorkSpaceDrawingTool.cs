/*
 * Links the drawing tool to a workspace. It owns a transparent canvas, sizes it to the workspace's
 * drawing layer, hands it to the controller's manager and to the wrapper, and switches hit testing
 * with the workspace state. Calibration values and property-change notifications come from
 * dtController.Manager and are not stored here. BindWorkSpace must run before the canvas shows in
 * a workspace or reaches the controller.
 */
namespace CapSure2.DrawingTool
{
    using CapSure2.Core.Calibration;
    using CapSure2.Core.UserInterface.WorkSpace;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows;
    using CapSure2.Core;
    using CapSure2.DrawingTool.UI;
    using CapSure2.DrawingTool.Logic;
    using WPFLocalizeExtension.Providers;
    using System.IO;
    using System.Windows.Markup;
    using System.ComponentModel;

    class WorkSpaceDrawingTool : ICalibration, INotifyPropertyChanged
    {
        #region fields
        public DTWrapper dt;
        public Canvas drawingCanvas;
        public DrawingToolControler dtController = new DrawingToolControler();
        private ICore _core;
        #endregion
        #region ctor
        /// <summary>
        /// Builds the canvas and the wrapper, but neither is connected to the controller until
        /// BindWorkSpace runs.
        /// </summary>
        public WorkSpaceDrawingTool(ICore core)
        {
            _core = core;
            drawingCanvas = new Canvas();
            drawingCanvas.Opacity = 1;
            drawingCanvas.Background = Brushes.Transparent;
            drawingCanvas.IsHitTestVisible = true;
            drawingCanvas.ClipToBounds = true; //clips the objects out of the border
            // Front end
            dt = new DTWrapper(core);
        }
        #endregion

        #region WS event handlers
        /// <summary>
        /// One-way bindings make the canvas follow the drawing layer's Width and Height. Each call
        /// also adds another StateChanged handler.
        /// </summary>
        internal void BindWorkSpace(IWorkSpace ws)
        {
            Binding b = new Binding();
            b.Source = ws.DrawingLayer;
            b.Path = new PropertyPath(Canvas.WidthProperty);
            b.Mode = BindingMode.OneWay;
            drawingCanvas.SetBinding(Canvas.WidthProperty, b);
            b = new Binding();
            b.Source = ws.DrawingLayer;
            b.Path = new PropertyPath(Canvas.HeightProperty);
            b.Mode = BindingMode.OneWay;
            drawingCanvas.SetBinding(Canvas.HeightProperty, b);
            ws.DrawingLayer.Content = drawingCanvas;
            dtController.Manager.Canvas = drawingCanvas;
            dt.DrawCanv = drawingCanvas;
            dt.DTController = dtController;
            ws.StateChanged += new WorkSpaceStateChanged(ws_StateChanged);
        }
        /// <summary>
        /// Only these two states change hit testing; any other state leaves it as it was. While
        /// calibrating, the canvas and its shapes stop receiving mouse input.
        /// </summary>
        void ws_StateChanged(IWorkSpace ws, WorkSpaceState st)
        {
            switch (st)
            {
                case WorkSpaceState.DrawingAndCalibrating:
                    drawingCanvas.IsHitTestVisible = false;
                    break;
                case WorkSpaceState.DrawingMode:
                    drawingCanvas.IsHitTestVisible = true;
                    break;
            }
        }
        #endregion

        #region ICalibration
        /// <summary>
        /// Explicit interface member that reports the short name of the manager's current unit.
        /// </summary>
        string ICalibration.MeasureUnit
        {
            get
            {
                return MeasureUnit.ShortName;
            }
        }
        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// Subscriptions are forwarded to the manager, so listeners receive the manager's change
        /// notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                dtController.Manager.PropertyChanged += value;
            }

            remove
            {
                dtController.Manager.PropertyChanged -= value;
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Read-only pass-throughs to the manager's current calibration.
        /// </summary>
        public MeasureUnitDescription MeasureUnit
        {
            get { return dtController.Manager.MeasureUnit; }
        }

        public double  CalibrationFactor1
        {
            get { return dtController.Manager.CalibrationFactor1; }
        }

        public double CalibrationFactor2
        {
            get { return dtController.Manager.CalibrationFactor2; }
        }
        #endregion
    }
}
