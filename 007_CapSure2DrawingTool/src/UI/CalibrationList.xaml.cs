namespace CapSure2.DrawingTool.UI
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.IO;
    using CapSure2.Core;
    using CapSure2.DrawingTool.Logic;
    using CapSure2.DrawingTool.Interfaces;

    /// <summary>
    /// Interaction logic for CalibrationList.xaml
    /// </summary>
    public partial class CalibrationList : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Name of the selected calibration.
        /// </summary>
        private string _selectedCalibration = String.Empty;

        /// <summary>
        /// Calling function storage
        /// </summary>
        public CalibrationList OriginalCalibrationList { get; set; }

        /// <summary>
        /// Registry object
        /// </summary>
        private QuickRegistry _registry = new QuickRegistry();

        public CalibrationList()
        {
            this.InitializeComponent();
            // The files must be listed before the stored name is read, or SetSelection cannot find
            // it and nothing is selected or applied.
            this.LoadCalibrationFiles();
            if (_registry.CreateKey("HKEY_CURRENT_USER", "Software\\LANLEDEX GROUP,LLC\\AV"))
            {
                try
                {
                    // A missing value ends up in the catch or as null, and the setter ignores
                    // null. Either way the list starts with no selection.
                    this.SelectedCalibration = (string)_registry.GetValue("SelectedCalibration");
                }
                catch (Exception) { }
            } 
        }

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Sets the name of the selected calibration
        /// </summary>
        public string SelectedCalibration
        {
            get { return this._selectedCalibration; }
            set
            {
                // Null is ignored because clearing the list in LoadCalibrationFiles raises
                // SelectionChanged with a null item, so the remembered name survives a reload and
                // can be reselected.
                if (value != null)
                {
                    this._selectedCalibration = value;
                    NotifyPropertyChanged("SelectedCalibration");
                    // This raises SelectionChanged only when the item is not already selected, so
                    // the handler's own assignment of the same name does not loop.
                    SetSelection(this._selectedCalibration);
                }
            }
        }

        /// <summary>
        /// Sets a calibration selection in the list of calibrations
        /// </summary>
        /// <param name="selection"></param>
        public void SetSelection(string selection)
        {
            int _index = lbCalibrations.Items.IndexOf(selection);
            // A name not in the list leaves the current selection unchanged.
            if (_index > -1)
            {
                lbCalibrations.SelectedItem = lbCalibrations.Items.GetItemAt(_index);
            }
        }

        /// <summary>
        /// Stores the Current Calibration
        /// </summary>
        private ICalibrable _currentCalibration;

        /// <summary>
        /// Gets or sets the Current Calibration
        /// </summary>
        public ICalibrable CurrentCalibration
        {
            get { return this._currentCalibration; }
            set 
            {
                // A newly assigned target immediately takes the selected calibration's unit and
                // factors.
                this._currentCalibration = value;
                if (!string.IsNullOrEmpty(this.SelectedCalibration))
                {
                    SendApply(this.SelectedCalibration);
                }
            }
        }

        /// <summary>
        /// Loads the available calibration files
        /// </summary>
        public void LoadCalibrationFiles()
        {
            // Clearing drops the ListBox selection, but SelectedCalibration keeps its last name,
            // including one whose file was just deleted.
            this.lbCalibrations.Items.Clear();
            var path = CalibrationPopup.GetFilePathFolder();
            var fileList = Directory.GetFiles(path, "*.ixm").ToList();
            if (fileList != null)
            {
                fileList.ForEach(f =>
                {
                    /// get the filename without extension.
                    var _item = Path.GetFileNameWithoutExtension(f);
                    /// insert the record in the list.
                    this.lbCalibrations.Items.Add(_item);
                });
            }
        }

        /// <summary>
        /// Fetches an untitled title that is not already in use
        /// </summary>
        /// <returns>String for the calibration name</returns>
        protected string GetUnusedTitle()
        {
            string w;
            new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Untitled").ResolveLocalizedValue(out w);
            if (!this.lbCalibrations.Items.Contains(w))
            {
                return w;
            }
            int counter = 1;
            // With the word Untitled already in use, this tries Untitled1, Untitled2 and so on,
            // with no space, until a name is free.
            while (this.lbCalibrations.Items.Contains(w + counter.ToString()))
            {
                ++counter;
            }
            return w + counter.ToString();
        }

        /// <summary>
        /// Creates a new file and launches the data entry form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string name = String.Empty;
            var cp = new CalibrationPopup("");
            cp.DefaultCalibrationName = this.GetUnusedTitle();
            cp.Owner = System.Windows.Application.Current.MainWindow;
            cp.ShowDialog();
            if (cp.DialogResult != null && (bool)cp.DialogResult)
            {
                // Reload first so the new file's name is in the list before SetSelection looks for
                // it.
                LoadCalibrationFiles();
                name = cp.WorkingCalibration.Name;
                SetSelection(name);
                if (!String.IsNullOrEmpty(SelectedCalibration))
                {
                    SendApply(SelectedCalibration);
                }
                if (this.OriginalCalibrationList != null)
                {
                    // The linked list reloads from disk to pick up the new file, then selects and
                    // applies it.
                    OriginalCalibrationList.SendNew(name);
                }
            }
        }

        /// <summary>
        /// Sends a New command to another list.
        /// </summary>
        /// <param name="name"></param>
        public void SendNew(string name)
        {
            LoadCalibrationFiles();
            var _name = name;
            SetSelection(_name);
            if (!String.IsNullOrEmpty(SelectedCalibration))
            {
                SendApply(SelectedCalibration);
            }           
        }

        /// <summary>
        /// Launches the data entry form and loads the currently selected calibration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var name = this.SelectedCalibration;
            // With nothing selected there is nothing to edit, so no dialog opens.
            if (String.IsNullOrEmpty(name))
            {
                return;
            }
            var cp = new CalibrationPopup(name);
            cp.Owner = System.Windows.Application.Current.MainWindow;
            cp.ShowDialog();
            string _name;
            if (cp.DialogResult != null && (bool)cp.DialogResult)
            {
                _name = cp.WorkingCalibration.Name;
                SetSelection(_name);
                if (!String.IsNullOrEmpty(SelectedCalibration))
                {
                    SendApply(SelectedCalibration);
                }
                if (this.OriginalCalibrationList != null)
                {
                    // No reload happens here or in SendEdit, so the list keeps the names it
                    // already had.
                    OriginalCalibrationList.SendEdit(_name);
                }
            }
        }

        /// <summary>
        /// Sends an Edit Command to another list.
        /// </summary>
        /// <param name="name"></param>
        public void SendEdit(string name)
        {
            var _name = name;
            this.SetSelection(_name);
            if (!String.IsNullOrEmpty(SelectedCalibration))
            {
                SendApply(SelectedCalibration);
            }
        }

        /// <summary>
        /// Deletes the currently selected file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            /// Grab the currently selected item and the folder path.
            var fileName = (string)lbCalibrations.SelectedItem;
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }
            var path = CalibrationPopup.GetFilePathFolder();

            /// Combine to create the full path and add the extension.
            var fullFilePath = Path.Combine(path, fileName);
            fullFilePath += ".ixm";
            try
            {
                File.Delete(fullFilePath);
                LoadCalibrationFiles();
                if (this.OriginalCalibrationList != null)
                {
                    // The name is not used; the linked list only reloads its files.
                    OriginalCalibrationList.SendDelete(String.Empty);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.ToString();
                // The full exception text is shown and the list is not reloaded, so the entry
                // stays.
                System.Windows.MessageBox.Show(msg);
            }
        }

        /// <summary>
        /// Sends an Delete Command to another list.
        /// </summary>
        /// <param name="name"></param>
        public void SendDelete(string name)
        {
            LoadCalibrationFiles();
        }

        /// <summary>
        /// Loads the matching calibration from file
        /// </summary>
        /// <param name="name"></param>
        public void SendApply(string name)
        {
            var path = CalibrationPopup.GetFilePathFolder();
            /// Combine to create the full path and add the extension.
            var fullFilePath = Path.Combine(path, name);
            fullFilePath += ".ixm";
            Calibration _cal = null;
            try
            {
                // Only a missing file is tolerated, and then the target keeps its values. Other
                // load errors propagate to the caller.
                _cal = CalibrationPopup.LoadFromXmlPath(fullFilePath);
            }
            catch (FileNotFoundException)
            {
                /// If the file doesn't exist, the calibration file is deleted and we fail gracefully.
                return;
            }
            if ( CurrentCalibration == null )
            {
                // Assigning through the property re-enters SendApply once via its setter. The
                // inner call sees a non-null calibration, so the nesting stops there.
                CurrentCalibration = new Calibration();
            }
            CurrentCalibration.MeasureUnit = _cal.MeasureUnit;
            CurrentCalibration.CalibrationFactor1 = _cal.CalibrationFactor1;
            CurrentCalibration.CalibrationFactor2 = _cal.CalibrationFactor2;
            try
            {
                // This stores SelectedCalibration rather than name. Every caller shown passes
                // SelectedCalibration, so the two agree. Registry errors are ignored so that
                // applying still succeeds.
                this._registry.SetValue("SelectedCalibration", (string)this.SelectedCalibration);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles the selection of an calibration in the calibration list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbCalibrations_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var name = (string)((sender as ListBox).SelectedItem);
            SelectedCalibration = name;
            if (!String.IsNullOrEmpty(SelectedCalibration))
            {
                SendApply(SelectedCalibration);
            }
            if (this.OriginalCalibrationList != null)
            {
                // This keeps the linked list on the same name, which may be empty.
                OriginalCalibrationList.SendSelectionChanged(SelectedCalibration);
            }
        }

        public void SendSelectionChanged(string name)
        {
            // This only selects; it never calls back. If the two lists are linked to each other,
            // the echoed name is already selected, so no further SelectionChanged is raised.
            this.SelectedCalibration = name;
        }

        /// <summary>
        /// Handles a double-click on the list, opens the file for changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbCalibrations_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The arguments are null, which is harmless because btnEdit_Click does not read them.
            btnEdit_Click(null, null);
        }
    }
}
