/*
 * Lets the user keep a list of named calibrations, each with a measure unit and two factors, edit
 * the selected one, and copy it onto an ICalibrable target. Selecting an entry in lbCalibrations
 * rebinds the name, unit and factor controls two-way to that entry, so edits go straight into the
 * list items. Apply copies the unit and factors into CurrentCalibration. Load and Save move the
 * whole list to and from .ixm XML files.
 */
namespace CapSure2.DrawingTool.UI
{
    using CapSure2.DrawingTool.Interfaces;
    using CapSure2.DrawingTool.Logic;
    using Microsoft.Win32;
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Xml;
    using WPFLocalizeExtension.Extensions;


    /// <summary>
    /// Interaction logic for MeasurementCalibration.xaml
    /// </summary>
    public partial class MeasurementCalibration
    {
        /// <summary>
        /// Element and attribute names of the .ixm file; Save writes these same strings and Load
        /// reads them, so renaming one stops existing files from loading.
        /// </summary>
        public const string XML_INSPECX = "inspecx";
        public const string XML_TYPE = "type";
        public const string XML_CALIBRATION_DEFINITIONS = "calibration_definitions";
        public const string XML_PRESET_CALIBRATIONS = "preset_calibrations";
        public const string XML_CALIBRATION = "calibration";
        public const string XML_CALIBRATION_NAME = "name";
        public const string XML_CALIBRATION_SCALE_1 = "scale1";
        public const string XML_CALIBRATION_SCALE_2 = "scale2";
        public const string XML_CALIBRATION_UNITS = "units";
        #region ...properties...
        /// <summary>
        /// Backing field; btnApply_Click assigns it directly when it is null, which skips the
        /// setter's refresh of the text boxes.
        /// </summary>
        private ICalibrable _curentCalibration;

        /// <summary>
        /// Reads the list box's ItemsSource through an "as" cast, so it returns null when no source
        /// is set or the source is another collection type; New and Load create a collection before
        /// adding to it.
        /// </summary>
        public ObservableCollection<Calibration> List
        {
            get
            {
                return lbCalibrations.ItemsSource as ObservableCollection<Calibration>;
            }
            set
            {
                lbCalibrations.ItemsSource = value;
            }
        }

