/*
 * Ties a panel of font, colour, style, text and alignment controls to dependency properties on a
 * title label and a date label, so that edits in the panel reach the drawn objects. Callers assign
 * either or both objects through the two properties, and the Loaded handler then calls
 * BindControls. BindControls makes one two-way binding per property, with the panel control as
 * source and the label as target. The date label's UTC and extended-format settings are not bound:
 * BindControls copies them into radio buttons once, and the Checked handlers write them back.
 */
using CapSure2.Annotation.Converters;
using CapSure2.Annotation.Objects;
using CapSure2.Core.Annotation.Abstract;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CapSure2.Annotation
{
    /// <summary>
    /// Interaction logic for StaticLabelProperties.xaml
    /// </summary>
    public partial class StaticLabelProperties : UserControl
    {
        public StaticLabelProperties()
        {
            // Creates the named controls from the markup; BindControls uses them as binding
            // sources, so this must run first.
            InitializeComponent();
        }

        /// <summary>
        /// Label that gets the font, text and alignment bindings; if it is still null when
        /// BindControls runs, its block is skipped and nothing is bound for it.
        /// </summary>
        public AlignedStaticLabel TitleObject
        {
            get;
            set;
        }

        /// <summary>
        /// Date label that gets the same font and alignment bindings plus the UTC and format radio
        /// buttons; if it is null at bind time, its block is skipped.
        /// </summary>
        public DateLabel DateObject
        {
            get;
            set;
        }

        /// <summary>
        /// Runs from the Loaded handler, so the two label properties must be set before the control
        /// loads. Calling it again replaces each earlier binding on the same property, because
        /// SetBinding overwrites the existing binding.
        /// </summary>
        public void BindControls()
        {
            // Any exception ends the setup at that point. Bindings already made stay in place and
            // the message is shown to the user.
            try
            {
                if (TitleObject != null)
                {

                    // Each property follows the same pattern: the control is the source, the
                    // label's dependency property is the target, and TwoWay lets a change on
                    // either side update the other.
                    Binding b1 = new Binding();
                    b1.Source = cboFontFamily;
                    b1.Path = new PropertyPath(ComboBox.SelectedValueProperty.Name);
                    b1.Mode = BindingMode.TwoWay;
                    TitleObject.SetBinding(FormattedTextObjectDraw.FontFamilyProperty, b1);
                    // UpdateSource pushes the label's property value, as it stands once the
                    // binding is attached, back to the control through the binding.
                    TitleObject.GetBindingExpression(FormattedTextObjectDraw.FontFamilyProperty).UpdateSource();

                    Binding b2 = new Binding();
                    b2.Source = cboFontSize;
                    b2.Path = new PropertyPath(ComboBox.SelectedValueProperty.Name);
                    b2.Mode = BindingMode.TwoWay;
                    b2.BindsDirectlyToSource = true;
                    TitleObject.SetBinding(FormattedTextObjectDraw.FontSizeProperty, b2);
                    TitleObject.GetBindingExpression(FormattedTextObjectDraw.FontSizeProperty).UpdateSource();

                    Binding b3 = new Binding();
                    b3.Source = cboDrawingColor;
                    b3.Path = new PropertyPath(ComboBox.SelectedValueProperty.Name);
                    b3.Mode = BindingMode.TwoWay;
                    b3.BindsDirectlyToSource = true;
                    TitleObject.SetBinding(FormattedTextObjectDraw.FontColorProperty, b3);
                    TitleObject.GetBindingExpression(FormattedTextObjectDraw.FontColorProperty).UpdateSource();

                    Binding b4 = new Binding();
                    b4.Source = btnItalic;
                    b4.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    // Converts between the toggle's checked state and the label's FontStyle in
                    // both directions.
                    b4.Converter = new BoolToFontStyleConverter();
                    b4.Mode = BindingMode.TwoWay;
                    TitleObject.SetBinding(FormattedTextObjectDraw.FontStyleProperty, b4);
                    TitleObject.GetBindingExpression(FormattedTextObjectDraw.FontStyleProperty).UpdateSource();

                    Binding b5 = new Binding();
                    b5.Source = btnBold;
                    b5.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    b5.Converter = new BoolToFontWeightConverter();
                    b5.Mode = BindingMode.TwoWay;
                    TitleObject.SetBinding(FormattedTextObjectDraw.FontWeightProperty, b5);
                    TitleObject.GetBindingExpression(FormattedTextObjectDraw.FontWeightProperty).UpdateSource();

                    // Only the title label binds its text to the text box; the date block has no
                    // text binding.
                    Binding b6 = new Binding();
                    b6.Source = txtStaticText;
                    b6.Path = new PropertyPath(TextBox.TextProperty.Name);
                    b6.Mode = BindingMode.TwoWay;
                    TitleObject.SetBinding(LabelObject.TextProperty, b6);
                    TitleObject.GetBindingExpression(LabelObject.TextProperty).UpdateSource();

                    // The three radio buttons' IsChecked values are combined into a single
                    // horizontal-alignment value.
                    MultiBinding bg1 = new MultiBinding();
                    Binding ab1 = new Binding();
                    ab1.Source = rBtnLeft;
                    ab1.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    ab1.Mode = BindingMode.TwoWay;
                    bg1.Bindings.Add(ab1);
                    Binding ab2 = new Binding();
                    ab2.Source = rBtnCenter;
                    ab2.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    ab2.Mode = BindingMode.TwoWay;
                    bg1.Bindings.Add(ab2);
                    Binding ab3 = new Binding();
                    ab3.Source = rBtnRight;
                    ab3.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    ab3.Mode = BindingMode.TwoWay;
                    bg1.Bindings.Add(ab3);
                    // Because the binding is TwoWay, the converter also works in reverse: its
                    // ConvertBack splits an alignment into three checked states, one per button,
                    // in the order the bindings were added (left, center, right).
                    bg1.Converter = new RadioButtonsToAlignementConverter();
                    bg1.Mode = BindingMode.TwoWay;

                    TitleObject.SetBinding(AlignedStaticLabel.HAlignementProperty, bg1);
                    // A MultiBinding is not returned by GetBindingExpression, so
                    // BindingOperations.GetMultiBindingExpression is used to get the expression
                    // before UpdateSource.
                    BindingExpressionBase b = BindingOperations.GetMultiBindingExpression(TitleObject, AlignedStaticLabel.HAlignementProperty);
                    b.UpdateSource();
                }

                // The date label binds to the same source controls as the title label. When both
                // labels are set, one change in the panel updates both.
                if (DateObject != null)
                {

                    Binding b1 = new Binding();
                    b1.Source = cboFontFamily;
                    b1.Path = new PropertyPath(ComboBox.SelectedValueProperty.Name);
                    b1.Mode = BindingMode.TwoWay;
                    DateObject.SetBinding(FormattedTextObjectDraw.FontFamilyProperty, b1);
                    DateObject.GetBindingExpression(FormattedTextObjectDraw.FontFamilyProperty).UpdateSource();

                    Binding b2 = new Binding();
                    b2.Source = cboFontSize;
                    b2.Path = new PropertyPath(ComboBox.SelectedValueProperty.Name);
                    b2.Mode = BindingMode.TwoWay;
                    b2.BindsDirectlyToSource = true;
                    DateObject.SetBinding(FormattedTextObjectDraw.FontSizeProperty, b2);
                    DateObject.GetBindingExpression(FormattedTextObjectDraw.FontSizeProperty).UpdateSource();

                    Binding b3 = new Binding();
                    b3.Source = cboDrawingColor;
                    b3.Path = new PropertyPath(ComboBox.SelectedValueProperty.Name);
                    b3.Mode = BindingMode.TwoWay;
                    b3.BindsDirectlyToSource = true;
                    DateObject.SetBinding(FormattedTextObjectDraw.FontColorProperty, b3);
                    DateObject.GetBindingExpression(FormattedTextObjectDraw.FontColorProperty).UpdateSource();

                    Binding b4 = new Binding();
                    b4.Source = btnItalic;
                    b4.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    b4.Converter = new BoolToFontStyleConverter();
                    b4.Mode = BindingMode.TwoWay;
                    DateObject.SetBinding(FormattedTextObjectDraw.FontStyleProperty, b4);
                    DateObject.GetBindingExpression(FormattedTextObjectDraw.FontStyleProperty).UpdateSource();

                    Binding b5 = new Binding();
                    b5.Source = btnBold;
                    b5.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    b5.Converter = new BoolToFontWeightConverter();
                    b5.Mode = BindingMode.TwoWay;
                    DateObject.SetBinding(FormattedTextObjectDraw.FontWeightProperty, b5);
                    DateObject.GetBindingExpression(FormattedTextObjectDraw.FontWeightProperty).UpdateSource();

                    MultiBinding bg1 = new MultiBinding();
                    Binding ab1 = new Binding();
                    ab1.Source = rBtnLeft;
                    ab1.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    ab1.Mode = BindingMode.TwoWay;
                    bg1.Bindings.Add(ab1);
                    Binding ab2 = new Binding();
                    ab2.Source = rBtnCenter;
                    ab2.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    ab2.Mode = BindingMode.TwoWay;
                    bg1.Bindings.Add(ab2);
                    Binding ab3 = new Binding();
                    ab3.Source = rBtnRight;
                    ab3.Path = new PropertyPath(ToggleButton.IsCheckedProperty.Name);
                    ab3.Mode = BindingMode.TwoWay;
                    bg1.Bindings.Add(ab3);
                    bg1.Converter = new RadioButtonsToAlignementConverter();
                    bg1.Mode = BindingMode.TwoWay;

                    // The date label is bound through the dependency property identifier declared
                    // on AlignedStaticLabel.
                    DateObject.SetBinding(AlignedStaticLabel.HAlignementProperty, bg1);
                    BindingExpressionBase b = BindingOperations.GetMultiBindingExpression(DateObject, AlignedStaticLabel.HAlignementProperty);
                    b.UpdateSource();

                    // These radio buttons are set once from the label's current values and are not
                    // bound. Each pair is set to opposite states so exactly one button in it shows
                    // checked.
                    bool useUtc = DateObject.UseUtc;
                    RbtnUTC.IsChecked = useUtc;
                    RbtnLocalTime.IsChecked = !useUtc;
                    bool extended = DateObject.Extended;
                    rBtnExtended.IsChecked = extended;
                    rBtnAbbrv.IsChecked = !extended;
                }
            }
            catch (Exception ex)
            {
                // Shows only the exception message; the control stays usable with whatever
                // bindings were made before the failure.
                MessageBox.Show(ex.Message);
            }

        }

        private void RbtnLocalTime_Checked(object sender, RoutedEventArgs e)
        {
            // Reads RbtnUTC regardless of which button raised the event, so local time selected
            // gives UseUtc = false. DateObject must be set before this runs.
            DateObject.UseUtc = RbtnUTC.IsChecked.Value;
        }

        private void rBtnAbbrv_Checked(object sender, RoutedEventArgs e)
        {
            // Extended is true only when rBtnExtended is checked; selecting the abbreviated button
            // writes false.
            DateObject.Extended = rBtnExtended.IsChecked.Value;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Binding is deferred until Loaded, so labels assigned before then are picked up.
            BindControls();
        }

        private void chkShowFractions_Checked(object sender, RoutedEventArgs e)
        {
            // Copies the checkbox state into ShowMiliseconds; unlike the font settings, this value
            // is not bound.
            DateObject.ShowMiliseconds = chkShowFractions.IsChecked.Value;
        }
    }
}
