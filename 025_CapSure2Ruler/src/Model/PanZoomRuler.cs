/*
 * Adds Zoom and Padding, so the visible tick range starts at Padding / Zoom and spans Distance /
 * Zoom. It also picks a tick spacing that keeps labels from overlapping. CalculateStep measures
 * the wider end label, raises Step by decades until the labels fit, then picks Depth, the number
 * of tenfold subdivisions of Unit * Step that still fit. OnPropertyChanged reruns this and
 * rebuilds lines, then text, whenever Zoom, Padding, Distance, ScaleFactor, Origin or Unit
 * changes.
 */
using System.Collections.Generic;
using System.Windows;
using System;

namespace CapSure2.Ruler.Model
{
    public class PanZoomRuler : ConcreteRuler
    {
        public static readonly DependencyProperty DepthProperty;
        public static readonly DependencyProperty StepProperty;
        public static readonly DependencyProperty ZoomProperty;
        public static readonly DependencyProperty PaddingProperty;

        /// <summary>
        /// Step ladder 1, 5, 10, 50, 100 and so on, filled by CalculateSteps.
        /// </summary>
        private static Dictionary<int, int> LookUpStepsPrevious = new Dictionary<int, int>();
        private static Dictionary<int, int> LookUpStepsNext = new Dictionary<int, int>();

        /// <summary>
        /// Multiplies by 5 and 2 in turn. Each pass writes previous→val and val→previous, and the
        /// next pass overwrites val's entry, so 1 maps to 5, 5 to 10 and 10 to 50. Only the final
        /// value keeps its backward entry.
        /// </summary>
        private static void CalculateSteps()
        {
            int previous = 1;
            int val = previous;

            for (int i = 0; i < 30; i++)
            {
                if (i % 2 == 0)
                {
                    val = val * 5;
                }
                else
                {
                    val = val * 2;
                }

                LookUpStepsPrevious[previous] = val;
                LookUpStepsPrevious[val] = previous;
                previous = val;
            }
        }

        static PanZoomRuler()
        {
            DepthProperty = DependencyProperty.Register("Depth", typeof(int), typeof(PanZoomRuler), new UIPropertyMetadata(1));
            StepProperty = DependencyProperty.Register("Step", typeof(int), typeof(PanZoomRuler), new UIPropertyMetadata(1));
            ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(PanZoomRuler), new UIPropertyMetadata(1.0));
            PaddingProperty = DependencyProperty.Register("Padding", typeof(double), typeof(PanZoomRuler), new UIPropertyMetadata(0.0));
            CalculateSteps();
        }

        public int Depth
        {
            get { return (int)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }

        public int Step
        {
            get { return (int)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }
        public double Padding
        {
            get { return (double)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public PanZoomRuler(UIElement el, RulerType type)
            : base(el, type)
        {
            // While Distance is still zero or negative, CalculateStep returns at once, leaving
            // Step and Depth as they are.
            CalculateStep();
        }

        protected void CalculateStep()
        {
            if (Distance <= 0.0)
            {
                return;
            }
            bool increase = false;
            Step = 1;
            Depth = 0;
            double max = double.MaxValue;

            double deductor = 0.0;

            do
            {
                increase = false;
                // deductor counts the Unit * Step intervals in the visible span, and max is that
                // count times the wider of the first and last label along the axis. base.BuildText
                // is ConcreteRuler's, so measuring bypasses OptimizedPanZoomRuler's cache. Step
                // grows while max is at least Distance.
                deductor = Distance / Zoom / (Unit * Step);

                if (RulerPosition == RulerType.Top || RulerPosition == RulerType.Bottom)
                {
                    max = deductor * Math.Max(base.BuildText(GetEndPosition(Unit * Step)).Bounds.Width, base.BuildText(GetStartPosition(Unit * Step)).Bounds.Width);
                }
                else
                {
                    max = deductor * Math.Max(base.BuildText(GetEndPosition(Unit * Step)).Bounds.Height, base.BuildText(GetStartPosition(Unit * Step)).Bounds.Height);
                }

                if (max >= Distance && Distance > 0.0)
                {
                    // When the next ladder value is five times Step, Step skips one value further.
                    // From 1 it goes to 10, and from 10 to 100, so Step grows by decades.
                    if ((LookUpStepsPrevious[Step] / Step) % 5 == 0)
                    {
                        Step = LookUpStepsPrevious[LookUpStepsPrevious[Step]];
                    }
                    else
                    {
                        Step = LookUpStepsPrevious[Step];
                    }

                    increase = true;
                }
            }
            while (increase);

            // Depth ends as the largest d with max * 10^d <= Distance. With max 30 and Distance
            // 400, d 0 and 1 pass and 2 fails, leaving Depth 1. Values above 5 throw.
            do
            {
                increase = false;
                if (max * Math.Pow(10.0, Depth) <= Distance)
                {
                    Depth += 1;
                    increase = true;
                }
            } while (increase);
            Depth -= 1;
            if (Depth > 5)
            {
                throw new Exception("Invalid Depth");
            }
        }

        protected override void BuildLinesGeometry()
        {
            this.LinesGeometry.Children.Clear();
            double lineLength = LineLength;
            // The minor tick spacing is Unit * Step / 10^Depth. A Depth of -1 makes the spacing
            // Unit * Step * 10.
            for (double position = GetStartPosition(Unit * Step); position <= GetEndPosition(Unit * Step); position += Unit * Step / Math.Pow(10.0, Depth))
            {
                LinesGeometry.Children.Add(BuildLine(position, lineLength));
            }
        }

        protected override void BuildTextGeometry()
        {
            this.TextGeometry.Children.Clear();
            for (double position = GetStartPosition(Unit * Step); position <= GetEndPosition(Unit * Step); position += Unit * Step / Math.Pow(10.0, Depth))
            {
                this.TextGeometry.Children.Add(BuildText(position));
            }
        }

        public override double GetDisplayValue(double position)
        {
            return base.GetDisplayValue(position);
        }

        /// <summary>
        /// Runs the base handler first. Step and Depth are not in the list, so the assignments
        /// inside CalculateStep do not re-enter this block. Because it is virtual, it also runs
        /// while the ConcreteRuler constructor sets Origin, Unit and the Distance binding.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ZoomProperty || e.Property == PaddingProperty || e.Property == ConcreteRuler.DistanceProperty || e.Property == ConcreteRuler.ScaleFactorProperty || e.Property == ConcreteRuler.OriginProperty || e.Property == ConcreteRuler.UnitProperty)
            {
                CalculateStep();
                BuildLinesGeometry();
                BuildTextGeometry();
            }
        }

        /// <summary>
        /// Padding / Zoom floored to a step, plus ConcreteRuler's Origin-aligned offset: Padding
        /// 250, Zoom 2, step 10 and Origin 0 give 120. The method is declared new, so calls through
        /// a ConcreteRuler reference reach the base version.
        /// </summary>
        public new double GetStartPosition(double step)
        {
            double val = HelpFunctions.Floor(Padding / Zoom, step) + base.GetStartPosition(step);
            return val;
        }

        /// <summary>
        /// With start 120, Distance 400 and Zoom 2, Floor(200, 10) adds 200, giving an end of 320.
        /// Like GetStartPosition, this hides ConcreteRuler's version instead of overriding it.
        /// </summary>
        public double GetEndPosition(double step)
        {
            return GetStartPosition(step) + HelpFunctions.Floor(Distance / Zoom, step);
        }

    }
}
