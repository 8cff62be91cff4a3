/*
 * Turns mouse presses, drags and releases on a WPF canvas into drawing objects held by a
 * controller's object list, and draws a dashed white crosshair that follows the cursor. The
 * constructor wires the canvas mouse handlers and builds the crosshair. Assigning DTController
 * then binds the crosshair's visibility and the canvas cursor to the controller's settings. The
 * handlers dereference both the core and the controller, so both must be set before the canvas
 * gets input. A press picks or creates the current object and adds its points, a move drags the
 * last point, and a release drops zero-length objects and can open a calibration dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CapSure2.DrawingTool.Converters;
using CapSure2.DrawingTool.Draw;
using CapSure2.DrawingTool.Logic;
using CapSure2.Core;
using CapSure2.Core.UserInterface;
using CapSure2.Core.Annotation.Abstract;

namespace CapSure2.DrawingTool.UI
{
    public partial class DTWrapper : DTControl
    {
        //********************************
        #region Constructor
        public DTWrapper(ICore core)
        {
            InitializeComponent();
            // InitializeComponent may already have assigned DrawCanv through its setter, which
            // attaches these same handlers; removing before adding keeps each handler attached
            // exactly once.
            if (DrawCanv != null)
            {
                DrawCanv.MouseDown -= new MouseButtonEventHandler(Canvas_MouseDown);
                DrawCanv.MouseUp -= new MouseButtonEventHandler(DrawCanv_MouseUp);
                DrawCanv.MouseMove -= new MouseEventHandler(DrawCanv_MouseMove);
                DrawCanv.MouseDown += new MouseButtonEventHandler(Canvas_MouseDown);
                DrawCanv.MouseUp += new MouseButtonEventHandler(DrawCanv_MouseUp);
                DrawCanv.MouseMove += new MouseEventHandler(DrawCanv_MouseMove);
            }

            // The guide path may already sit in the canvas from the DrawCanv setter; this fills in
            // its geometry and look afterwards.
            InitializeCursorGuide();
            // Both mouse handlers fetch the user interface service through this core, so the first
            // press before it is set would fail.
            m_core = core;


         }
        #endregion
        #region Properties

        /// <summary>
        /// Tool to return to when a Ctrl-chained path measurement ends; it is restored on mouse up
        /// while controlDown is set.
        /// </summary>
        private CapSure2.DrawingTool.Logic.objType previous;
        /// <summary>
        /// True only between a Ctrl press that switched the tool to PathMeasureObject and the
        /// release that restores previous.
        /// </summary>
        private bool controlDown;

        private CapSure2.Core.ICore m_core;

        private ObjectDraw currentObj;
        /// <summary>
        /// Last tool other than PathMeasureObject, recorded on each press, so a press that does not
        /// continue a path can leave path mode.
        /// </summary>
        private objType prevMode;

        /// <summary>
        /// A single Path draws both crosshair lines; it is moved between canvases by the DrawCanv
        /// setter.
        /// </summary>
        private Path cursorGuidePath = new Path();
        /// <summary>
        /// Endpoints are rewritten on every mouse move to span the canvas through the cursor.
        /// </summary>
        private LineGeometry horiziontalLine = new LineGeometry();
        private LineGeometry verticalLine = new LineGeometry();
        /// <summary>
        /// Set to true here; it gates reading Ctrl and Shift into the area shape settings on mouse
        /// down.
        /// </summary>
        private bool shortcutsActive = true;


        private Canvas drawCanv;
            public Canvas DrawCanv
                {
                get { return drawCanv; }
                set
                    {
                    //when setting the codebehind for this xaml file and there is another we want to set in the xaml canvas file
                    //then there will be two canvas' and both added to the visual tree
                    //so this replaces the old one in the visual tree when the code is called
                    if (drawCanv != null)
                        {
                        // Detaching the old canvas's handlers and guide keeps a replaced canvas
                        // from still creating objects or showing the crosshair.
                        RemoveVisualChild(drawCanv);
                        drawCanv.MouseDown -= new MouseButtonEventHandler(Canvas_MouseDown);
                        drawCanv.MouseUp -= new MouseButtonEventHandler(DrawCanv_MouseUp);
                        drawCanv.MouseMove -= new MouseEventHandler(DrawCanv_MouseMove);
                        drawCanv.Children.Remove(cursorGuidePath);
                        }
                    drawCanv = value;
                    // The new canvas joins this control's content, and its handlers and the guide
                    // are attached in the same order the old ones were removed.
                    this.AddChild(drawCanv);
                    drawCanv.MouseDown += new MouseButtonEventHandler(Canvas_MouseDown);
                    drawCanv.MouseUp += new MouseButtonEventHandler(DrawCanv_MouseUp);
                    drawCanv.MouseMove += new MouseEventHandler(DrawCanv_MouseMove);
                    drawCanv.Children.Add(cursorGuidePath);
                    }
                }

        /// <summary>
        /// Both LineGeometry fields sit in one GeometryGroup, so one stroke with 2-on, 2-off
        /// round-capped dashes draws the whole crosshair; it starts hidden until the visibility
        /// binding takes over.
        /// </summary>
        private void InitializeCursorGuide()
            {
            GeometryGroup guideGeometry = new GeometryGroup();
            guideGeometry.Children.Add(horiziontalLine);
            guideGeometry.Children.Add(verticalLine);
            cursorGuidePath.Data = guideGeometry;
            cursorGuidePath.Stroke = new SolidColorBrush(Colors.White);
            DoubleCollection dashes = new DoubleCollection();
            dashes.Add(2);
            dashes.Add(2);
            cursorGuidePath.StrokeDashArray = dashes;
            cursorGuidePath.StrokeDashCap = PenLineCap.Round;
            cursorGuidePath.Visibility = Visibility.Hidden;
            }

        /// <summary>
        /// Feeds the same three inputs (mouse over the canvas, current tool, show-guide setting)
        /// into two MultiBindings: one converter yields the guide's Visibility and the other the
        /// canvas Cursor. It reads DrawCanv and DTController, so both must be assigned first.
        /// </summary>
        private void BindCursorvisibility()
            {
            MultiBinding visibilityBinding = new MultiBinding();
            MultiBinding cursorBinding = new MultiBinding();

            Binding mouseOverBinding = new Binding();
            mouseOverBinding.Source = DrawCanv;
            mouseOverBinding.Path = new PropertyPath(UIElement.IsMouseOverProperty.Name);
            mouseOverBinding.Mode = BindingMode.OneWay;
            visibilityBinding.Bindings.Add(mouseOverBinding);
            // One Binding object is added to both MultiBindings, so both results react to the same
            // source changes.
            cursorBinding.Bindings.Add(mouseOverBinding);

            Binding currentToolBinding = new Binding();
            // Tool and show-guide values come from the factory's settings object, not from
            // dtController.Settings directly.
            currentToolBinding.Source = DTController.Factory.Settings;
            currentToolBinding.Path = new PropertyPath(DrawingToolSettings.CurrentToolProperty.Name);
            currentToolBinding.Mode = BindingMode.OneWay;
            visibilityBinding.Bindings.Add(currentToolBinding);
            cursorBinding.Bindings.Add(currentToolBinding);

            Binding showGuideBinding = new Binding();
            showGuideBinding.Source = DTController.Factory.Settings;
            showGuideBinding.Path = new PropertyPath(DrawingToolSettings.ShowCursorGuideProperty.Name);
            showGuideBinding.Mode = BindingMode.OneWay;
            visibilityBinding.Bindings.Add(showGuideBinding);
            cursorBinding.Bindings.Add(showGuideBinding);

            visibilityBinding.Mode = BindingMode.OneWay;
            cursorBinding.Mode = BindingMode.OneWay;
            visibilityBinding.Converter = new BoolListAndToVisibilityConverter();
            cursorBinding.Converter = new BoolListAndToCursorConverter();
            // Binding Visibility here replaces the Hidden value set in InitializeCursorGuide.
            cursorGuidePath.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            DrawCanv.SetBinding(FrameworkElement.CursorProperty, cursorBinding);
            }


        DrawingToolControler dtController;
        public DrawingToolControler DTController
            {
            get { return dtController; }
            set
                {
                // The setter dereferences the new controller at once, so it must not be given
                // null.
                dtController = value;
                Binding b = new Binding();
                b.Source = dtController.Settings.CurrentObjectSettings;
                b.Path = new PropertyPath(CapSure2.DrawingTool.Logic.ObjectDrawSettings.DynamicTextProperty);
                b.Mode = BindingMode.TwoWay;

                // Each controller assignment rebuilds the crosshair and cursor bindings against
                // that controller's settings.
                BindCursorvisibility();
                }
            }

        #region General methods
        /// <summary>
        /// Set by any press that gets past the pan/zoom and button checks, left or right, and
        /// cleared on release; MouseMove drags a point only while it is true.
        /// </summary>
        bool leftMousebuttonDown;
        #endregion
        #region Image stuff
        //image stuff

        public Image UnderImage
        {
            get { return (Image)GetValue(UnderImageProperty); }
            set { SetValue(UnderImageProperty, value); }
        }

        #region Underimage

        /// <summary>
        /// Defaults to null; the change callback resizes the wrapper, while the coerce and validate
        /// callbacks pass every value through.
        /// </summary>
        public static readonly DependencyProperty UnderImageProperty = DependencyProperty.Register(
            "UnderImage", typeof(Image), typeof(DTWrapper),
            new UIPropertyMetadata(null, new PropertyChangedCallback(UnderImage_PropertyChanged), new CoerceValueCallback(Under_CoerceValueCallback)), new ValidateValueCallback(Under_ValidateValueCallback));


        /// <summary>
        /// When the new value is an Image, the wrapper's Width and Height are bound one-way to the
        /// image's rendered ActualWidth and ActualHeight, so the drawing area tracks the displayed
        /// image size. A null or non-Image value leaves any earlier bindings in place.
        /// </summary>
        public static void UnderImage_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DTWrapper dtw = obj as DTWrapper;

            if (e.NewValue is Image)
            {
                Image newUnderImage = e.NewValue as Image;

                Binding WidthBinding = new Binding();
                WidthBinding.Source = newUnderImage;
                WidthBinding.Path = new PropertyPath(Image.ActualWidthProperty);
                WidthBinding.Mode = BindingMode.OneWay;
                dtw.SetBinding(DTWrapper.WidthProperty, WidthBinding);

                Binding HeightBinding = new Binding();
                HeightBinding.Source = newUnderImage;
                HeightBinding.Path = new PropertyPath(Image.ActualHeightProperty);
                HeightBinding.Mode = BindingMode.OneWay;
                dtw.SetBinding(DTWrapper.HeightProperty, HeightBinding);
            }

        }

        //Allows you to "coerce" certain values into particular values.
        //Useful for setting limits, etc.
        public static object Under_CoerceValueCallback(DependencyObject obj, object baseValue)
        {
            // Returns the incoming value unchanged, so no limits are applied.
            return baseValue;
        }

        //Allows you to evaluate the validity of incoming values.
        public static bool Under_ValidateValueCallback(object value)
        {
            // Accepts every value, including null.
            bool isLegalValue = true;
            return isLegalValue;
        }
        #endregion
        #endregion
        #region Object Properties
        /// <summary>
        /// Same object as the currentObj field; MouseDown reads its Count to pick the point that
        /// MouseMove drags.
        /// </summary>
        public ObjectDraw CurentObj
        {
            get { return currentObj; }
            set { currentObj = value; }
        }
        #endregion
        #endregion
        #region Events
        #region Events during drawingmode
        #region Mouse
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //temporary here so pan zoom can stop draw events from firing
            IUserInterface ui = m_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            // While pan/zoom reports an active state, the press returns before any capture or
            // object change, so panning never draws.
            IPanZoom panZoom = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<IPanZoom>();
            if (panZoom != null && panZoom.GetState()) return;

            //if the event is from a button not left and not right just exit
            if (!(e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right))//keep this for prosperity
                return;

            //handle right click
            if (e.ChangedButton == MouseButton.Right)
                {
                //okay here this is cool, but I really want to see
                //this on all objects, but it could just be here for starters
                //mouse position relative to draw canvase
                Point p = e.GetPosition(DrawCanv);


                //foreach applicable ObjectDraw
                foreach (ObjectDraw objX in DTController.Manager.DrawObjects)
                    {
                    //if the position contains this object X
                    SolidColorBrush MyBrush = new SolidColorBrush(Colors.Transparent);
                    // A 30-unit-wide transparent pen widens the hit test: a click within about 15
                    // units of an object's stroke counts as on it.
                    Pen MyPen = new Pen(MyBrush, 30);
                    if (objX.DrawPath.Data.StrokeContains(MyPen, p))
                        {
                        //also applicable?
                        if (((objType)objX.Tag == objType.ExtensionCappedLineObject) || ((objType)objX.Tag == objType.ExtensionCappedSpaceObject)
                            || ((objType)objX.Tag == objType.ArrowCappedLineObject) || ((objType)objX.Tag == objType.PathMeasureObject))
                            {
                            //get the line tool
                            IDrawingTool dt = m_core.ModuleManager.GetModule("CapSure2.DrawingTool") as IDrawingTool;
                            if (dt != null)
                                {
                                //set up the popup location relative to the mouse position
                                Window cp = dt.GetCalibrationWindow();
                                // The dialog's Top and Left are screen coordinates, so the canvas
                                // point is converted before placing the popup at the click.
                                Point relativePoint = DrawCanv.PointToScreen(p);
                                cp.Top = relativePoint.Y;
                                cp.Left = relativePoint.X;

                                //now show it
                                cp.ShowDialog();
                                // Returning after the modal dialog closes keeps this right-click
                                // from also starting a new object; a right-click that hits nothing
                                // applicable falls through and draws with the right-button flag.
                                return;
                                }

                            }
                        }

                    }
                }

            //handle left click, we need neither myObj for anything
            if (!DrawCanv.IsMouseCaptured)
                {
                // Capturing keeps MouseMove and MouseUp coming to the canvas while a drag leaves
                // its bounds; MouseUp releases it.
                DrawCanv.CaptureMouse();
                }

            if (shortcutsActive)
                {
                //perhaps make a shortcuthandling method rather than this here but
                //this is the first shortcut so leaving it here.
                //control by center behavior
                //you must then move the mouse first before pushing down the first point
                dtController.Settings.AreaShapeSettings.StartPointIsCenter = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                //shift, we do it with the rest of the code
                dtController.Settings.AreaShapeSettings.PerfectShape = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                //right click (I think this doesn't make sense here?) is measurement position for points
                //no right click is object measurement displayed on polylinecounter
                dtController.Settings.AreaShapeSettings.ShowMeasurements = e.ChangedButton == MouseButton.Right;
                }

            // Read once and used as the starting point of whatever object this press creates.
            Point pressedDownMousePoint = e.GetPosition(DrawCanv);
            if (DTController.Manager.DrawObjects.Count > 0)
                {
                // The last object in the list is treated as the one drawn most recently.
                currentObj = DTController.Manager.DrawObjects[DTController.Manager.DrawObjects.Count - 1];
                }
            else
                {
                currentObj = null;
                }

            // Holds the previous object because currentObj is replaced below.
            ObjectDraw tempCurrentObj = currentObj;

            if (tempCurrentObj != null)
                {
                tempCurrentObj.IsActive = false;
                }

            if (tempCurrentObj != null)
                {
                //Remove empty object. Empty objects occur when someone auto adds a dyntext, then clicks elsewhere without any text
                if ((objType)tempCurrentObj.Tag == objType.DynamicText && string.IsNullOrEmpty((tempCurrentObj as TextBoxObject).Textbox.Text))
                    {
                    DTController.Manager.DrawObjects.Remove(tempCurrentObj);
                    }
                }



            // Skipping PathMeasureObject keeps prevMode on the tool that was active before a path
            // measurement began.
            if (DTController.Settings.CurrentTool != objType.PathMeasureObject)
                {
                prevMode = DTController.Settings.CurrentTool;
                }

            // With Ctrl held after a line-type object: a straight line is turned into a new path
            // measurement that copies its points and replaces it, while an existing path is kept
            // as currentObj and extended below. In every other case the tool leaves path mode and
            // a fresh object is made.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                if (currentObj != null)
                    {
                    if (((objType)currentObj.Tag == objType.ExtensionCappedLineObject) || ((objType)currentObj.Tag == objType.ExtensionCappedSpaceObject)
                        || ((objType)currentObj.Tag == objType.ArrowCappedLineObject) || ((objType)currentObj.Tag == objType.PathMeasureObject))
                        {
                        if ((objType)currentObj.Tag != objType.PathMeasureObject)
                            {
                            previous = DTController.Settings.CurrentTool;
                            controlDown = true;
                            DTController.Settings.CurrentTool = objType.PathMeasureObject;
                            // The factory builds an object for the current tool, now
                            // PathMeasureObject; the flag tells it whether the right button
                            // pressed.
                            currentObj = DTController.Factory.CreateCurrentObjectDraw(e.ChangedButton == MouseButton.Right);

                            //this will replicate the line and add it to the last line and make a more accurate measurement
                            if (tempCurrentObj != null)
                                {
                                foreach (Point p in tempCurrentObj.Points)
                                    {
                                    ((ObjectDraw)currentObj).AddPoint(p);
                                    }

                                //!!remove old object weak code fix, improved elsewhere to load object first then ask to delete previous objects!!
                                if (DTController.Manager.DrawObjects.Contains(tempCurrentObj))
                                    {
                                    // The copied line is removed so only the path carrying its
                                    // points stays in the list.
                                    DTController.Manager.DrawObjects.Remove(tempCurrentObj);
                                    }
                                }
                            }
                        }
                    else
                        {
                        if (DTController.Settings.CurrentTool == objType.PathMeasureObject)
                            {
                            DTController.Settings.CurrentTool = prevMode;
                            }
                        // The previous object is not a line type, so Ctrl does not chain and a
                        // normal object is created.
                        currentObj = DTController.Factory.CreateCurrentObjectDraw(e.ChangedButton == MouseButton.Right);
                        }

                    }
                else
                    {
                    if (DTController.Settings.CurrentTool == objType.PathMeasureObject)
                        {
                        DTController.Settings.CurrentTool = prevMode;
                        }
                    currentObj = DTController.Factory.CreateCurrentObjectDraw(e.ChangedButton == MouseButton.Right);
                    }
                }
            else
                {
                if (DTController.Settings.CurrentTool == objType.PathMeasureObject)
                    {
                    DTController.Settings.CurrentTool = prevMode;
                    }
                currentObj = DTController.Factory.CreateCurrentObjectDraw(e.ChangedButton == MouseButton.Right);

                }



            //we still allow the creation of rectangle objects even if we can't draw to the screen, later calls will add the data.
            if (currentObj != null)
                {
                currentObj.IsActive = true;
                // A continued path is already in the list, so the Contains check avoids adding it
                // twice.
                if (!DTController.Manager.DrawObjects.Contains(currentObj))
                    {
                    DTController.Manager.DrawObjects.Add(currentObj);
                    }
                if ((objType)currentObj.Tag == objType.PathMeasureObject)
                    {
                    // A path repeats its current last point before the press point is added; for
                    // example a path A,B pressed at P becomes A,B,B,P, and the drag moves P.
                    currentObj.AddPoint(currentObj.Points[currentObj.Count - 1]);
                    }
                else
                    {
                    currentObj.AddPoint(pressedDownMousePoint);
                    }

                if ((objType)currentObj.Tag != objType.DynamicText)
                    {
                    // Non-text objects get the press point twice, start and moving end: pressing
                    // at (10,20) gives (10,20),(10,20), and MouseMove then updates the second.
                    currentObj.AddPoint(pressedDownMousePoint);
                    }

                if ((objType)currentObj.Tag == objType.DynamicText)
                    {
                    //use the converter instead of the bool
                    Binding c = new Binding();
                    // The text box's hit-testing follows the current tool through the converter,
                    // so it changes whenever the tool changes.
                    c.Source = DTController.Settings;
                    c.Path = new PropertyPath(DrawingToolSettings.CurrentToolProperty);
                    c.Converter = new ObjTypeToBoolConverter();
                    (currentObj as TextBoxObject).Textbox.SetBinding(TextBox.IsHitTestVisibleProperty, c);
                    }
                //textobjects set bindings up in constructor
                currentPointIndex = CurentObj.Count - 1;
                }

            leftMousebuttonDown = true;
            }

        int currentPointIndex;
        private void DrawCanv_MouseUp(object sender, MouseButtonEventArgs e)
            {
            //temporary here so pan zoom can stop draw events from firing
            IUserInterface ui = m_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            IPanZoom panZoom = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<IPanZoom>();
            if (panZoom != null && panZoom.GetState()) return;

            //if the event is from a button not left and not right just exit
            if (!(e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right))
                return;


            if (DrawCanv.IsMouseCaptured)
                {
                // Releases the capture taken on mouse down.
                DrawCanv.ReleaseMouseCapture();
                }
            leftMousebuttonDown = false;
            if (currentObj != null)
                {
                // Two equal points mean a click without a drag, as in press and release at
                // (10,20), so the empty object is dropped from the list.
                if (currentObj.Count == 2 && currentObj[0] == currentObj[1])
                    {
                    DTController.Manager.DrawObjects.Remove(currentObj);
                    }
                }

            if (controlDown)
                {
                // Ends Ctrl chaining: the tool saved before switching to path measurement is
                // restored and the flag cleared.
                if (Keyboard.IsKeyUp(Key.LeftCtrl) || Keyboard.IsKeyUp(Key.RightCtrl))
                    {

                    DTController.Settings.CurrentTool = previous;
                    controlDown = false;
                    }

                }
            //since the control key was not released yet it continues being in this state, so test for it 
            if (currentObj != null)
                {
                // Alt on release over a line-type object opens a calibration dialog at the cursor,
                // prefilled with that object's Distance.
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                    {
                    if (((objType)currentObj.Tag == objType.ExtensionCappedLineObject) || ((objType)currentObj.Tag == objType.ExtensionCappedSpaceObject)
                        || ((objType)currentObj.Tag == objType.ArrowCappedLineObject) || ((objType)currentObj.Tag == objType.PathMeasureObject))
                        {

                        Point pressedDownMousePoint = e.GetPosition(DrawCanv);
                        Point relativePoint = DrawCanv.PointToScreen(pressedDownMousePoint);
                        //now show it
                        CalibrationPopup cp = new CalibrationPopup(string.Empty);
                        cp.Top = relativePoint.Y;
                        cp.Left = relativePoint.X;
                        cp.CalibrationFactor1 = currentObj.Distance;
                        cp.ShowDialog();

                        // On confirmation the calibration files are reloaded first, so the new
                        // calibration exists in the list before it is selected and applied by
                        // name.
                        if (cp.DialogResult == true)
                            {
                            string newCalName;
                            newCalName = cp.WorkingCalibration.Name;
                            if (DTController != null && DTController.MainCalibrationList != null)
                                {
                                DTController.MainCalibrationList.LoadCalibrationFiles();
                                DTController.MainCalibrationList.SetSelection(newCalName);
                                DTController.MainCalibrationList.SendApply(newCalName);
                                }
                            }
                        }
                    }

                }
            }

        #endregion
        #region Measurement & Look
        private void DrawCanv_MouseMove(object sender, MouseEventArgs e)
        {
            //draw our lines
            Point pressedDownMousePoint = e.GetPosition(DrawCanv);
            // The crosshair spans the full canvas through the cursor on every move, whether or not
            // a button is down.
            horiziontalLine.StartPoint = new Point(0, pressedDownMousePoint .Y);
            horiziontalLine.EndPoint = new Point(DrawCanv.ActualWidth, pressedDownMousePoint.Y);
            verticalLine.StartPoint = new Point(pressedDownMousePoint .X, 0);
            verticalLine.EndPoint = new Point(pressedDownMousePoint.X, DrawCanv.ActualHeight);

            Point mouseMove = e.GetPosition(DrawCanv);

            if (leftMousebuttonDown)
                {
                //Special case, we don't need to readjust the end point of a textbox add,
                //since the textbox push will be an immediate one-time event, not one that's dynamic
                if (currentObj != null && (objType)currentObj.Tag != objType.DynamicText)
                    {
                    Point p = e.GetPosition(DrawCanv);
                    // Clamps the dragged point to the canvas: on an 800 by 600 canvas, (-5, 650)
                    // becomes (0, 599).
                    if (p.X < 0)
                        {
                        p.X = 0;
                        }
                    if (p.Y < 0)
                        {
                        p.Y = 0;
                        }
                    if (p.X >= DrawCanv.ActualWidth)
                        {
                        p.X = DrawCanv.ActualWidth - 1;
                        }
                    if (p.Y >= DrawCanv.ActualHeight)
                        {
                        p.Y = DrawCanv.ActualHeight - 1;
                        }
                    if (currentObj != null)
                        {
                        // Moves only the point chosen on mouse down; earlier points stay fixed.
                        currentObj[currentPointIndex] = p;
                        }

                    }
                }
            }
        private void DTControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    #endregion
    #endregion
    #endregion

    }
}