        /// <summary>
        /// The setter shows the target's factors and unit in the editors; a null value is only
        /// stored and the editors keep what they show.
        /// </summary>
        public ICalibrable CurrentCalibration
        {
            get
            {
                return _curentCalibration;
            }
            set
            {
                _curentCalibration = value;
                if (_curentCalibration != null)
                {
                    txt1.Text = _curentCalibration.CalibrationFactor1.ToString();
                    txt2.Text = _curentCalibration.CalibrationFactor2.ToString();
                    cboMeasureUnit.SelectedItem = _curentCalibration.MeasureUnit;
                }
            }
        }
        #endregion
        #region ...constructors...
        public MeasurementCalibration()
        {
            InitializeComponent();
            MeasureUnitDescription desc = new MeasureUnitDescription();
            this.cboMeasureUnit.ItemsSource = desc.AllUnits;
            this.cboMeasureUnit.SelectedIndex = cboMeasureUnit.Items.Count - 1;
            // With nothing selected yet, every editing and action control except New and Load
            // starts disabled until BindCurrentItem enables them.
            if (lbCalibrations.SelectedIndex == -1)
            {
                btnDelete.IsEnabled = false;
                btnApply.IsEnabled = false;
                btnSave.IsEnabled = false;
                txtName.IsEnabled = false;
                txt1.IsEnabled = false;
                txt2.IsEnabled = false;
                cboMeasureUnit.IsEnabled = false;
            }
        }
        #endregion
        #region ...event handlers...
        #region ...form events...
        /// <summary>
        /// Creates fresh two-way bindings from the name, unit and both factor controls to the
        /// selected Calibration and enables the controls; with no selection, for example after a
        /// delete, it only disables them.
        /// </summary>
        private void BindCurrentItem()
        {
            Calibration curCalibration = lbCalibrations.SelectedItem as Calibration;
            if (curCalibration != null)
            {
                // bind textbox for name
                Binding b = new Binding();
                b.Source = curCalibration;
                b.Mode = BindingMode.TwoWay;
                // The path is built from the dependency property's registered name, so it follows
                // that registration.
                b.Path = new PropertyPath(Calibration.NameProperty.Name);
                txtName.SetBinding(TextBox.TextProperty, b);

                // bind combobox for measure unit
                Binding b3 = new Binding();
                b3.Source = curCalibration;
                b3.Mode = BindingMode.TwoWay;
                b3.Path = new PropertyPath(Calibration.MeasureUnitProperty.Name);
                cboMeasureUnit.SetBinding(Selector.SelectedItemProperty, b3);

                // bind textbox for new value
                Binding b4 = new Binding();
                b4.Source = curCalibration;
                // Text that does not convert to a double is not pushed to the source, so the
                // factor keeps its last valid value.
                b4.Path = new PropertyPath(Calibration.CalibrationFactorProperty1.Name);
                b4.Mode = BindingMode.TwoWay;
                txt1.SetBinding(TextBox.TextProperty, b4);
                // A new Binding object is required here, because WPF does not allow a Binding to
                // be changed once it has been used.
                b4 = new Binding();
                b4.Source = curCalibration;
                b4.Path = new PropertyPath(Calibration.CalibrationFactorProperty2.Name);
                b4.Mode = BindingMode.TwoWay;
                txt2.SetBinding(TextBox.TextProperty, b4);
                btnDelete.IsEnabled = true;
                btnApply.IsEnabled = true;
                btnSave.IsEnabled = true;
                txtName.IsEnabled = true;
                txt1.IsEnabled = true;
                txt2.IsEnabled = true;
                cboMeasureUnit.IsEnabled = true;
            }
            else
            {
                btnDelete.IsEnabled = false;
                btnApply.IsEnabled = false;
                btnSave.IsEnabled = false;
                txtName.IsEnabled = false;
                txt1.IsEnabled = false;
                txt2.IsEnabled = false;
                cboMeasureUnit.IsEnabled = false;
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            newCalibration();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Removing the selected item changes the selection, which runs BindCurrentItem again
            // through lbCalibrations_SelectionChanged.
            if (lbCalibrations.SelectedIndex >= 0)
            {

                List.RemoveAt(lbCalibrations.SelectedIndex);
            }
        }

        /// <summary>
        /// Copies unit and both factors, but not the name, from the selected entry into the target.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (lbCalibrations.SelectedItem != null)
            {
                Calibration cal = (Calibration)(lbCalibrations.SelectedItem);
                if (CurrentCalibration == null)
                {
                    // Assigned through the field rather than the property, so the text boxes are
                    // not reloaded from the new object.
                    _curentCalibration = new Calibration();
                }
                CurrentCalibration.MeasureUnit = cal.MeasureUnit;
                CurrentCalibration.CalibrationFactor1 = cal.CalibrationFactor1;
                CurrentCalibration.CalibrationFactor2 = cal.CalibrationFactor2;
            }
        }

        private void lbCalibrations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BindCurrentItem();
        }
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            string DialogTitle;
            // Resolves the localized label used in the file-type filter.
            var dialogResourceKey = new LocExtension("CapSure2:Translations:Measurement_Calibrations");
            dialogResourceKey.ResolveLocalizedValue<string>(out DialogTitle);
            dlg.Filter = DialogTitle + " (*.ixm)|*.ixm";

            // ShowDialog returns a nullable bool, and its Value is true only when the user
            // confirmed a file.
            if (dlg.ShowDialog().Value)
            {
                if (this.List == null)
                {
                    // The list must exist before LoadFromXmlPath adds to it; loaded entries are
                    // appended to any already present.
                    List = new ObservableCollection<Calibration>();
                }
                this.LoadFromXmlPath(dlg.FileName);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            string DialogTitle;
            var dialogResourceKey = new LocExtension("CapSure2:Translations:Measurement_Calibrations");
            dialogResourceKey.ResolveLocalizedValue<string>(out DialogTitle);
            dlg.Filter = DialogTitle + " (*.ixm)|*.ixm";
            // Appends .ixm when the user types a name without an extension.
            dlg.DefaultExt = ".ixm";
            if (dlg.ShowDialog().Value)
            {
                SaveToXmlPath(dlg.FileName);
            }
        }


