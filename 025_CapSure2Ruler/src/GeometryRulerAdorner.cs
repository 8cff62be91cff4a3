namespace CapSure2.Ruler
{
   using System.Windows;
   using System.Windows.Documents;
   using System.Windows.Media;
   using System.Windows.Controls;
   using System.ComponentModel;
   using System.Linq;
   using System.Collections.Generic;
   using System;
   using CapSure2.Ruler.Converters;
   using System.Windows.Data;
   using System.Windows.Input;
   public class GeometryRulerAdorner : Adorner, INotifyPropertyChanged
   {
      #region dependence properties and private fields

      /// <summary>
      ///  Origin Point of Coordinate System
      /// </summary>
      // Using a DependencyProperty as the backing store for OriginPoint. 
      public static readonly DependencyProperty OriginPointProperty =
        DependencyProperty.Register("OriginPoint",
                                    typeof(Point),
                                    typeof(GeometryRulerAdorner),
                                    new UIPropertyMetadata(new Point(0, 0), null, CoerceValue_OriginPoint));
      /// <summary>
      /// Current Position
      /// </summary>
      public static readonly DependencyProperty CurrentLocationProperty =
         DependencyProperty.Register("CurrentLocation",
                                     typeof(Point),
                                     typeof(GeometryRulerAdorner),
                                     new UIPropertyMetadata(null));
      /// <summary>
      /// Transformation, which applied to ruler adorner children
      /// </summary>

      public static readonly DependencyProperty ChildrenTransformProperty =
        DependencyProperty.Register("ChildrenTransform",
                                    typeof(TransformCollection),
                                    typeof(GeometryRulerAdorner),
                                    new UIPropertyMetadata(null));

      /// <summary>
      /// Current Zoom Value
      /// </summary>
      // Using a DependencyProperty as the backing store for ZoomValueProperty.  This enables animation, styling, binding, etc...
      public static readonly DependencyProperty ZoomValueProperty =
         DependencyProperty.Register("ZoomValue",
                                     typeof(double),
                                     typeof(GeometryRulerAdorner),
                                     new UIPropertyMetadata(1d));

      /// <summary>
      /// Ruler Thicknes
      /// </summary>
      // Using a DependencyProperty as the backing store for RulerThickness.   This enables animation, styling, binding, etc...
      public static readonly DependencyProperty RulerThicknessProperty =
         DependencyProperty.Register("RulerThickness",
                                     typeof(double),
                                     typeof(GeometryRulerAdorner),
                                     new UIPropertyMetadata(20d));

      // Using a DependencyProperty as the backing store for UnitsPxDistanceProperty.  This enables animation, styling, binding, etc...
      public static readonly DependencyProperty UnitsPxDistanceProperty =
        DependencyProperty.Register("UnitsPxDistance",
                                    typeof(double),
                                    typeof(GeometryRulerAdorner),
                                    new UIPropertyMetadata(0.0));

      // Using a DependencyProperty as the backing store for UnitDivisionsProperty.  This enables animation, styling, binding, etc...
      public static readonly DependencyProperty UnitDivisionsProperty =
         DependencyProperty.Register("UnitDivisions",
                                     typeof(int),
                                     typeof(GeometryRulerAdorner),
                                     new UIPropertyMetadata(1));

      //private fields for drawing and manipulating ruler

      // geometry of ruler
      private LineGeometry topLineGeometry, leftLineGeometry;
      private RectangleGeometry topRectangle, leftRectangle;
      private GeometryGroup topRulerGeometry, topRulerTextGeometry;
      private GeometryGroup leftRulerGeometry, leftRulerTextGeometry;
      // panzoom transformation in source element
      private Transform panZoomTransform;

      //storage of text geometries. often is used in calculation.
      private Dictionary<int, Geometry> LookUpTopTextGeometries = new Dictionary<int, Geometry>();
      //integer variables that help to build new text geometries only when necessary
      private int topStep = int.MaxValue;
      private double topUnitLevel = 1;

      //storage of text geometries. often is used in calculation.
      private Dictionary<int, Geometry> LookUpLeftTextGeometries = new Dictionary<int, Geometry>();
      //integer variables that help to build new text geometries only when necessary
      private int leftStep = int.MaxValue;
      private double leftUnitLevel = 1;

      // in this dictionary we store the next step for each step in step sequence
      // is important to calculate coordinates of units
      private static Dictionary<int, int> LookUpStepsPrevious = new Dictionary<int, int>();

      // models of drawing brushes and pens
      private Pen renderPen = new Pen(Brushes.Black, 0.5);
      private Pen textPen = new Pen(Brushes.Black, 0.5);
      private Pen redPen = new Pen(Brushes.Red, 2);
      private SolidColorBrush renderBrush = new SolidColorBrush(Colors.Gray);

      //transformations of text geometries
      private TranslateTransform topTranslate = new TranslateTransform();
      private TranslateTransform leftTranslate = new TranslateTransform();

      //currnet count of units in single step of text
      private int countStep = 1;
      //the unit level of coordinate system
      private double subunitScale = 1;

      //property to control rule thickness
      private double rulerThicknessRatio;

      //tool tip control for current point of coordinates
      private ToolTip tt = new ToolTip();

      #endregion

      #region constructor and Load/init event

      //calculate all posible steps in static constructor
      static GeometryRulerAdorner()
      {
         // Fills LookUpStepsPrevious once for the type; every later step lookup relies on these
         // keys existing.
         CalculateSteps();
      }

      public GeometryRulerAdorner(UIElement adornedElement)
        : base(adornedElement)
      {
         //subsribe to own events in constructor
         PropertyChanged += new PropertyChangedEventHandler(GeometryRulerAdorner_PropertyChanged);

         //build basic elements of ruler
         topRectangle = new RectangleGeometry();
         leftRectangle = new RectangleGeometry();
         topRulerGeometry = new GeometryGroup();
         leftRulerGeometry = new GeometryGroup();
         topRulerTextGeometry = new GeometryGroup();
         leftRulerTextGeometry = new GeometryGroup();

         topRulerGeometry.Transform = new TransformGroup();
         leftRulerGeometry.Transform = new TransformGroup();

         topLineGeometry = new LineGeometry();
         leftLineGeometry = new LineGeometry();

         //init of RulerThicknessRatio property
         RulerThicknessRatio = 0.05;

         //subscribe to mounse move event
         adornedElement.MouseMove += new MouseEventHandler(adornedElement_MouseMove);

         //disabling hit elements
         IsHitTestVisible = false;

         //binding to new instance of tool tip
         ToolTip = tt;
         //tool tip should show at the boundary of ruler
         tt.PlacementTarget = this.AdornedElement;
         tt.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
         // The tooltip stays open all the time and shows the cursor position below the adorned
         // element.
         tt.IsOpen = true;

         //add mater translation transformation 
         (topRulerGeometry.Transform as TransformGroup).Children.Add(topTranslate);
         // The text group and the tick group share one TranslateTransform, so panning moves ticks
         // and labels together.
         topRulerTextGeometry.Transform = topTranslate;

         (leftRulerGeometry.Transform as TransformGroup).Children.Add(leftTranslate);
         leftRulerTextGeometry.Transform = leftTranslate;

         //subsribe to changes of translations
         topTranslate.Changed += new EventHandler(topTranslate_Changed);
         leftTranslate.Changed += new EventHandler(leftTranslate_Changed);

         Loaded += new RoutedEventHandler(GeometryRulerAdorner_Loaded);
      }

      //if left translation changed
      void leftTranslate_Changed(object sender, EventArgs e)
      {
         try
         {
            BuildLeftTextGeometries();
         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }
      }

      //if top translation changed
      void topTranslate_Changed(object sender, EventArgs e)
      {
         try
         {
            BuildTopTextGeometries();
         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }
      }

      /// <summary>
      /// CalculateStep must run first, because both build methods read countStep, subunitScale and
      /// UnitDivisions.
      /// </summary>
      void GeometryRulerAdorner_Loaded(object sender, RoutedEventArgs e)
      {
         // calculate current step 
         CalculateStep();
         //building initial text geometries
         BuildTextGeometries();
         //build rest of ruler geoemtry
         BuildGeometry();
      }
      #endregion

      #region properties

      /// <summary>
      ///  PanZoom transformation for current instance. 
      /// </summary>
      public Transform PanZoomTransform
      {
         get
         {
            return panZoomTransform;
         }
         set
         {
            panZoomTransform = value;
            //raise property changed event
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs("PanZoomTransform"));
         }
      }

      /// <summary>
      /// Ruler Thickness Ratio to width of this instance
      /// </summary>
      public double RulerThicknessRatio
      {
         get
         {
            return rulerThicknessRatio;
         }
         set
         {
            rulerThicknessRatio = value;
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs("RulerThicknessRatio"));
         }
      }

      /// <summary>
      /// handles changes of PanZoomTransform or RulerThicknessRatio
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void GeometryRulerAdorner_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         try
         {
            //when transformation of source element changed
            if (e.PropertyName == "PanZoomTransform"
            && this.PanZoomTransform is TransformGroup
            && (this.PanZoomTransform as TransformGroup).Children.Count >= 2)
            {
               // Only ScaleX is read, and it serves as the zoom for both axes. If the group has no
               // ScaleTransform or TranslateTransform, First throws and the exception is only
               // logged.
               ScaleTransform scaletransform = (ScaleTransform)(this.PanZoomTransform as TransformGroup).Children.First(tr => tr is ScaleTransform);
               Binding zoomBinding = new Binding();
               zoomBinding.Source = scaletransform;
               zoomBinding.Path = new PropertyPath(ScaleTransform.ScaleXProperty);
               BindingOperations.SetBinding(this, GeometryRulerAdorner.ZoomValueProperty, zoomBinding);

               TranslateTransform translateTransform = (TranslateTransform)(this.PanZoomTransform as TransformGroup).Children.First(tr => tr is TranslateTransform);
               Binding panXBinding = new Binding();
               panXBinding.Source = translateTransform;
               panXBinding.Path = new PropertyPath(TranslateTransform.XProperty);
               // The top ruler follows horizontal pan only. The left ruler follows only the
               // vertical pan bound below.
               BindingOperations.SetBinding(this.topTranslate, TranslateTransform.XProperty, panXBinding);

               Binding panYBinding = new Binding();
               panYBinding.Source = translateTransform;
               panYBinding.Path = new PropertyPath(TranslateTransform.YProperty);
               BindingOperations.SetBinding(this.leftTranslate, TranslateTransform.YProperty, panYBinding);
            }
            if (e.PropertyName == "RulerThicknessRatio")
            {
               // Ruler thickness follows the adorned element's ActualWidth, scaled by the ratio
               // passed as the converter parameter.
               Binding rulerThicknessBinding = new Binding();
               rulerThicknessBinding.Source = this.AdornedElement;
               rulerThicknessBinding.Path = new PropertyPath(FrameworkElement.ActualWidthProperty);
               rulerThicknessBinding.Converter = new ActualWidthToRulerThickness();
               rulerThicknessBinding.ConverterParameter = RulerThicknessRatio;
               BindingOperations.SetBinding(this, RulerThicknessProperty, rulerThicknessBinding);
            }

         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("GeometryRulerAdorner_PropertyChanged", ex);
         }
      }
       //current mouse poisitin changed
      void adornedElement_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
      {
         try
         {
            // The red marker lines span the full ruler thickness at the cursor position in adorner
            // coordinates.
            topLineGeometry.StartPoint = new Point(e.GetPosition(this).X, 0);
            topLineGeometry.EndPoint = new Point(e.GetPosition(this).X, RulerThickness);

            leftLineGeometry.StartPoint = new Point(0, e.GetPosition(this).Y);
            leftLineGeometry.EndPoint = new Point(RulerThickness, e.GetPosition(this).Y);

            CalculateCurentPosition();
         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("adornedElement_MouseMove", ex);
         }
      }

      #region dependency properties

      public Point OriginPoint
      {
         get { return (Point)GetValue(OriginPointProperty); }
         set { SetValue(OriginPointProperty, value); }
      }
      private static object CoerceValue_OriginPoint(DependencyObject obj, object prop)
      {
         if (obj is GeometryRulerAdorner)
         {
         }
         // The value is always returned unchanged.
         return prop;
      }

      public Point CurrentLocation
      {
         get { return (Point)GetValue(CurrentLocationProperty); }
         set { SetValue(CurrentLocationProperty, value); }
      }

      public TransformCollection ChildrenTransform
      {
         get { return (TransformCollection)GetValue(ChildrenTransformProperty); }
         set { SetValue(ChildrenTransformProperty, value); }
      }

      public double ZoomValue
      {
         get { return (double)GetValue(ZoomValueProperty); }
         set { SetValue(ZoomValueProperty, value); }
      }


      public double RulerThickness
      {
         get { return (double)GetValue(RulerThicknessProperty); }
         set { SetValue(RulerThicknessProperty, value); }
      }

      public double UnitsPxDistance
      {
         get { return (double)GetValue(UnitsPxDistanceProperty); }
         set { SetValue(UnitsPxDistanceProperty, value); }
      }

      public int UnitDivisions
      {
         get { return (int)GetValue(UnitDivisionsProperty); }
         set { SetValue(UnitDivisionsProperty, value); }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      #endregion

      #endregion

      #region private methods

      /// <summary>
      /// static function that calcute all posible steps. I saw on many rulers between values increment is x2 or x5
      /// 1-5-10-50-100-500-1000-5000-10000-50000-...
      /// </summary>
      private static void CalculateSteps()
      {
         //previous step value
         int prev = 1;
         //next step value
         int next = prev;
         //iterate next step calculation 15 times
         for (int i = 0; i < 15; i++)
         {
            // Even rounds multiply by 5 and odd rounds by 2. This is what keeps every step a
            // multiple of all smaller steps.
            if (i % 2 == 0)
               next *= 5;
            else
               next *= 2;
            //remember step-previous Step relation
            LookUpStepsPrevious[prev] = next;
            // Looking up a step that is not a key, including the last value produced, throws
            // KeyNotFoundException.
            prev = next;
         }
      }

      /// <summary>
      /// coerce step depends on Width of adorned element and 
      /// </summary>
      private void CalculateStep()
      {
         // integer multiplier of step
         int mul = 1;
         // calculate value at the point of adorner width
         int val = (int)(Width / ZoomValue * UnitsPxDistance);

         // if value is less then 10, the required scale 
         // is 10 times more (because our value is integer)
         if (val < 10)
         {
            // Small spans are scaled up by powers of ten until they reach at least 100. Example:
            // Width 100, ZoomValue 1, UnitsPxDistance 0.01 gives 1, which becomes 100 with
            // subunitScale 100.
            int value_scale = 1;
            double value = Width / ZoomValue * UnitsPxDistance;
            while (value > 0 && value < 100)
            {
               value *= 10;
               value_scale *= 10;
            }
            val = (int)value;
            subunitScale = value_scale;
         }
         else subunitScale = 1;

         //while value is greater then 100 we calculate step
         while (val > 100)
         {
            val /= 10;
            mul *= 10;
         }
         //if value is 50 or more then the greater unit step can be higher
         if (val >= 50 && mul != 1)
            mul *= 5;

         //remember count step
         countStep = mul;


         //if zoom is high enoiugh then we make unit divisions more precise
         if (ZoomValue >= 6 && countStep <= 5)
         {
            //if two steps before unit then one before 
            if ((LookUpStepsPrevious[countStep] / countStep) % 5 == 0)
               countStep = LookUpStepsPrevious[LookUpStepsPrevious[countStep]];
            else
               countStep = LookUpStepsPrevious[countStep];

            //increasing number of unit divisions
            UnitDivisions = 10;
         }
         else
         {   //else set default bevel of unit divisions
            UnitDivisions = 1;
         }
      }

      private void CalculateCurentPosition()
      {
         try
         {
            // Example: mouse X 300, topTranslate.X 100, ZoomValue 2, OriginPoint.X 20 and
            // UnitsPxDistance 0.5 give ((300-100)/2-20)*0.5 = 40. Pan is removed first, then zoom,
            // then the origin.
            CurrentLocation = new Point(((Mouse.GetPosition(AdornedElement).X - topTranslate.X) / ZoomValue - OriginPoint.X) * UnitsPxDistance,
                    ((Mouse.GetPosition(AdornedElement).Y - leftTranslate.Y) / ZoomValue - OriginPoint.Y) * UnitsPxDistance);

            tt.Content = CurrentLocation.X.ToString("F") + " " + CurrentLocation.Y.ToString("F");
         }
         catch (Exception ex)
         {

            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }
      }


      private LineGeometry BuildLeftLine(double thickness, double val)
      {
         LineGeometry line = new LineGeometry();

         Binding startBinding = new Binding();
         startBinding.Source = this;
         startBinding.Path = new PropertyPath(ZoomValueProperty);
         startBinding.Converter = new ZoomToLeftStartPointConverter();
         startBinding.ConverterParameter = val / UnitsPxDistance;
         BindingOperations.SetBinding(line,
                                      LineGeometry.StartPointProperty, startBinding);


         Binding endBinding = new Binding();
         endBinding.Source = this;
         endBinding.Path = new PropertyPath(ZoomValueProperty);
         endBinding.Converter = new ZoomToLeftEndPointConverter();
         endBinding.ConverterParameter = new double[] { thickness, val / UnitsPxDistance };
         BindingOperations.SetBinding(line,
                                      LineGeometry.EndPointProperty, endBinding);
         return line;
      }
      private LineGeometry BuildTopLine(double thickness, double val)
      {
         LineGeometry line = new LineGeometry();

         Binding startBinding = new Binding();
         startBinding.Source = this;
         startBinding.Path = new PropertyPath(ZoomValueProperty);
         startBinding.Converter = new ZoomToStartPointConverter();
         startBinding.ConverterParameter = val / UnitsPxDistance;
         BindingOperations.SetBinding(line,
                                      LineGeometry.StartPointProperty, startBinding);


         Binding endBinding = new Binding();
         endBinding.Source = this;
         endBinding.Path = new PropertyPath(ZoomValueProperty);
         endBinding.Converter = new ZoomToEndPointConverter();
         endBinding.ConverterParameter = new double[] { thickness, val / UnitsPxDistance };
         BindingOperations.SetBinding(line,
                                      LineGeometry.EndPointProperty, endBinding);
         return line;
      }
      private FormattedText BuildFormatedText(double val)
      {
         try
         {
            //we need culture info that depend from current point of time
            FormattedText formatedText = new FormattedText(val.ToString("F"), System.Globalization.CultureInfo.CurrentCulture,
                                                           FlowDirection.LeftToRight,
                                                           new Typeface("Arial"),
                                                           RulerThickness / 4,
                                                           Brushes.DimGray);

            formatedText.SetFontWeight(FontWeights.Regular);
            formatedText.TextAlignment = TextAlignment.Center;
            return formatedText;

         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }

         // Reached only after a logged failure.
         return null;
      }
      /// <summary>
      /// building and storing all text geometries in look up dictionary 
      /// </summary>
      /// <param name="step">step with formula for adding textgeometries to draw collection</param>
      private void BuildLookUpLeftTextGeometries(int step)
      {
         //clear dictionary
         LookUpLeftTextGeometries.Clear();

         //index data
         double i;
         int index;

         //mremember origin point - we don't need to check changes of origin point in this function
         Point origin = OriginPoint;
         // Keys are (int) of the scaled position, starting at origin mod step. Readers must walk
         // the same sequence, or the dictionary lookup throws KeyNotFoundException.
         for (i = (origin.Y * UnitsPxDistance * subunitScale) % step;
               i <= this.Height * UnitsPxDistance * subunitScale;
               i += step)
         {
            index = (int)i;

            //add new geometrty to storage
            LookUpLeftTextGeometries[index] = BuildFormatedText(i / subunitScale - OriginPoint.Y * UnitsPxDistance).BuildGeometry(new Point(0, 0));
            //create transformation group for text geometry
            LookUpLeftTextGeometries[index].Transform = new TransformGroup();
            //respect that it is left ruler
            (LookUpLeftTextGeometries[index].Transform as TransformGroup).Children.Add(new RotateTransform(-90));

            //add translation transformationfor current text geometry 
            TranslateTransform tt = new TranslateTransform();
            (LookUpLeftTextGeometries[index].Transform as TransformGroup).Children.Add(tt);


            MultiBinding mb = new MultiBinding();
            Binding zoomBinding = new Binding();
            zoomBinding.Source = this;
            zoomBinding.Path = new PropertyPath(ZoomValueProperty);
            mb.Bindings.Add(zoomBinding);

            Binding unitPXBinding = new Binding();
            unitPXBinding.Source = this;
            unitPXBinding.Path = new PropertyPath(UnitsPxDistanceProperty);
            mb.Bindings.Add(unitPXBinding);

            mb.Converter = new ZoomAndUnitsPxTotextXPositionConverter();
            mb.ConverterParameter = i / subunitScale;
            BindingOperations.SetBinding(tt,
                                         TranslateTransform.YProperty, mb);

            Binding rulerThicknessBinding = new Binding();
            rulerThicknessBinding.Source = this;
            rulerThicknessBinding.Path = new PropertyPath(RulerThicknessProperty);
            rulerThicknessBinding.Converter = new RulerThicknessToTextYPositionConverter();
            rulerThicknessBinding.ConverterParameter = 0.5;

            BindingOperations.SetBinding(tt,
                                         TranslateTransform.XProperty, rulerThicknessBinding);
         }
         // The step and unit level are stored so that later calls can tell whether this cache is
         // still usable.
         leftStep = step;
         // remember current unit level
         leftUnitLevel = subunitScale;
      }
      /// <summary>
      /// building and storing all text geometries in look up dictionary 
      /// </summary>
      /// <param name="step">step with formula for adding textgeometries to draw collection</param>
      private void BuildLookUpTopTextGeometries(int step)
      {
         //clear dictionary
         LookUpTopTextGeometries.Clear();

         //index data
         double i;
         int index;

         //mremember origin point - we don't need to check changes of origin point in this function
         Point origin = OriginPoint;
         // This works the same way as the left cache, but along X and Width.
         for (i = (origin.X * UnitsPxDistance * subunitScale) % step;
               i <= this.Width * UnitsPxDistance * subunitScale;
               i += step)
         {
            index = (int)i;

            //add new geometrty to storage
            LookUpTopTextGeometries[index] = BuildFormatedText(i / subunitScale - OriginPoint.X * UnitsPxDistance).BuildGeometry(new Point(0, 0));
            //create transformation group for text geometry
            LookUpTopTextGeometries[index].Transform = new TransformGroup();
            //add translation transformation
            (LookUpTopTextGeometries[index].Transform as TransformGroup).Children.Add(new TranslateTransform());

            MultiBinding mb = new MultiBinding();
            Binding zoomBinding = new Binding();
            zoomBinding.Source = this;
            zoomBinding.Path = new PropertyPath(ZoomValueProperty);
            mb.Bindings.Add(zoomBinding);

            Binding unitPXBinding = new Binding();
            unitPXBinding.Source = this;
            unitPXBinding.Path = new PropertyPath(UnitsPxDistanceProperty);
            mb.Bindings.Add(unitPXBinding);

            mb.Converter = new ZoomAndUnitsPxTotextXPositionConverter();
            mb.ConverterParameter = i / subunitScale;
            BindingOperations.SetBinding((LookUpTopTextGeometries[index].Transform as TransformGroup).Children[0],
                                         TranslateTransform.XProperty, mb);

            Binding rulerThicknessBinding = new Binding();
            rulerThicknessBinding.Source = this;
            rulerThicknessBinding.Path = new PropertyPath(RulerThicknessProperty);
            rulerThicknessBinding.Converter = new RulerThicknessToTextYPositionConverter();
            rulerThicknessBinding.ConverterParameter = 0.5;

            BindingOperations.SetBinding((LookUpTopTextGeometries[index].Transform as TransformGroup).Children[0],
                                         TranslateTransform.YProperty, rulerThicknessBinding);

         }
         // remember current step 
         topStep = step;
         // remember current unit level
         topUnitLevel = subunitScale;
      }

      /// <summary>
      /// BuildGeometry of coordinate system
      /// </summary>
      private void BuildGeometry()
      {
         try
         {
            //get rid of built geometries
            topRulerGeometry.Children.Clear();
            leftRulerGeometry.Children.Clear();

            //if this element is hide or collapsed then just go out of function
            if (Visibility != Visibility.Visible)
               return;

            //coerce relative unit distance depend on unitDivisions
            double countStepRelative = (double)countStep / UnitDivisions;

            //calculate initial index for start build
            int horIndex = -(int)(OriginPoint.X * UnitsPxDistance * UnitDivisions * subunitScale / (UnitDivisions * countStepRelative));

            // The first tick is placed at origin mod step, so a tick always lands on the origin
            // itself.
            double iterval = (OriginPoint.X * UnitsPxDistance * subunitScale) % countStepRelative;

            //iterate on all iterval values
            //
            //trick here. Not all division are multiplirers of "countStep" (step for current ruler scale
            //we know that division by "10" has the highest thickness
            //division by "5" has second highness
            //and division by "2" goes last
            // the order is "10","5","2","2","2","2"
            while (iterval <= this.Width * UnitsPxDistance * subunitScale)
            {
               double thickness;
               //calculate thickness depend on horIndex
               if (horIndex % UnitDivisions == 0)
                  thickness = RulerThickness / 2;
               else
                  if (((UnitDivisions % 2) == 0) && (horIndex % (UnitDivisions / 2)) == 0)
                     thickness = RulerThickness * 3 / 8; // 0.75
                  else
                     thickness = RulerThickness / 4; // 0.5


               // add new line geometry of coordinate system
               topRulerGeometry.Children.Add(BuildTopLine(thickness, iterval / subunitScale));
               iterval += countStepRelative;
               horIndex++;
            }


            //the same function to build left ruler geometry

            //calculate initial index for start build
            int vertIndex = -(int)(OriginPoint.Y * UnitsPxDistance * UnitDivisions * subunitScale / (UnitDivisions * countStepRelative));

            iterval = (OriginPoint.Y * UnitsPxDistance * subunitScale) % countStepRelative;
            while (iterval <= this.Height * UnitsPxDistance * subunitScale)
            {
               double thickness;

               if (vertIndex % UnitDivisions == 0)
                  thickness = RulerThickness / 2;
               else
                  if (((UnitDivisions % 2) == 0) && (vertIndex % (UnitDivisions / 2)) == 0)
                     thickness = RulerThickness * 3 / 8;
                  else
                     thickness = RulerThickness / 4;


               // add new line geometry of coordinate system
               leftRulerGeometry.Children.Add(BuildLeftLine(thickness, iterval / subunitScale));

               iterval += countStepRelative;
               vertIndex++;
            }
         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }
      }

      /// <summary>
      /// BuildGeometry of text geometries
      /// </summary>
      private void BuildLeftTextGeometries()
      {
         Rect drawRectangle = new Rect(AdornedElement.DesiredSize);
         drawRectangle.X = -leftTranslate.X;
         drawRectangle.Y = -leftTranslate.Y;

         //step - distance between text geometries
         int step = countStep;
         //sum of text geometries bounds. used to coerce step and iteraqte left text geometries according to our drawing area
         double sum = 0;

         ///rebuild Look Up if step count or unit level are different
         if(leftStep > step || leftUnitLevel != subunitScale)
         {
            BuildLookUpLeftTextGeometries(step);
            leftRulerTextGeometry.Children.Clear();
         }

         double i, iStart,iEnd;
         //start and end indecies
         iStart = (OriginPoint.Y * UnitsPxDistance*subunitScale) % step - (int)(leftTranslate.Y * UnitsPxDistance / ZoomValue /step) * step;
         iEnd = Math.Min(iStart + drawRectangle.Height * UnitsPxDistance / ZoomValue,this.Height * UnitsPxDistance * subunitScale);

         //calculte sum of looked up text geometry bounds
         for (i = iStart; i <= iEnd; i += step)
         {
            sum += LookUpLeftTextGeometries[(int)i].Bounds.Height;
         }
         //if calculated sum more then width of drawarea then coerce step and recalculate sum
         if (this.Height < sum)
         {
            step = LookUpStepsPrevious[step];
            iStart = (OriginPoint.Y * UnitsPxDistance*subunitScale) % step - (int)(leftTranslate.Y * UnitsPxDistance / ZoomValue / step) * step;
            iEnd = Math.Min(iStart + drawRectangle.Height * UnitsPxDistance / ZoomValue, this.Height * UnitsPxDistance * subunitScale);

            leftRulerTextGeometry.Children.Clear();
         }

         // Labels outside the visible rectangle are removed first. The loop below then adds only
         // the labels that are missing, so one geometry is never added twice.
         List<Geometry> toRemove = new List<Geometry>();
         foreach (var geometry in leftRulerTextGeometry.Children)
         {
            if (!geometry.Bounds.IntersectsWith(drawRectangle))
               toRemove.Add(geometry);
         }
         foreach (var geometry in toRemove)
         {
            leftRulerTextGeometry.Children.Remove(geometry);
         }

         for (i = iStart; i <= iEnd; i += step)
         {
            if (!leftRulerTextGeometry.Children.Contains(LookUpLeftTextGeometries[(int)i]))
               leftRulerTextGeometry.Children.Add(LookUpLeftTextGeometries[(int)i]);
         }

      }
      private void BuildTopTextGeometries()
      {
         //describe draw area
         Rect drawRectangle = new Rect(AdornedElement.DesiredSize);
         drawRectangle.X = -topTranslate.X;
         drawRectangle.Y = -topTranslate.Y;

         //step - distance between text geometries
         int step = countStep;

         ///rebuild Look Up if step count or unit level are different
         if (topStep > step || topUnitLevel != subunitScale)
         {
            BuildLookUpTopTextGeometries(step);
            topRulerTextGeometry.Children.Clear();
         }
         //sum of text geometries bounds. used to coerce step and iteraqte top text geometries according to our drawing area
         double sum = 0;

         double i, iStart,iEnd;
         //start and end indecies
         iStart = (OriginPoint.X*UnitsPxDistance*subunitScale) % step - (int)(topTranslate.X * UnitsPxDistance / ZoomValue / step) * step;
         iEnd = Math.Min(this.Width * UnitsPxDistance * subunitScale, iStart + drawRectangle.Width * UnitsPxDistance / ZoomValue);

         //calculte sum of looked up text geometry bounds
         for (i = iStart; i <= iEnd; i += step)
         {
            sum += LookUpTopTextGeometries[(int)i].Bounds.Width;
         }
         //if calculated sum more then width of drawarea then coerce step and recalculate sum
         if (this.Width < sum)
         {
            step = LookUpStepsPrevious[step];
            iStart = (OriginPoint.X * UnitsPxDistance * subunitScale) % step - (int)(topTranslate.X * UnitsPxDistance / ZoomValue / step) * step;
            iEnd = Math.Min(this.Width * UnitsPxDistance*subunitScale, iStart + drawRectangle.Width * UnitsPxDistance / ZoomValue);
            topRulerTextGeometry.Children.Clear();
         }


         // Off-screen labels are removed before the visible ones are added.
         List<Geometry> toRemove = new List<Geometry>();
         foreach (var geometry in topRulerTextGeometry.Children)
         {
            if (!geometry.Bounds.IntersectsWith(drawRectangle))
               toRemove.Add(geometry);
         }
         foreach (var geometry in toRemove)
         {
            topRulerTextGeometry.Children.Remove(geometry);
         }

         for (i = iStart; i <= iEnd; i += step)
         {
            if (!topRulerTextGeometry.Children.Contains(LookUpTopTextGeometries[(int)i]))
               topRulerTextGeometry.Children.Add(LookUpTopTextGeometries[(int)i]);
         }
      }

      /// <summary>
      /// BuildGeometry of text geometries
      /// </summary>
      private void BuildTextGeometries()
      {
         try
         {
            //if this element is hide or collapsed then just go out of function
            if (Visibility != Visibility.Visible)
               return;
             BuildTopTextGeometries();
            BuildLeftTextGeometries();

         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }
      }

      /// <summary>
      /// Overrided OnRender function to draw custom provided coordinate system
      /// </summary>
      /// <param name="drawingContext">DrawingContext</param>
      protected override void OnRender(DrawingContext drawingContext)
      {
         try
         {
            // Drawing order matters: background first, then ticks, then labels, and the red cursor
            // marker last so it stays on top.
            Rect drawRectangle = new Rect(AdornedElement.DesiredSize);
            renderBrush.Opacity = 0.5;
            topRectangle.Rect = new Rect(0, 0, drawRectangle.Width, RulerThickness);
            leftRectangle.Rect = new Rect(0, 0, RulerThickness, drawRectangle.Height);
            drawingContext.DrawGeometry(renderBrush, null, topRectangle);
            drawingContext.DrawGeometry(renderBrush, null, leftRectangle);


            drawingContext.DrawGeometry(renderBrush, renderPen, topRulerGeometry);
            drawingContext.DrawGeometry(renderBrush, renderPen, leftRulerGeometry);

            drawingContext.DrawGeometry(Brushes.Black, textPen, topRulerTextGeometry);
            drawingContext.DrawGeometry(Brushes.Black, textPen, leftRulerTextGeometry);

            drawingContext.DrawGeometry(Brushes.Red, redPen, topLineGeometry);
            drawingContext.DrawGeometry(Brushes.Red, redPen, leftLineGeometry);

         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }
      }

      protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
      {
         try
         {
            base.OnPropertyChanged(e);

            // Nothing is rebuilt before Loaded, because the Loaded handler performs the first full
            // build.
            if (!this.IsLoaded) return;

            // Old values are captured before CalculateStep so a change of scale can be detected
            // afterwards.
            int oldStepCoount = countStep;
            double oldSubunitScale = subunitScale;
            double oldUnitDivisions = UnitDivisions;

            bool recalculateGeometry = false;
            bool recalculateTextGeometry = false;
            //trick to make text gemetries more efficient
            if (e.Property == UnitsPxDistanceProperty || e.Property == OriginPointProperty)
            {
               topStep = int.MaxValue;
               leftStep = int.MaxValue;
            }
            //trick to make text gemetries more efficient
            if (e.Property == FrameworkElement.WidthProperty)
            {
               topStep = int.MaxValue;
            }
            if (e.Property == FrameworkElement.HeightProperty)
            {
               leftStep = int.MaxValue;
            }



            if (e.Property == ZoomValueProperty ||
                e.Property == FrameworkElement.WidthProperty ||
                e.Property == UnitsPxDistanceProperty)
            {
               //calculate a new mouse coordinate
               CalculateCurentPosition();
               //coerce scale
               CalculateStep();
               //what will we rebuild
               if (countStep != oldStepCoount ||
                     subunitScale != oldSubunitScale ||
                     oldUnitDivisions != UnitDivisions)
               {
                  // Zoom alone rebuilds ticks only when the step, the scale or the number of
                  // divisions actually changed. Otherwise the bound end points already follow the
                  // zoom.
                  recalculateTextGeometry = recalculateGeometry = true;
               }
            }

            //if zoom changed then rebuild top and left text geometry
            if (e.Property == ZoomValueProperty)
            {
               // Labels are rebuilt on every zoom change, because the visible range shifts even
               // when the step stays the same.
               recalculateTextGeometry = true;
            }


            //whether to rebuild geometries
            if (e.Property == UnitsPxDistanceProperty ||
                e.Property == RulerThicknessProperty ||
                e.Property == FrameworkElement.HeightProperty ||
                e.Property == OriginPointProperty ||
                e.Property == UIElement.VisibilityProperty ||
                e.Property == FrameworkElement.WidthProperty
               )
            {
               recalculateTextGeometry = recalculateGeometry = true;
            }

            // Tick geometry is built before the labels, matching the order used in Loaded.
            if (recalculateGeometry)
               BuildGeometry();
            if (recalculateTextGeometry)
               BuildTextGeometries();
         }
         catch (Exception ex)
         {
            if (RulerModule.C2Logger != null)
               RulerModule.C2Logger.Error("Ruler error", ex);
         }
      }

      #endregion
   }
}
