/*
 * Draws text labels as geometry on an annotation layer. LabelObject turns its Text into glyph
 * outlines at Position and adds them to the inherited TextGeomGroup while Visible is true,
 * rebuilding whenever a dependency property changes, the position moves or point 0 is set.
 * AlignedStaticLabel rebuilds the same way, then moves itself to the left, centre or right and the
 * top or bottom of its parent Canvas. DateLabel runs a timer that formats the current date and
 * time on a worker thread and hands the string to the UI thread, where assigning Text triggers the
 * rebuild and realignment.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CapSure2.Core.Annotation.Abstract;
using CapSure2.Core.UserInterface;
using System.Globalization;

namespace CapSure2.Annotation.Objects
{
    public class LabelObject : FormattedTextObjectDraw
    {
        public static readonly DependencyProperty TextProperty =
                DependencyProperty.Register("Text", typeof(string), typeof(LabelObject),
                    new UIPropertyMetadata("", null));

        /// <summary>
        /// Defaults to false, so a new label draws nothing until something turns it on, such as the
        /// settings panel's checkbox binding.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
                DependencyProperty.Register("Visible", typeof(bool), typeof(LabelObject),
                    new UIPropertyMetadata(false, null));

        /// <summary>
        /// Origin handed to FormattedText.BuildGeometry, which puts the top-left corner of the text
        /// there.
        /// </summary>
        private Point position;
        /// <summary>
        /// The geometry this label last added to TextGeomGroup, kept so the next rebuild removes
        /// exactly that entry instead of stacking copies.
        /// </summary>
        private System.Windows.Media.Geometry labelGeometry;

        /// <summary>
        /// This is a plain CLR property, so assigning it rebuilds the geometry directly rather than
        /// going through OnPropertyChanged. AlignedStaticLabel relies on this to move itself from
        /// inside OnPropertyChanged without re-entering it.
        /// </summary>
        public Point Position 
        { 
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
                BuildGeometry();
            }
        }

        /// <summary>
        /// Any dependency property change with a non-null new value, whether Text, Visible or
        /// another one, redraws the label.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            BuildGeometry();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public LabelObject(string dynamictext)
        {
            this.Text = dynamictext;
            this.labelGeometry = null;
            this.position = new Point(0.0d, 0.0d);

            this.OnPointSetEvent += new OnPointSet(LabelObject_OnPointSetEvent);
        }

        /// <summary>
        /// Only the first point places the label; other indices are ignored.
        /// </summary>
        void LabelObject_OnPointSetEvent(int index)
        {
            Point pt = points[index];

            switch (index)
            {
                case 0:
                    position = pt;
                    BuildGeometry();
                    break;
            }
        }

        public LabelObject()
            : this("")
        {
        }

        /// <summary>
        /// The previous geometry is always removed first, so turning Visible off leaves nothing
        /// drawn instead of a stale copy. A null Text is drawn as an empty string.
        /// </summary>
        public void BuildGeometry()
        {
            if(labelGeometry != null && base.TextGeomGroup.Children.Contains(labelGeometry))
            {
                base.TextGeomGroup.Children.Remove(labelGeometry);
            }

            if (this.Visible)
            {
                FormattedText formattedText = new FormattedText(this.Text == null?"":this.Text,
                    CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface(this.FontFamily.Source),
                    this.FontSize,
                    this.FontBrush);

                formattedText.SetFontWeight(this.FontWeight);
                formattedText.SetFontStyle(this.FontStyle);
                
                // Both stroke and fill take the font brush so the glyph outlines render as solid
                // text.
                base.TextPath.Stroke = this.FontBrush;
                base.TextPath.Fill = this.FontBrush;

                this.labelGeometry = formattedText.BuildGeometry(this.position);

                base.TextGeomGroup.Children.Add(this.labelGeometry);
            }
        }
    }

    public class AlignedStaticLabel: LabelObject
    {
        /// <summary>
        /// Alignment uses the bounds after the base rebuild, so it always matches the current text
        /// size. Horizontally the margin is 2 % of the parent Canvas width, and a parent that is
        /// not a Canvas counts as width 0. For an 800-wide canvas and 100-wide text the margin is
        /// 16, so X becomes 16 for Left, 350 for Center (which uses no margin) and 684 for Right.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            Rect bound = base.TextPath.Data.Bounds;

            // Empty bounds mean the path holds no geometry, and the position is then left as it
            // is.
            if (bound != Rect.Empty)
            {
                double width = 0;

                if(base.TextPath.Parent is Canvas)
                {
                    width = ((base.TextPath.Parent as Canvas).ActualWidth);
                }

                double margin = width * 0.02;

                Point pt = Position;

                switch (HAlignement)
                {
                    case HAlign.Left:
                        pt.X = 0 + margin;
                        break;

                    case HAlign.Center:
                        pt.X = (width - bound.Width) / 2;
                        break;

                    case HAlign.Right:
                        pt.X = (width) - bound.Width - margin;
                        break;
                }

                // Setting Position rebuilds the geometry at the new X, so the vertical pass below
                // reads the bounds again.
                Position = pt;
            }

            Rect boundV = base.TextPath.Data.Bounds;
            
            if (boundV != Rect.Empty)
            {
                double height = 0;
                
                if (base.TextPath.Parent is Canvas)
                {
                    height = ((base.TextPath.Parent as Canvas).ActualHeight);
                }
                
                // At height 600 the margin is 12, so Top puts Y at 12 and Bottom, for text 20
                // high, puts it at 600 - 20 - 12 = 568.
                double margin = height * 0.02;
                Point pt = Position;

                switch (VAlignement)
                {
                    case VAlign.Top:
                        pt.Y = 0 + margin;
                        break;

                    case VAlign.Bottom:
                        pt.Y = height - boundV.Height - margin;
                        break;
                }

                Position = pt;
            }
        }

        public enum HAlign { Left, Center, Right }
        public enum VAlign { Top, Bottom }

        public HAlign HAlignement
        {
            get { return (HAlign)GetValue(HAlignementProperty); }
            set { SetValue(HAlignementProperty, value); }
        }

        public VAlign VAlignement
        {
            get { return (VAlign)GetValue(VAlignementProperty); }
            set { SetValue(VAlignementProperty, value); }
        }

        public static readonly DependencyProperty HAlignementProperty =
            DependencyProperty.Register("Alignement", typeof(HAlign), typeof(AlignedStaticLabel),
                new UIPropertyMetadata(HAlign.Left, null));

        /// <summary>
        /// Together with the Left default above, a new label sits at the bottom left.
        /// </summary>
        public static readonly DependencyProperty VAlignementProperty =
            DependencyProperty.Register("VAlignement", typeof(VAlign), typeof(AlignedStaticLabel),
                new UIPropertyMetadata(VAlign.Bottom, null));

        public AlignedStaticLabel()
        {
        }
    }

    public class DateLabel : AlignedStaticLabel
    {
        public IUserInterface ui
        {
            get;
            set;
        }

        private delegate void SetTextDelegate(string txt);
        StringBuilder text;
        System.Action tickAction;
        /// <summary>
        /// Both flags are read on the timer thread each tick: UseUtc picks UTC over local time, and
        /// Extended picks the long date pattern over the short one.
        /// </summary>
        public volatile bool UseUtc;
        public volatile bool Extended;

        /// <summary>
        /// The time format is tied to the timer interval: 50 ms shows hundredths, any other
        /// interval shows whole seconds. The System.Timers.Timer default of 100 ms makes this start
        /// out false.
        /// </summary>
        public bool ShowMiliseconds
        {
            get
            {
                bool b = this.timer.Interval == 50;

                return b;
            }
            set
            {
                if (value)
                {
                    this.timer.Interval = 50;
                }
                else
                {
                    this.timer.Interval = 100;
                }
            }
        }

        private System.Timers.Timer timer = new System.Timers.Timer();

        public DateLabel() 
        { 
            // Runs on the label's dispatcher. Exceptions from setting Text are swallowed, and the
            // next tick tries again.
            this.tickAction = () =>
            {
                try
                {
                    SetText(text.ToString());
                }
                catch (Exception)
                { 
                }
            };

            this.timer = new System.Timers.Timer();
            this.timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
            // Ticking starts at construction, possibly before ui or the flags are set; until ui is
            // assigned the culture name stays empty.
            this.timer.Start();
        }

        private void SetText(string txt)
        {
            Text = txt;
        }

        private string theCulture = String.Empty;

        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (ui != null)
            {
                // Invoke blocks this timer thread until the skin's dispatcher has read the active
                // language name, so the culture below is built from the current value.
                this.ui.ActiveSkin.Dispatcher.Invoke(new Action(() =>
                    {
                        theCulture = this.ui.ActiveSkin.ActiveLanguage.InternalName;
                    }),
                    System.Windows.Threading.DispatcherPriority.Background);
            }

            // An empty name gives the invariant culture.
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture(theCulture);

            var dt = UseUtc ? DateTime.UtcNow : DateTime.Now;

            var datepart = Extended
               ? dt.ToString("D", culture)
               : dt.ToString("d", culture);

            // The ff specifier gives hundredths, so a tick shows a time such as 13:05:09:42.
            var timepart = ShowMiliseconds
               ? dt.ToString("HH:mm:ss:ff", culture)
               : dt.ToString("HH:mm:ss", culture);

            // Each tick builds a new string and queues the update at ContextIdle. Text is a
            // dependency property and must be set on the label's own thread, where the change
            // redraws and realigns the label.
            this.text = new StringBuilder(datepart + "  " + timepart);
            this.Dispatcher.BeginInvoke(this.tickAction, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
    }
}
