/*
 * Adds a set of drawing tools to the host application and keeps them connected to its workspaces.
 * DrawingToolModule is exported through MEF as an IModule. Init builds the settings panel and adds
 * one DrawingToolObject per shape type, then RegisterDT turns each one into a toolbar radio button
 * and hooks up the erase and cursor-guide controls. Each non-empty workspace, whether open at Init
 * or added later, gets its own WorkSpaceDrawingTool, registered on the workspace both as that type
 * and as ICalibration; toolbar handlers look it up on the main workspace each time they fire. The
 * single settings panel is shared and is rebound to whichever workspace becomes current, while
 * TextBoxObject is a drawn object that hosts an editable TextBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;

using CapSure2.Core;
using CapSure2.Core.UserInterface;

using CapSure2.DrawingTool.Logic;
using CapSure2.Core.Calibration;
using CapSure2.Core.UserInterface.WorkSpace;
using CapSure2.Core.Log;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using CapSure2.Core.Annotation;
using CapSure2.DrawingTool.UI;
using System.Collections.Specialized;
using CapSure2.Core.Annotation.Abstract;
using System.Windows.Documents;
using System.Reflection;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using System.IO;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace CapSure2.DrawingTool
{
    /// <summary>
    /// MEF finds this class through the Export attribute as an IModule. It also implements the
    /// host's IDrawingTool, and two of those members marshal their workspace work onto a UI
    /// dispatcher.
    /// </summary>
    [Export(typeof(IModule))]
    public class DrawingToolModule : IModule, CapSure2.Core.UserInterface.IDrawingTool
    {
        /// <summary>
        /// Returned by Name and used as the logger name when Init fails.
        /// </summary>
        private const string _moduleName = "CapSure2.DrawingTool";
        
        /// <summary>
        /// The one settings panel shared by every workspace. Init creates it, and WorkSpaceChanged
        /// moves its binding from the old workspace's controller to the new one.
        /// </summary>
        public UI.DrawingToolSettingsControl settingsCtrl;
        private ICore _core;
        /// <summary>
        /// Assigned only in Init's catch block, and only when the logging service exists.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Holds the toolbar radio buttons that RegisterDT creates, one per DrawingToolObject. They
        /// are kept so ItemContainerGenerator_StatusChanged can sync their checked state and
        /// UnRegisterDT can remove them from the toolbar.
        /// </summary>
        private List<ButtonBase> buttons = new List<ButtonBase>();
        
        /// <summary>
        /// Toolbar copies of the settings panel's erase buttons. RegisterDT gives them the panel
        /// buttons' icons and the same click handlers.
        /// </summary>
        public System.Windows.Controls.Button eraseAll = new Button();
        private System.Windows.Controls.Button eraseLast = new Button();

        private System.Windows.Controls.Button vitalSigns = new Button();

        private ILoggerManagerService lg;

        /// <summary>
        /// Binds localized tooltips for the two erase buttons. RegisterDT later assigns ToolTip on
        /// these same buttons from the settings panel buttons.
        /// </summary>
        public DrawingToolModule()
        {
            var localizeMessageErase = new LocExtension("CapSure2:Translations:Erase_All_Objects");
            localizeMessageErase.SetBinding(eraseAll, FrameworkElement.ToolTipProperty);

            var localizeMessageEraseLast = new LocExtension("CapSure2:Translations:Erase_Last_Object");
            localizeMessageEraseLast.SetBinding(eraseLast, FrameworkElement.ToolTipProperty);
        }

        /// <summary>
        /// Runs when a toolbar radio button becomes checked. The button's Tag is the
        /// DrawingToolObject that RegisterDT attached, and its ObjType becomes the current tool of
        /// the main workspace's controller. Only the main workspace is changed, and nothing happens
        /// if no WorkSpaceDrawingTool was registered on it.
        /// </summary>
        void btn_Checked(object sender, RoutedEventArgs e)
        {
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            WorkSpaceDrawingTool wsd = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<WorkSpaceDrawingTool>();

            RadioButton btn = sender as RadioButton;
            
            if (btn != null && wsd != null)
            {
                wsd.dtController.Settings.CurrentTool = (btn.Tag as DrawingToolObject).ObjType;
            }
        }

        /// <summary>
        /// Shared by the toolbar eraseLast button, the panel's erasePrevious button and the panel's
        /// DeleteLastObject event. All three remove the last object from the main workspace only.
        /// </summary>
        void eraseLast_Click(object sender, RoutedEventArgs e)
        {
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            WorkSpaceDrawingTool wsd = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<WorkSpaceDrawingTool>();
            if (wsd != null)
            {
                wsd.dtController.ctrl_DeleteLastObject();
            }
        }

        /// <summary>
        /// Shared by the toolbar eraseAll button, the panel's eraseAll button and the panel's
        /// DeleteAllObjects event. All three clear the main workspace only.
        /// </summary>
        void eraseAll_Click(object sender, RoutedEventArgs e)
        {
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            WorkSpaceDrawingTool wsd = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<WorkSpaceDrawingTool>();
            if (wsd != null)
            {
                wsd.dtController.ctrl_DeleteAllObjects();
            }
        }

        /// <summary>
        /// Mirrors the panel's showCursorGuide checkbox onto the main workspace's controller.
        /// WorkSpaceChanged copies the checkbox state to each newly selected workspace, so the
        /// setting follows the user across switches.
        /// </summary>
        void showCursorGuide_Unchecked(object sender, RoutedEventArgs e)
        {
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            WorkSpaceDrawingTool wsd = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<WorkSpaceDrawingTool>();
            if (wsd != null)
            {
                wsd.dtController.Settings.ShowCursorGuide = false;
            }
        }

        void showCursorGuide_Checked(object sender, RoutedEventArgs e)
        {
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            WorkSpaceDrawingTool wsd = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<WorkSpaceDrawingTool>();
            if (wsd != null)
            {
                wsd.dtController.Settings.ShowCursorGuide = true;
            }
        }

        /// <summary>
        /// Fires each time the list's container generator changes status. ContainerFromItem can
        /// only find the ListBoxItem for a button's DrawingToolObject once containers exist. At
        /// that point each toolbar button's IsChecked is bound two-way to its item's IsSelected, so
        /// picking a tool in the panel list checks the toolbar button (which raises btn_Checked),
        /// and the reverse also holds. Each later ContainersGenerated status rebinds every button
        /// and replaces the earlier binding.
        /// </summary>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (settingsCtrl.ButtonsStackPanel.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (System.Windows.Controls.RadioButton btn in buttons)
                {
                    ListBoxItem item = settingsCtrl.ButtonsStackPanel.ItemContainerGenerator.ContainerFromItem(btn.Tag) as ListBoxItem;
                    Binding binding = new Binding();
                    binding.Source = item;
                    binding.Path = new PropertyPath(ListBoxItem.IsSelectedProperty);
                    binding.Mode = BindingMode.TwoWay;
                    // Used when the source value is null, so the button then reads as unchecked.
                    binding.TargetNullValue = false;
                    btn.SetBinding(ToggleButton.IsCheckedProperty, binding);
                }
            }
        }

        public String Name
        {
            get { return _moduleName; }
        }

        /// <summary>
        /// Order matters here. AddButtons fills the panel list before RegisterDT turns those items
        /// into toolbar buttons, and the workspace events are subscribed before the existing
        /// workspaces are walked. Any exception inside the try skips the remaining steps and is
        /// reported together with the progress marker held in line.
        /// </summary>
        public void Init(ICore core)
        {
			// Progress marker reported if initialization throws. The workspace loop appends a '6'
			// for each workspace, so a failure on the third workspace reports '6666': the initial
			// '6' plus three appended.
			string line = "0";
            _core = core;

            settingsCtrl = new UI.DrawingToolSettingsControl();

            AddButtons();

            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
			try
			{
			line = "1";
			_core.OnShutDown += new EventHandler(_core_OnShutDown);
			line = "2";
			line = "3";
			// RegisterDT handles its own exceptions and returns its stage text, and the next
			// assignment replaces that text.
			line = RegisterDT();
            line = "4";
            ui.WorkSpaceManagerControl.WorkSpaceManager.CollectionChanged += new NotifyCollectionChangedEventHandler(WorkSpaceManager_CollectionChanged);
                line = "5";
            ui.WorkSpaceManagerControl.WorkSpaceManager.WorkSpaceChanged += new WorkSpaceChangedEventHandler(WorkSpaceManager_WorkSpaceChanged);
                line = "6";
                WorkSpaceDrawingTool wsdt;
                // Workspaces that are already open get their WorkSpaceDrawingTool here, while ones
                // added later arrive through WorkSpaceManager_CollectionChanged. Empty workspaces
                // are skipped.
                foreach (CapSure2.Core.UserInterface.WorkSpace.IWorkSpace ws in ui.WorkSpaceManagerControl.WorkSpaceManager.ActiveWorkSpaces)
                {
                    line += "6";
                    if (ws.IsEmpty() == false)
                    {
                        wsdt = new WorkSpaceDrawingTool(_core);
                        wsdt.BindWorkSpace(ws);
                        // Only the main workspace's controller is bound to the shared settings
                        // panel now. Other workspaces are bound when they become current through
                        // WorkSpaceChanged.
                        if (ws == ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace)
                        {
                            wsdt.dtController.BindDrawingToolSettingsControl(settingsCtrl);
                        }
                        // The same instance is registered under two interfaces, so a calibration
                        // lookup on this workspace reaches this drawing tool.
                        ws.RegisterInterface<WorkSpaceDrawingTool>(wsdt);
                        ws.RegisterInterface<CapSure2.Core.Calibration.ICalibration>(wsdt);
                    }
                }
                line = "7";
            }
            catch(Exception)
            {
                // The logging service is fetched only on failure. Without it, the marker is shown
                // in a message box instead.
                lg = _core.ServiceManager.GetService("CapSure2.Logging") as ILoggerManagerService;
                if (lg != null)
                {
                    _logger = lg.GetLogger(_moduleName);
                    _logger.Error("Could not initialize Drawing Tool Module: " + line);
                }
                else
                {
                    System.Windows.MessageBox.Show("Could not initialize Drawing Tool Module: " + line);
                }
            }
        }

        /// <summary>
        /// Removes the panel and the toolbar items when the core shuts down; Init subscribes this
        /// handler.
        /// </summary>
        void _core_OnShutDown(object sender, EventArgs e)
        {
            UnRegisterDT();
        }

        /// <summary>
        /// Adds seven DrawingToolObject entries, each pairing an objType with a pack-URI icon from
        /// this assembly. RegisterDT iterates these items, so they must exist before it runs.
        /// </summary>
        private void AddButtons()
        {
            settingsCtrl.ButtonsStackPanel.Items.Add(new DrawingToolObject() 
            { 
                ObjType = objType.PointerLineObject, 
                ToolTip = "Pointer Line",
                LocalizedName = "Pointer_Line",
                IconImgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/19.png") as System.Windows.Media.ImageSource 
            });
            settingsCtrl.ButtonsStackPanel.Items.Add(new DrawingToolObject() 
            { 
                ObjType = objType.ArrowCappedLineObject,             
                ToolTip = "Arrow Capped Line",
                LocalizedName = "Arrow_Capped_Line",
                 IconImgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/18.png") as System.Windows.Media.ImageSource 
            });             
            settingsCtrl.ButtonsStackPanel.Items.Add(new DrawingToolObject() 
            { 
                ObjType = objType.ExtensionCappedLineObject,             
                ToolTip = "Extension Capped Line",
                LocalizedName = "Extension_Capped_Line",
                IconImgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/17.png") as System.Windows.Media.ImageSource 
            });
            settingsCtrl.ButtonsStackPanel.Items.Add(new DrawingToolObject() 
            { 
                ObjType = objType.ExtensionCappedSpaceObject,            
                ToolTip = "Extension Capped Space",
                LocalizedName = "Extension_Capped_Space",
                IconImgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/16.png") as System.Windows.Media.ImageSource 
            });
            settingsCtrl.ButtonsStackPanel.Items.Add(new DrawingToolObject() 
            { 
                ObjType = objType.EllipseObject,               
                ToolTip = "Ellipse",
                LocalizedName = "Ellipse",
                IconImgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/20.png") as System.Windows.Media.ImageSource 
            });
            settingsCtrl.ButtonsStackPanel.Items.Add(new DrawingToolObject() 
            { 
                ObjType = objType.RectangleObject,             
                ToolTip = "Rectangle",
                LocalizedName = "Rectangle",
                IconImgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/21.png") as System.Windows.Media.ImageSource
            });
            settingsCtrl.ButtonsStackPanel.Items.Add(new DrawingToolObject() 
            {
                ObjType = objType.DynamicText,
                ToolTip = "Dynamic Text",
                LocalizedName = "Dynamic_Text",
                IconImgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/11.png") as System.Windows.Media.ImageSource
            });
            // Derives each localization key from the English tooltip, so 'Pointer Line' becomes
            // 'Pointer_Line' and is bound to 'CapSure2:Translations:Pointer_Line'. The bound
            // translation replaces the plain tooltip string.
            foreach(DrawingToolObject dto in settingsCtrl.ButtonsStackPanel.Items)
            {
                SetTooltip(dto, dto.ToolTip.ToString().Replace(" ", "_"));
            }
        }

        /// <summary>
        /// Binds dto's ToolTip dependency property to the localized resource for key through
        /// WPFLocalizeExtension, so the text follows the current culture.
        /// </summary>
        public void SetTooltip(DrawingToolObject dto, string key)
        {
            LocExtension localizedName = new LocExtension("CapSure2:Translations:" + key);
            localizedName.SetBinding(dto, DrawingToolObject.ToolTipProperty);
        }

        /// <summary>
        /// Places the settings panel in the right panel, creates a toolbar radio button for each
        /// panel item, and hooks up the erase and cursor-guide controls. Returns the last stage
        /// marker reached: 'RegisterDT:4' on success, or the marker followed by the exception
        /// message on failure, for example 'RegisterDT:2 ' plus the message. Steps completed before
        /// a failure stay registered.
        /// </summary>
        public string RegisterDT()
        {
            string line = "RegisterDT:0";

            try
            {
                CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
                ui.RightPanel.Add(settingsCtrl);
                // Subscribed before any buttons exist. The handler acts only once containers are
                // generated, and it then walks the filled buttons list.
                settingsCtrl.ButtonsStackPanel.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);

                line = "RegisterDT:1";
                foreach (DrawingToolObject dto in settingsCtrl.ButtonsStackPanel.Items)
                {
                    RadioButton btn = new RadioButton();
                    btn.Content = new System.Windows.Controls.Image() { Source = dto.IconImgSource };
                    btn.ToolTip = dto.ToolTip;
                    btn.Tag = dto;
                    // When a LocalizedName exists, a localized binding on
                    // ToolTipService.ToolTipProperty, the same property that ToolTip sets,
                    // replaces the plain text assigned above.
                    if (!string.IsNullOrWhiteSpace(dto.LocalizedName))
                    {                        
                        string translationString = string.Format("CapSure2:Translations:{0}", dto.LocalizedName);
                        LocExtension localizedName = new LocExtension(translationString);
                        localizedName.SetBinding(btn, ToolTipService.ToolTipProperty);
                    }
                    // The shared group name makes the tool buttons mutually exclusive, so checking
                    // one unchecks the others and only one tool is current.
                    btn.GroupName = "DrawingTool";
                    btn.Checked += new RoutedEventHandler(btn_Checked);
                    buttons.Add(btn);
                    ui.WorkSpaceManagerControl.ToolBar.RegisterItem(btn);
                }

                line = "RegisterDT:2";
                eraseAll.ToolTip = settingsCtrl.eraseAll.ToolTip;
                // A new Image is built around the panel button's Source, because one Image element
                // can have only one parent. If the content is not an Image, the cast yields null,
                // reading Source throws, and the method returns stage 2.
                eraseAll.Content = new System.Windows.Controls.Image() { Source = (settingsCtrl.eraseAll.Content as System.Windows.Controls.Image).Source };
                eraseAll.Click += new RoutedEventHandler(eraseAll_Click);
                settingsCtrl.eraseAll.Click += new RoutedEventHandler(eraseAll_Click);
                settingsCtrl.DeleteAllObjects += new RoutedEventHandler(eraseAll_Click);
                ui.WorkSpaceManagerControl.ToolBar.RegisterItem(eraseAll);

                line = "RegisterDT:3";
                eraseLast.ToolTip = settingsCtrl.erasePrevious.ToolTip;
                eraseLast.Content = new System.Windows.Controls.Image() { Source = (settingsCtrl.erasePrevious.Content as System.Windows.Controls.Image).Source };
                eraseLast.Click += new RoutedEventHandler(eraseLast_Click);
                settingsCtrl.erasePrevious.Click += new RoutedEventHandler(eraseLast_Click);
                settingsCtrl.DeleteLastObject += new RoutedEventHandler(eraseLast_Click);
                ui.WorkSpaceManagerControl.ToolBar.RegisterItem(eraseLast);

                line = "RegisterDT:4";
                settingsCtrl.showCursorGuide.Checked += new RoutedEventHandler(showCursorGuide_Checked);
                settingsCtrl.showCursorGuide.Unchecked += new RoutedEventHandler(showCursorGuide_Unchecked);
            }
            catch(Exception ex)
            {
                return line + " " + ex.Message;
            }
            return line;
        }

        /// <summary>
        /// Reverses the right-panel and toolbar registrations made by RegisterDT; the event
        /// subscriptions stay attached.
        /// </summary>
        public void UnRegisterDT()
        {
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            ui.RightPanel.Remove(settingsCtrl);

            foreach (ButtonBase btn in buttons)
            {
                ui.WorkSpaceManagerControl.ToolBar.UnregisterItem(btn);
            }
            ui.WorkSpaceManagerControl.ToolBar.UnregisterItem(eraseAll);
            ui.WorkSpaceManagerControl.ToolBar.UnregisterItem(eraseLast);
        }

        /// <summary>
        /// Gives each newly added non-empty workspace its own WorkSpaceDrawingTool, registered both
        /// as WorkSpaceDrawingTool and as ICalibration. It is not bound to the settings panel until
        /// it becomes the current workspace. Only NewItems is read.
        /// </summary>
        void WorkSpaceManager_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                WorkSpaceDrawingTool wsdt;
                foreach (CapSure2.Core.UserInterface.WorkSpace.IWorkSpace ws in e.NewItems)
                {
                    if (ws.IsEmpty() == false)
                    {
                        wsdt = new WorkSpaceDrawingTool(_core);
                        wsdt.BindWorkSpace(ws);
                        ws.RegisterInterface<WorkSpaceDrawingTool>(wsdt);
                        ws.RegisterInterface<CapSure2.Core.Calibration.ICalibration>(wsdt);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the shared settings panel from the old workspace's controller to the new one. Each
        /// switch assigns a fresh ObjectDrawSettings to the panel, so values written by
        /// SetDrawingInformation are replaced by that new instance, while the cursor-guide checkbox
        /// state is carried over. A null oldWS is handled, but a null newWS throws and ends in the
        /// catch.
        /// </summary>
        void WorkSpaceManager_WorkSpaceChanged(CapSure2.Core.UserInterface.WorkSpace.IWorkSpace oldWS, CapSure2.Core.UserInterface.WorkSpace.IWorkSpace newWS)
        {
            try
            {
                WorkSpaceDrawingTool old_wsdt = oldWS != null ? oldWS.QueryInterface<WorkSpaceDrawingTool>() : null;
                if (old_wsdt != null)
                {
                    old_wsdt.dtController.UnBindDrawingToolSettingsControl(settingsCtrl);
                }

                WorkSpaceDrawingTool wsdt = newWS.QueryInterface<WorkSpaceDrawingTool>();
                if (wsdt != null)
                {
                    ObjectDrawSettings drawSettings = new ObjectDrawSettings();
                    settingsCtrl.Settings = drawSettings;
                    wsdt.dtController.BindDrawingToolSettingsControl(settingsCtrl);
                    // IsChecked is nullable, and for a null state Value throws
                    // InvalidOperationException, which the catch below handles.
                    wsdt.dtController.Settings.ShowCursorGuide = settingsCtrl.showCursorGuide.IsChecked.Value;
                }
            }
            catch (Exception ex)
            {   
                ex.ToString();
                // _logger is set only when Init failed, so otherwise the exception produces no
                // output.
                if (_logger != null)
                {
                    _logger.Error(ex.ToString());
                }
            }
        }

        //Drawing Tool Interface
        public bool SetTextOnActiveDynamicTextObject(string text)
        {
            // Writes text into the most recently drawn object of the main workspace if that object
            // is a TextBoxObject; other object types and an empty collection are ignored. The work
            // runs synchronously on the application's dispatcher, or on the calling thread's
            // dispatcher when no Application exists. Setting Textbox.Text raises TextChanged, so
            // the object's SendDynamicTextFunction receives the new text. The method returns false
            // on every path.
            Dispatcher dispatcher = null;

            // Capture variables for closure
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            if(ui != null && ui.WorkSpaceManagerControl != null && ui.WorkSpaceManagerControl != null)
            {
                if (Application.Current != null)
                {
                    dispatcher = Application.Current.Dispatcher;
                }
                else
                {
                    dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                }

                // Invoke blocks until the delegate has run on the dispatcher's thread, and the
                // closure reads the captured ui there.
                dispatcher.Invoke(new Action(() =>
                {
                    if (ui.WorkSpaceManagerControl.WorkSpaceManager != null && ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace != null)
                    {
                        WorkSpaceDrawingTool wsdt = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<WorkSpaceDrawingTool>();
                        if (wsdt != null)
                        {
                            var objectCollection = wsdt.dt.DTController.Manager.DrawObjects;
                            if (objectCollection != null && objectCollection.Count > 0)
                            {
                                var lastObject = objectCollection[objectCollection.Count - 1];
                                if (lastObject is CapSure2.DrawingTool.Draw.TextBoxObject)
                                {
                                    (lastObject as CapSure2.DrawingTool.Draw.TextBoxObject).Textbox.Text = text;
                                }
                            }
                        }
                    }
                }));
            }
            return false;
        }
        /// <summary>
        /// Writes font, pen and text values into the settings object currently held by the shared
        /// panel. A later workspace switch replaces that object.
        /// </summary>
        public void SetDrawingInformation(System.Windows.Media.FontFamily fontFamily, System.Windows.FontStyle fontStyle, System.Windows.FontWeight fontWeight, double fontSize, double penThickness, SolidColorBrush foreground, string dynamicText)
        {
            settingsCtrl.Settings.LabelsFontSettings.FontFamily = fontFamily;
            settingsCtrl.Settings.LabelsFontSettings.FontStyle = fontStyle;
            settingsCtrl.Settings.LabelsFontSettings.FontSize = fontSize;
            settingsCtrl.Settings.LabelsFontSettings.FontWeight = fontWeight;
            settingsCtrl.Settings.ShapeSettings.PenThickness = penThickness;
            settingsCtrl.Settings.ShapeSettings.Foreground = foreground;
            settingsCtrl.Settings.DynamicText = dynamicText;
        }
        /// <summary>
        /// Reads the same seven values that SetDrawingInformation writes. The Foreground cast
        /// throws InvalidCastException if the brush is not a SolidColorBrush.
        /// </summary>
        public void GetDrawingInformation(out System.Windows.Media.FontFamily fontFamily, out System.Windows.FontStyle fontStyle, out System.Windows.FontWeight fontWeight, out double fontSize, out double penThickness, out SolidColorBrush foreground, out string dynamicText)
        {
            fontFamily = settingsCtrl.Settings.LabelsFontSettings.FontFamily;
            fontStyle = settingsCtrl.Settings.LabelsFontSettings.FontStyle;
            fontSize = settingsCtrl.Settings.LabelsFontSettings.FontSize;
            fontWeight = settingsCtrl.Settings.LabelsFontSettings.FontWeight;
            penThickness = settingsCtrl.Settings.ShapeSettings.PenThickness;
            foreground = (SolidColorBrush)settingsCtrl.Settings.ShapeSettings.Foreground;
            dynamicText = settingsCtrl.Settings.DynamicText;
        }
        /// <summary>
        /// Each call wraps the panel's calibrationList in a new window instance.
        /// </summary>
        public System.Windows.Window GetCalibrationWindow()
        {
            return new CapSure2.DrawingTool.UI.CalibrationListWrapper(settingsCtrl.calibrationList);
        }
        /// <summary>
        /// Dispatcher-marshalled counterpart of eraseAll_Click for IDrawingTool callers. It clears
        /// only the main workspace and does nothing if that workspace has no WorkSpaceDrawingTool.
        /// </summary>
        public void EraseAllDrawingObjects()
        {
            Dispatcher dispatcher = null;

            // Capture variables for closure
            CapSure2.Core.UserInterface.IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as CapSure2.Core.UserInterface.IUserInterface;
            if (ui != null && ui.WorkSpaceManagerControl != null && ui.WorkSpaceManagerControl != null)
            {
                if (Application.Current != null)
                {
                    dispatcher = Application.Current.Dispatcher;
                }
                else
                {
                    dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                }

                dispatcher.Invoke(new Action(() =>
                {
                    if (ui.WorkSpaceManagerControl.WorkSpaceManager != null && ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace != null)
                    {
                        WorkSpaceDrawingTool wsdt = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<WorkSpaceDrawingTool>();
                        if (wsdt != null)
                        {
                            wsdt.dtController.ctrl_DeleteAllObjects();
                        }
                    }
                }));
            }
        }
    }
}
namespace CapSure2.DrawingTool.Draw
{
    /// <summary>
    /// A drawn object that hosts a TextBox. The box's font, color and size follow this object's
    /// dependency properties through bindings, and the first point placed sets its position.
    /// </summary>
    public class TextBoxObject : FormattedTextObjectDraw
    {
        private System.Windows.Controls.TextBox textbox = new System.Windows.Controls.TextBox();
        private LocExtension _locName;

        /// <summary>
        /// When assigned, it is called with the TextBox text after every change.
        /// </summary>
        public SendDynamicText SendDynamicTextFunction { get; set; }

        public System.Windows.Controls.TextBox Textbox
        {
            get { return textbox; }
        }

        public TextBoxObject()
            : base()
        {
            textbox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(dynamicTextBox_TextChanged);
            _locName = new LocExtension("CapSure2:Translations:Enter_dynamic_text");
            _locName.SetBinding(textbox, FrameworkElement.ToolTipProperty);

            textbox.Background = Brushes.Transparent;
            // DependencyProperty.ToString returns the property name, so each binding path names a
            // property of this object, resolved through the DataContext set below.
            textbox.SetBinding(System.Windows.Controls.TextBox.FontFamilyProperty, FontFamilyProperty.ToString());
            textbox.SetBinding(System.Windows.Controls.TextBox.ForegroundProperty, FontColorProperty.ToString());
            textbox.SetBinding(System.Windows.Controls.TextBox.FontSizeProperty, FontSizeProperty.ToString());
            textbox.SetBinding(System.Windows.Controls.TextBox.FontStyleProperty, FontStyleProperty.ToString());
            textbox.SetBinding(System.Windows.Controls.TextBox.FontWeightProperty, FontWeightProperty.ToString());
            textbox.SetBinding(System.Windows.Controls.TextBox.WidthProperty, FrameworkElement.WidthProperty.ToString());
            textbox.SetBinding(System.Windows.Controls.TextBox.HeightProperty, FrameworkElement.HeightProperty.ToString());
            // The border shows the active state: IsActive flows one-way from this object and is
            // converted into a border thickness.
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath(PathDT.IsActiveProperty);
            binding.Mode = BindingMode.OneWay;

            binding.Converter = new CapSure2.DrawingTool.Converters.BoolToThicknessConverter();
            textbox.SetBinding(System.Windows.Controls.TextBox.BorderThicknessProperty, binding);

            textbox.DataContext = this;
            elements.Add(textbox);
            // Point-set events position the box and focus it.
            OnPointSetEvent += new OnPointSet(TextBoxObject_OnPointSetEvent);
        }

        private void dynamicTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (SendDynamicTextFunction != null)
            {
                SendDynamicTextFunction(Textbox.Text);
            }
        }

        /// <summary>
        /// The body is empty, so the base implementation does not run for any dependency property
        /// change on this object.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }  

        /// <summary>
        /// Only index 0 has an effect: the first point becomes the top-left offset through Margin,
        /// so a point of (120, 45) gives a Margin of (120, 45, 0, 0). Focusing and selecting all
        /// the text lets typing replace the current contents. Later points are ignored.
        /// </summary>
        void TextBoxObject_OnPointSetEvent(int index)
        {
            Point point = points[index];
            switch (index)
            {
                case 0:
                    {
                        Textbox.Margin = new Thickness(point.X,
                                                 point.Y,
                                                 0,
                                                 0);
                        Textbox.Focus();
                        Textbox.Select(0, Textbox.Text.Length);
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
namespace CapSure2.DrawingTool.Logic
{
    /// <summary>
    /// Three flags for area shapes, each defaulting to false and stored as dependency properties so
    /// they can be bound.
    /// </summary>
    public class AreaShapeSettings : DependencyObject
    {
        public static readonly DependencyProperty StartPointIsCenterProperty =
                        DependencyProperty.Register("StartPointIsCenter", typeof(bool), typeof(AreaShapeSettings), new UIPropertyMetadata(false));

        public bool StartPointIsCenter
        {
            get { return (bool)GetValue(StartPointIsCenterProperty); }
            set { SetValue(StartPointIsCenterProperty, value); }
        }

        public static readonly DependencyProperty ShowMeasurementsProperty =
            DependencyProperty.Register("ShowMeasurements", typeof(bool), typeof(AreaShapeSettings), new UIPropertyMetadata(false));

        public bool ShowMeasurements
        {
            get { return (bool)GetValue(ShowMeasurementsProperty); }
            set { SetValue(ShowMeasurementsProperty, value); }
        }

        public static readonly DependencyProperty PerfectShapeProperty =
            DependencyProperty.Register("PerfectShape", typeof(bool), typeof(AreaShapeSettings), new UIPropertyMetadata(false));

        public bool PerfectShape
        {
            get { return (bool)GetValue(PerfectShapeProperty); }
            set { SetValue(PerfectShapeProperty, value); }
        }
    }
    /// <summary>
    /// These values are C# const, so the compiler copies them into every assembly that uses them;
    /// changing one means rebuilding those assemblies.
    /// </summary>
    public class Constants
    {
        public const double ARROW_HEAD_WIDTH = 20;
        public const double ARROW_HEAD_HEIGHT = 10;

        public const double ARROW_GAP_LINE_LENGTH = 40;
        public const double ARROW_LINE_LENGTH =     30;

        public const double TEXT_LINE_DISTANCE = 20;
    }
}