        /// <summary>
        /// Writes a UTF-16 declaration, an inspecx root with type="calibration_definitions", and a
        /// preset_calibrations element that holds one calibration element per list entry with name,
        /// scale1, scale2 and units attributes.
        /// </summary>
        private void SaveToXmlPath(string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-16", "yes");
            // On a new document DocumentElement is null, so InsertBefore appends the declaration
            // as the first node, ahead of the root added next.
            XmlElement root = xmlDoc.DocumentElement;
            xmlDoc.InsertBefore(xmldecl, root);
            XmlElement inspecxXML = xmlDoc.CreateElement(XML_INSPECX);
            xmlDoc.AppendChild(inspecxXML);
            XmlAttribute typeAttr = xmlDoc.CreateAttribute(XML_TYPE);
            typeAttr.Value = XML_CALIBRATION_DEFINITIONS;
            inspecxXML.Attributes.Append(typeAttr);
            XmlNode preset = xmlDoc.CreateElement(XML_PRESET_CALIBRATIONS);
            inspecxXML.AppendChild(preset);
            foreach (Calibration cal in List)
            {
                XmlElement calElem = xmlDoc.CreateElement(XML_CALIBRATION);
                preset.AppendChild(calElem);

                XmlAttribute nameAttr = xmlDoc.CreateAttribute(XML_CALIBRATION_NAME);
                nameAttr.Value = cal.Name;
                calElem.Attributes.Append(nameAttr);

                XmlAttribute measureAttr1 = xmlDoc.CreateAttribute(XML_CALIBRATION_SCALE_1);
                // Factors are written with the current culture, and LoadFromXmlPath parses them
                // with the current culture too, so a file written with a decimal comma reads back
                // correctly under the same culture.
                measureAttr1.Value = cal.CalibrationFactor1.ToString();
                calElem.Attributes.Append(measureAttr1);

                XmlAttribute measureAttr2 = xmlDoc.CreateAttribute(XML_CALIBRATION_SCALE_2);
                measureAttr2.Value = cal.CalibrationFactor2.ToString();
                calElem.Attributes.Append(measureAttr2);

                XmlAttribute unitAttr = xmlDoc.CreateAttribute(XML_CALIBRATION_UNITS);
                // Stores the enum member name of the unit, which Load parses back with Enum.Parse.
                unitAttr.Value = Enum.GetName(typeof(MeasureUnit), cal.MeasureUnit.UM);
                calElem.Attributes.Append(unitAttr);
            }

            xmlDoc.Save(fileName);
        }

        /// <summary>
        /// Streams the file and turns each node named "calibration", at any depth and without
        /// checking the root type, into a list entry. Returns false if any entry failed or the XML
        /// is malformed; entries read before the failure stay in the list. The last entry is then
        /// selected.
        /// </summary>
        private bool LoadFromXmlPath(string path)
        {
            bool isCompleteLoad = true;
            try
            {
            using (XmlTextReader txtReader = new XmlTextReader(path))
            {
                // No resolver, so external DTDs and entities referenced by the file are not
                // fetched.
                txtReader.XmlResolver = null;
                while (txtReader.Read())
                {
                    Calibration cal = new Calibration();
                    if (txtReader.Name.CompareTo(XML_CALIBRATION) == 0)
                    {
                        try
                        {
                            cal.Name = txtReader.GetAttribute(XML_CALIBRATION_NAME);
                            // Parsing ignores case; a missing or unknown unit name throws, the
                            // catch below skips this entry and marks the load incomplete.
                            cal.MeasureUnit = new MeasureUnitDescription((MeasureUnit)Enum.Parse(typeof(MeasureUnit), txtReader.GetAttribute(XML_CALIBRATION_UNITS), true));
                            double tmp = 1.0;
                            // TryParse sets tmp to 0 when it fails, so the 1.0 preset is lost:
                            // scale1="abc" or a missing scale1 gives a factor of 0.
                            double.TryParse(txtReader.GetAttribute(XML_CALIBRATION_SCALE_1), out tmp);
                            cal.CalibrationFactor1 = tmp;
                            tmp = 1.0;
                            double.TryParse(txtReader.GetAttribute(XML_CALIBRATION_SCALE_2), out tmp);
                            cal.CalibrationFactor2 = tmp;
                            // Added only after every field has parsed, so a failed entry never
                            // reaches the list half filled.
                            List.Add(cal);
                        }
                        catch (Exception)
                        {
                            isCompleteLoad = false;
                        }
                    }
                }
                txtReader.Close();
            }
            }
            catch (XmlException)
            {
                // Malformed XML ends reading at the bad spot.
                isCompleteLoad = false;
            }
            if (List.Count > 0)
            {
                // Selecting the last entry binds the editors to it and enables them.
                lbCalibrations.SelectedIndex = List.Count - 1;
            }
            return isCompleteLoad;
        }

        /// <summary>
        /// Creates the list if needed, appends a default Calibration and selects it, so the editors
        /// bind to the new entry at once.
        /// </summary>
        public void newCalibration()
        {
            if (List == null)
            {
                List = new ObservableCollection<Calibration>();
            }
            Calibration cal = new Calibration();
            List.Add(cal);
            lbCalibrations.SelectedIndex = List.Count - 1;
        }
        #endregion
        #endregion
    }
}
