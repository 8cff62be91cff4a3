/*
 * A settings panel for the drawing tool that binds its font, color, pen-width and text controls
 * two-way to an ObjectDrawSettings object, and passes button clicks and mode choices to its host
 * as events. Assigning Settings clears the bindings to the old object before binding to the new
 * one, and the Loaded handler binds again to whatever object is current. As an IPanelItem it gives
 * a localized header, which LocExtension writes into a HeaderName, and it returns itself as the
 * control the panel shows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using CapSure2.DrawingTool.Converters;
using CapSure2.DrawingTool.Logic;
using CapSure2.Core.UserInterface.Panel;
using WPFLocalizeExtension.Extensions;




namespace CapSure2.DrawingTool.UI
{
    /// <summary>
    /// Interaction logic for DrawingToolSettingsControl.xaml
    /// </summary>
    public partial class DrawingToolSettingsControl : UserControl, IPanelItem
    {
        /// <summary>
        /// The order matters: unbinding first stops the controls from writing into the previous
        /// object. Assigning null leaves every control unbound.
        /// </summary>
        public ObjectDrawSettings Settings
        {
            get { return settings; }
            set
            {
                UnBindControls();

                settings = value;

                if (settings != null) BindControls();

            }
        }

        private LocExtension _locName;

        /// <summary>
        /// Starts with a default instance, so Loaded has something to bind to even if no Settings
        /// is ever assigned.
        /// </summary>
        private ObjectDrawSettings settings = new ObjectDrawSettings();

        // event to raise when someone wants to delete all objs
        public event RoutedEventHandler DeleteAllObjects;

        // event to raise when someone wants to delete last obj
        public event RoutedEventHandler DeleteLastObject;

        public delegate void ModeChangedDelegate(objType newObj);
        private event ModeChangedDelegate modeChanged;
        /// <summary>
        /// Handlers attach to the private modeChanged event, so only this class can raise it.
        /// </summary>
        public event ModeChangedDelegate ModeChanged
        {
            add { modeChanged += value; }
            remove { modeChanged -= value; }
        }

        /// <summary>
        /// Remove bindings from Controls for Mode/Text/Color
        /// </summary>
        private void UnBindControls()
        {
            // This list must cover the same seven control properties as BindControls; a binding
            // that is not cleared here would keep writing into a replaced settings object.
            BindingOperations.ClearBinding(cboFontFamily, ComboBox.SelectedValueProperty);
            BindingOperations.ClearBinding(cboFontSize, ComboBox.SelectedItemProperty);
            BindingOperations.ClearBinding(btnItalic, ToggleButton.IsCheckedProperty);
            BindingOperations.ClearBinding(btnBold, ToggleButton.IsCheckedProperty);
            BindingOperations.ClearBinding(cboDrawingColor, ComboBox.SelectedItemProperty);
            BindingOperations.ClearBinding(txtDynamicText, TextBox.TextProperty);
            BindingOperations.ClearBinding(cboPenwidth, ComboBox.SelectedValueProperty);
        }

        private void BindControls()
        {
            // Bindings b1 to b4 target LabelsFontSettings and use TwoWay, so a user's choice is
            // written back into the settings and changes in the settings show up in the controls.
            Binding b1 = new Binding();
            b1.Source = settings.LabelsFontSettings;
            b1.Path = new PropertyPath(ObjectDrawSettings.FontSettings.FontFamilyProperty.Name);
            b1.Mode = BindingMode.TwoWay;
            cboFontFamily.SetBinding(ComboBox.SelectedValueProperty, b1);

            Binding b2 = new Binding();
            b2.Source = settings.LabelsFontSettings;
            b2.Path = new PropertyPath(ObjectDrawSettings.FontSettings.FontSizeProperty.Name);
            b2.Mode = BindingMode.TwoWay;
            // Font size binds SelectedItem rather than SelectedValue, so the stored size must
            // equal one of the combo box items to appear selected.
            cboFontSize.SetBinding(ComboBox.SelectedItemProperty, b2);

            Binding b3 = new Binding();
            b3.Source = settings.LabelsFontSettings;
            b3.Path = new PropertyPath(ObjectDrawSettings.FontSettings.FontStyleProperty.Name);
            b3.Mode = BindingMode.TwoWay;
            // The converter turns the font style into the italic toggle's checked state and back.
            b3.Converter = new FontStyleToBoolConverter();
            btnItalic.SetBinding(ToggleButton.IsCheckedProperty, b3);

            Binding b4 = new Binding();
            b4.Source = settings.LabelsFontSettings;
            b4.Path = new PropertyPath(ObjectDrawSettings.FontSettings.FontWeightProperty.Name);
            b4.Mode = BindingMode.TwoWay;
            b4.Converter = new FontWeightToBoolConverter();
            btnBold.SetBinding(ToggleButton.IsCheckedProperty, b4);

            Binding b5 = new Binding();
            b5.Source = settings.ShapeSettings;
            // This path is built from the dependency property object instead of its Name, unlike
            // the others; both forms resolve to the same property.
            b5.Path = new PropertyPath(ObjectDrawSettings.ShapesSettings.ForegroundProperty);
            b5.Mode = BindingMode.TwoWay;
            cboDrawingColor.SetBinding(ComboBox.SelectedItemProperty, b5);

            Binding b6 = new Binding();
            b6.Source = settings;
            b6.Path = new PropertyPath(ObjectDrawSettings.DynamicTextProperty.Name);
            b6.Mode = BindingMode.TwoWay;
            txtDynamicText.SetBinding(TextBox.TextProperty, b6);


            Binding b7 = new Binding();
            b7.Source = settings.ShapeSettings;
            b7.Path = new PropertyPath(ObjectDrawSettings.ShapesSettings.PenThicknessProperty.Name);
            b7.Mode = BindingMode.TwoWay;
            cboPenwidth.SetBinding(ComboBox.SelectedValueProperty, b7);
        }



        public bool IsInDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(this); }
        }

        private HeaderName _headerName = new HeaderName();

        public DrawingToolSettingsControl()
        {

            InitializeComponent();
            // LocExtension resolves this translation key, and the binding below keeps
            // _headerName.Name in step with it, which is what Header returns.
            _locName = new LocExtension("CapSure2:Translations:Drawing_Tools");

            _locName.SetBinding(_headerName, HeaderName.NameProperty);

        }

        public void expandCalibration(double distance) { } //don't care about that here cause distance calib is automatic

        private void cboActiveMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Casts the newly selected item to objType and hands it to subscribers; with no
            // subscribers nothing happens.
            if (modeChanged != null) modeChanged((objType)e.AddedItems[0]);
        }

        private void btnEraseAll_Click(object sender, RoutedEventArgs e)
        {
            // Passes on the original sender and arguments unchanged.
            if (DeleteAllObjects != null)
                DeleteAllObjects(sender, e);
        }

        private void btnEraseLast_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteLastObject != null)
                DeleteLastObject(sender, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // SetBinding replaces any existing binding, so binding again after the Settings setter
            // has already bound gives the same result.
            if (settings != null) BindControls();
        }

        private void txtDynamicText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A TextBox Text binding updates its source on lost focus by default; this handler
            // writes each edit into the settings straight away.
            if (settings != null) settings.DynamicText = (sender as TextBox).Text;
        }


        #region IPanelItem Members

        public string Header
        {
            get { return _headerName.Name; }
        }

        /// <summary>
        /// Plain auto-properties; nothing in this control reads them.
        /// </summary>
        public bool isVisible
        {
            get;
            set;
        }

        public bool isEnabled
        {
            get;
            set;
        }

        #endregion

        #region IWpfControl Members

        public UIElement Control
        {
            get { return this; }
        }

        #endregion
    }
}
