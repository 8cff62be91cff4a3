/*
 * Lets the user create or edit one named calibration, made of two scale factors plus a measure
 * unit, kept as a small XML file with an .ixm extension in the common application data folder. The
 * constructor either loads the file named by the caller or starts a blank calibration. It then
 * binds the name box, unit combo and two factor boxes two-way to that calibration, so edits land
 * directly in WorkingCalibration. Saving writes that object back to a file named after it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using CapSure2.DrawingTool.Logic;
using System.Xml;
using System.IO;

namespace CapSure2.DrawingTool.UI
{
    /// <summary>
    /// Interaction logic for CalibrationPopup.xaml
    /// </summary>
    public partial class CalibrationPopup : Window
    {
        /// <summary>
        /// Element and attribute names shared by LoadFromXmlPath and SaveToXmlPath. Changing one
        /// stops files written with the old name from being read.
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

        Calibration _workingCalibration;
        string _defaultCalibration = string.Empty;

        public CalibrationPopup(string fileName)
        {
			InitializeComponent();
			
			// A blank name takes the localized "Untitled" text as the default name. A
			// whitespace-only name also gets that default, but it still passes the non-empty test
			// below and goes down the load path.
			if (string.IsNullOrWhiteSpace(fileName))
			{
				WPFLocalizeExtension.Extensions.LocExtension loc;
				loc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Untitled");
				loc.ResolveLocalizedValue<string>(out _defaultCalibration);
			}
			else
				DefaultCalibrationName = fileName;

			MeasureUnitDescription mud = new MeasureUnitDescription();
            cboMeasureUnit.ItemsSource = mud.AllUnits;
            // The last unit is the starting choice. For a loaded calibration, the matching loop
            // below replaces it.
            cboMeasureUnit.SelectedIndex = cboMeasureUnit.Items.Count - 1;
			
			if (!string.IsNullOrEmpty(fileName))
			{
				string filepathfolder = GetFilePathFolder();
				string filepath = System.IO.Path.Combine(filepathfolder, fileName);
	            filepath += ".ixm";
	            try
	            {
	                // The WorkingCalibration setter overwrites the name read from the file with
	                // the file name. For example, "Lens10" loads Lens10.ixm from the shared
	                // folder, and the calibration is named "Lens10". Only a missing file is
	                // caught; other IO or XML errors propagate out of the constructor.
	                this.WorkingCalibration = LoadFromXmlPath(filepath);
	            }
	            catch(System.IO.FileNotFoundException)
	            {
	                // A missing file yields a blank calibration under the requested name. The name
	                // box stays editable and the default unit stays selected.
	                this.WorkingCalibration = new Calibration();
	                this.BindCurrentItem();
	                return;
	            }
	            
	            // For a loaded calibration the name cannot be edited. Because the save path is
	            // built from the name, the file keeps being written under the name it was loaded
	            // from.
	            this.txtName.IsEnabled = false;
	
	            for (int i = 0; i < mud.AllUnits.Count; i++)
	            {
	                if (mud.AllUnits[i].PluralName == this.WorkingCalibration.MeasureUnit.PluralName)
	                {
	                    cboMeasureUnit.SelectedIndex = i;
	                    break;
	                }
	            }
            } else
			{
				// get a new Calibration
				this.WorkingCalibration = new Calibration();
			}
	            
            this.BindCurrentItem();
        }

        public Calibration WorkingCalibration
        {
            get
            {
                return this._workingCalibration;
            }
            // Every assignment renames the calibration to DefaultCalibrationName, so a name read
            // from a file is replaced as soon as it is loaded into this window.
            private set
            {
                this._workingCalibration = value;
                this._workingCalibration.Name = this.DefaultCalibrationName;
            }
        }

        public double CalibrationFactor1
        {
            get
            {
                // Reads 0 when no calibration is set, but writing in that case throws rather than
                // dropping the value. Only the first factor is exposed here.
                if (this.WorkingCalibration != null)
                    return this.WorkingCalibration.CalibrationFactor1;
                return 0;
            }
            set
            {
                if (this.WorkingCalibration != null)
                {
                    this.WorkingCalibration.CalibrationFactor1 = value;
                    return;
                }
                throw new NullReferenceException("CalibrationPopup:WorkingCalibration hasn't yet been set, so you can't impose a pixel factor on it.");
            }
        }

        public string DefaultCalibrationName
        {
            get
            {
                return this._defaultCalibration;
            }
            set
            {
                this._defaultCalibration = value;

                if (this.WorkingCalibration != null)
                    this.WorkingCalibration.Name = this._defaultCalibration;
            }
        }

        private void BindCurrentItem()
        {
            if (WorkingCalibration != null)
            {
                // Two-way bindings write text box and combo edits straight into
                // WorkingCalibration, which SaveButton_Click then reads. The paths come from the
                // dependency properties' registered names.
                Binding b = new Binding();
                b.Source = this.WorkingCalibration;
                b.Mode = BindingMode.TwoWay;
                b.Path = new System.Windows.PropertyPath(Calibration.NameProperty.Name);
                this.txtName.SetBinding(TextBox.TextProperty, b);

                b = new Binding();
                b.Source = this.WorkingCalibration;
                b.Mode = BindingMode.TwoWay;
                b.Path = new System.Windows.PropertyPath(Calibration.MeasureUnitProperty.Name);
                this.cboMeasureUnit.SetBinding(ComboBox.SelectedItemProperty, b);

                b = new Binding
                {
                    Source = this.WorkingCalibration,
                    Path = new PropertyPath(Calibration.CalibrationFactorProperty1.Name),
                    Mode = BindingMode.TwoWay,
                };
                this.txt1.SetBinding(TextBox.TextProperty, b);
				
                b = new Binding
                {
                    Source = this.WorkingCalibration,
                    Path = new PropertyPath(Calibration.CalibrationFactorProperty2.Name),
                    Mode = BindingMode.TwoWay,
                };
                this.txt2.SetBinding(TextBox.TextProperty, b);
            }
        }
		
		/// <summary>
		/// Common application data is shared by all users of the machine, so every user sees the
		/// same calibration files. The folder is not created here.
		/// </summary>
		public static string GetFilePathFolder()
		{
			string apppath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			var path = System.IO.Path.Combine(apppath, "LANLEDEX GROUP LLC\\CapSure2.0\\");
			return path;
		}

        /// <summary>
        /// Scans every node and applies the attributes of any node named calibration, so if there
        /// are several, the last one wins. Name is set first. An absent or unknown units value
        /// throws inside the try, leaving that node's factors unset. A missing or unparsable scale
        /// becomes 0, because TryParse writes 0 on failure and overrides the initial 1.
        /// </summary>
        public static Calibration LoadFromXmlPath(string path)
        {
            Calibration ixmfile = null;
            using (XmlTextReader xmlreader = new XmlTextReader(path))
            {
                xmlreader.XmlResolver = null;
                ixmfile = new Calibration();
                while (xmlreader.Read())
                {
                    if (xmlreader.Name.CompareTo(XML_CALIBRATION) == 0)
                    {
                        try
                        {
							ixmfile.Name = xmlreader.GetAttribute(XML_CALIBRATION_NAME);
							
							MeasureUnitDescription mud = new MeasureUnitDescription((MeasureUnit)Enum.Parse(typeof(MeasureUnit), xmlreader.GetAttribute(XML_CALIBRATION_UNITS), true));
							ixmfile.MeasureUnit = mud;
							
							double d = 1f;
                            double.TryParse(xmlreader.GetAttribute(XML_CALIBRATION_SCALE_1), out d);
                            ixmfile.CalibrationFactor1 = d;
                            d = 1f;
                            double.TryParse(xmlreader.GetAttribute(XML_CALIBRATION_SCALE_2), out d);
                            ixmfile.CalibrationFactor2 = d;
                        }
                        catch(Exception)
                        {
                        }
                    }
                }
                xmlreader.Close();
            }
            return ixmfile;
        }

        public static void SaveToXmlPath(Calibration c, string fileName)
        {
            XmlDocument xDoc = new XmlDocument();

            // xml declaration is recommended, but not mandatory
            XmlDeclaration xmldecl;
            // DocumentElement is still null here, so InsertBefore places the declaration as the
            // document's first node.
            xmldecl = xDoc.CreateXmlDeclaration("1.0", "UTF-16", "yes");
            XmlElement root = xDoc.DocumentElement;
            xDoc.InsertBefore(xmldecl, root);

            // Create and add Root Node (mandatory) & Appending it to Document
            XmlNode xnode;
            // Produces inspecx type="calibration_definitions", containing preset_calibrations,
            // containing a single calibration element. Its name, scale1, scale2 and units
            // attributes mirror what LoadFromXmlPath reads.
            XmlElement xElem = xDoc.CreateElement(CalibrationPopup.XML_INSPECX);
            xDoc.AppendChild(xElem);

            XmlAttribute xattr = xDoc.CreateAttribute(XML_TYPE);
            xattr.Value = XML_CALIBRATION_DEFINITIONS;
            xElem.Attributes.Append(xattr);

            xnode = xDoc.CreateElement(XML_PRESET_CALIBRATIONS);
            xElem.AppendChild(xnode);

            XmlElement author = xDoc.CreateElement(CalibrationPopup.XML_CALIBRATION);

            xnode.AppendChild(author);

            XmlAttribute attr = xDoc.CreateAttribute(CalibrationPopup.XML_CALIBRATION_NAME);
            attr.Value = c.Name;
            author.Attributes.Append(attr);

            XmlAttribute cf1 = xDoc.CreateAttribute(XML_CALIBRATION_SCALE_1);
            cf1.Value = c.CalibrationFactor1.ToString();
            author.Attributes.Append(cf1);

            XmlAttribute cf2 = xDoc.CreateAttribute(XML_CALIBRATION_SCALE_2);
            cf2.Value = c.CalibrationFactor2.ToString();
            author.Attributes.Append(cf2);

            XmlAttribute u = xDoc.CreateAttribute(XML_CALIBRATION_UNITS);
            u.Value = Enum.GetName(typeof(MeasureUnit), c.MeasureUnit.UM);
            author.Attributes.Append(u);

            xDoc.Save(fileName);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The name becomes the file name, so empty names and names with characters invalid in
            // file names are refused with a localized message, and the dialog stays open.
            if (string.IsNullOrEmpty(this.WorkingCalibration.Name) || this.WorkingCalibration.Name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(Core.Utilities.Instance.Localize("Please_enter_the_calibration_name"));
                return;
            }

			string filepathfolder = GetFilePathFolder();
			string filepath = System.IO.Path.Combine(filepathfolder, this.WorkingCalibration.Name);
            filepath += ".ixm";
            SaveToXmlPath(this.WorkingCalibration, filepath);

            // DialogResult true tells a caller using ShowDialog that a file was written.
            this.DialogResult = true;
            this.Hide();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves DialogResult unset. Edits already pushed into WorkingCalibration by
            // the bindings are not undone.
            this.Hide();
        }
    }
}
