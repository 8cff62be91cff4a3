namespace CapSure2.DrawingTool.Draw
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using CapSure2.Core.Annotation.Abstract;

    /// <summary>
    /// element for drawing labels
    /// </summary>
    public class LabelObject : FormattedTextObjectDraw
    {
        #region AttachedProperty
        /// <summary>
        /// Registers the text and visible dependency properties.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(LabelObject),
            new UIPropertyMetadata(""));

        /// <summary>
        /// False by default, so a new label draws nothing until it is made visible.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
           DependencyProperty.Register("Visible", typeof(bool), typeof(LabelObject),
           new UIPropertyMetadata(false));

        #endregion

        #region Declarations

        private Point position;
        private Geometry labelGeometry;

        #endregion

        // constructors

        /// <summary>
        /// Initializes a new instance of the LabelObject class.
        /// </summary>
        /// <param name="dynamictext">The label text.</param>
        public LabelObject(string dynamictext)
            : base()
        {
            this.Text = dynamictext;
            this.labelGeometry = null;
            this.position = new Point(0, 0);
            this.OnPointSetEvent += new OnPointSet(this.LabelObject_OnPointSetEvent);
        }

        public LabelObject() : this("")
        {
        }

        public Point Position
        {
            get { return position; }
            set
            {
                position = value;
                BuildGeometry();
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A null new value, such as Text set to null, leaves the current geometry as it is.
            if (e.NewValue == null)
            {
                return;
            }

            // rebuild when the text was set to empty, so the old text is removed
            if (e.Property == LabelObject.TextProperty &&
                (e.NewValue as string) == string.Empty)
            {
                BuildGeometry();
                return;
            }

            // Any other change rebuilds, including Visible, Position-related font properties and
            // non-empty Text.
            BuildGeometry();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        /// <value>The label text.</value>
        [Bindable(true)]
        public string Text// Label text for the dynamic label
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="LabelObject"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        #endregion

        #region Methods

        private void LabelObject_OnPointSetEvent(int index)
        {
            // The point is read before the switch, so the index must be valid in points even
            // though only index 0 is used.
            Point p = this.points[index];
            switch (index)
            {
                case 0:
                    this.position = p;
                    this.BuildGeometry();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the geometry.
        /// </summary>
        public void BuildGeometry()
        {
            // first remove old geometry
            if (this.labelGeometry != null &&
                base.TextGeomGroup.Children.Contains(this.labelGeometry))
                base.TextGeomGroup.Children.Remove(this.labelGeometry);

            // Old geometry is always removed first, so a hidden label leaves nothing in the group,
            // and setting Visible back to true rebuilds and shows it again.
            if (this.Visible == true)
            {
                // A null Text is drawn as empty. Weight and style are applied to the whole text
                // after the typeface is built from the family name alone.
                FormattedText text = new FormattedText(this.Text == null ? "" : this.Text, System.Globalization.CultureInfo.CurrentUICulture,
                    System.Windows.FlowDirection.LeftToRight, new Typeface(this.FontFamily.Source), this.FontSize, this.FontBrush);

                text.SetFontWeight(this.FontWeight);
                text.SetFontStyle(this.FontStyle);

                // Stroke and fill use the same brush, so the glyph outlines appear solid.
                this.TextPath.Stroke = this.FontBrush;
                this.TextPath.Fill = this.FontBrush;

                // The position becomes the top-left corner of the text's layout box.
                this.labelGeometry = text.BuildGeometry(this.position);
                base.TextGeomGroup.Children.Add(this.labelGeometry);
            }
        }

        #endregion
    }
}
