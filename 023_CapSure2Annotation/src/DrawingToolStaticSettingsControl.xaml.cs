/*
 * Settings panel that lets the user switch the title, date, patient-name and ruler labels on and
 * off, and save the annotation settings. The four label properties are assigned from outside. When
 * the panel loads, Bind ties each checkbox's IsChecked two-way to that label's Visible property,
 * so ticking a box shows or hides the label. The header text comes from a localization extension
 * bound into a HeaderName object. The save button finds the annotation service through the core
 * field, which must be set before it is clicked.
 */
using System;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using System.ComponentModel.Composition;

using CapSure2.Core;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.Panel;

using CapSure2.Annotation.Objects;

using WPFLocalizeExtension.Extensions;

namespace CapSure2.Annotation
{
    /// <summary>
    /// Interaction logic for DrawingToolStaticSettingsControl.xaml
    /// </summary>
    public partial class DrawingToolStaticSettingsControl : UserControl, IPanelItem, IWpfControl
    {
        private LocExtension _locName;
        private HeaderName _headerName = new HeaderName();

        public DrawingToolStaticSettingsControl()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            _locName = new LocExtension("CapSure2:Translations:Annotation");

            // Binds the localized value into HeaderName.Name, which the Header property reads, so
            // Header returns the translated text rather than a fixed string.
            _locName.SetBinding(_headerName, HeaderName.NameProperty);
        }

        public ICore core;

        public AlignedStaticLabel TitleObject
        {
            get;
            set;
        }

        public AlignedStaticLabel RulerObject
        {
            get;
            set;
        }

        public AlignedStaticLabel PatientNameObject
        {
            get;
            set;
        }

        public AlignedStaticLabel DateObject
        {
            get;
            set;
        }

        /// <summary>
        /// Must run after the label properties are assigned. A title, date or ruler label that is
        /// still null at that point is left unbound, while the patient-name binding is set up
        /// regardless.
        /// </summary>
        public void Bind()
        {
            if (TitleObject != null)
            {
                Binding binding_name_label = new Binding();
                binding_name_label.Source = TitleObject;
                binding_name_label.Path = new PropertyPath(AlignedStaticLabel.VisibleProperty.Name);
                binding_name_label.Mode = BindingMode.TwoWay;
                chkNameLabel.SetBinding(CheckBox.IsCheckedProperty, binding_name_label);
                // Right after binding, this writes the checkbox's value back through the binding
                // into the label's Visible property, so checkbox and label start from the same
                // state.
                chkNameLabel.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            }

            if (DateObject != null)
            {
                Binding binding_date_label = new Binding();
                binding_date_label.Source = DateObject;
                binding_date_label.Path = new PropertyPath(AlignedStaticLabel.VisibleProperty.Name);
                binding_date_label.Mode = BindingMode.TwoWay;
                chkDateLabel.SetBinding(CheckBox.IsCheckedProperty, binding_date_label);
                chkDateLabel.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            }
            
            Binding binding_patient_label = new Binding();
            binding_patient_label.Source = PatientNameObject;
            binding_patient_label.Path = new PropertyPath(AlignedStaticLabel.VisibleProperty.Name);
            binding_patient_label.Mode = BindingMode.TwoWay;
            chkPatientName.SetBinding(CheckBox.IsCheckedProperty, binding_patient_label);
            chkPatientName.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            
            if (RulerObject != null)
            {
                Binding binding_ruler_label = new Binding();
                binding_ruler_label.Source = RulerObject;
                binding_ruler_label.Path = new PropertyPath(AlignedStaticLabel.VisibleProperty.Name);
                binding_ruler_label.Mode = BindingMode.TwoWay;
                chkRuler.SetBinding(CheckBox.IsCheckedProperty, binding_ruler_label);
                chkRuler.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            }
        }

        #region IPanelItem Members

        public string Header
        {
            get { return this._headerName.Name; }
        }

        /// <summary>
        /// These are plain flags for the panel host; nothing in this control reads them.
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

        /// <summary>
        /// Gives the host this control itself as the element to place in the panel.
        /// </summary>
        public System.Windows.UIElement Control
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Binding waits for Loaded, so the label objects only need to be assigned before the panel
        /// is shown. The patient-name checkbox is collapsed when the program got more than three
        /// command-line arguments and the first one after the executable path equals "lanribex" in
        /// any letter case; its binding stays active while it is hidden.
        /// </summary>
        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            Bind();

            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 3)
            {
                if (args[1].ToLower() == "lanribex")
                {
                    this.chkPatientName.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            // The service is fetched again on each click. If it is missing or does not implement
            // IAnnotation, the click does nothing.
            CapSure2.Core.Annotation.IAnnotation annotation = this.core.ServiceManager.GetService("CapSure2.Annotation") as CapSure2.Core.Annotation.IAnnotation;

            if (annotation != null)
            {
                annotation.SaveSettings();
            }
        }
    }
}
