/*
 * Creates the drawing tool's manager, settings and object factory, and connects the factory to
 * those settings. Binding a settings panel gives it the factory's current object settings and
 * copies the cursor-guide flag. It also ties the current tool to the panel's selected button and
 * points the panel's calibration list at the manager. Unbinding undoes these links, and the two
 * delete methods remove the newest drawn object or every drawn object from the manager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CapSure2.DrawingTool.Converters;
using CapSure2.DrawingTool.UI;

namespace CapSure2.DrawingTool.Logic {
    public class DrawingToolControler {
        public DrawingToolManager Manager { get; set; }
        public DrawingToolSettings Settings { get; set; }
        public ObjectsFactory Factory { get; set; }

        public CalibrationList MainCalibrationList { get; set; }

        public DrawingToolControler() {
            this.Manager = new DrawingToolManager();
            this.Settings = new DrawingToolSettings();
            this.Factory = new ObjectsFactory();
            this.Factory.Settings = this.Settings;
        }

        public void BindDrawingToolSettingsControl(DrawingToolSettingsControl ctrl) {
            // The panel's dynamic-text delegate is read before its settings are replaced below, so
            // the new settings object keeps that delegate. If the panel had no settings, the
            // delegate is null.
            Draw.SendDynamicText sendDynamicValueDelegate=null;
            if (ctrl.Settings != null) {
                sendDynamicValueDelegate = ctrl.Settings.SendDynamicTextFunction;
            }
            // Factory.Settings is the Settings object assigned in the constructor unless it is
            // reassigned later, so the panel edits the per-object settings the factory reads.
            ctrl.Settings = Factory.Settings.CurrentObjectSettings;
            ctrl.Settings.SendDynamicTextFunction = sendDynamicValueDelegate;
            ctrl.showCursorGuide.IsChecked = Settings.ShowCursorGuide;
            BindButtons(ctrl);
            BindMeasuremeentCalibrationControl(ctrl.calibrationList);
            this.MainCalibrationList = ctrl.calibrationList;
        }
        public void UnBindDrawingToolSettingsControl(DrawingToolSettingsControl ctrl) {
            ctrl.Settings = null;
            ctrl.showCursorGuide.IsChecked = false;
            UnBindButtons(ctrl);
            UnBindMeasuremeentCalibrationControl(ctrl.calibrationList);
        }

        public void BindMeasuremeentCalibrationControl(CalibrationList ctrl) {
            ctrl.CurrentCalibration = this.Manager;    
        }

        public void UnBindMeasuremeentCalibrationControl(CalibrationList ctrl) {
            ctrl.CurrentCalibration = null;
        }



        /// <summary>
        /// Creates a two-way binding from Settings.CurrentTool to the panel's selected button. The
        /// converter receives the button panel as its parameter to map between objType values and
        /// buttons, and a null selection sets CurrentTool to objType.None.
        /// </summary>
        public void BindButtons(DrawingToolSettingsControl pnl) {
            Binding bind = new Binding();

            bind.Source = pnl.ButtonsStackPanel;
            bind.Path = new PropertyPath("SelectedItem");
            bind.Mode = BindingMode.TwoWay;
            bind.TargetNullValue = objType.None;
            bind.Converter = new ObjTypeToButtonConverter();
            bind.ConverterParameter = pnl.ButtonsStackPanel;
            BindingOperations.SetBinding(Settings, DrawingToolSettings.CurrentToolProperty, bind);
        }

        public void UnBindButtons(DrawingToolSettingsControl pnl) {
            BindingOperations.ClearBinding(Settings, DrawingToolSettings.CurrentToolProperty);
        }

        public void ctrl_DeleteLastObject() {
            // An empty list is left unchanged instead of calling RemoveAt(-1).
            if (Manager.DrawObjects.Count > 0) {
                Manager.DrawObjects.RemoveAt(Manager.DrawObjects.Count - 1);
            }
        }
        public void ctrl_DeleteAllObjects() {
            // Each removal takes the last item, so the index of every remaining item stays valid.
            for (int i = Manager.DrawObjects.Count - 1; i >= 0; i--) {
                Manager.DrawObjects.RemoveAt(i);
            }
        }
    }
}
