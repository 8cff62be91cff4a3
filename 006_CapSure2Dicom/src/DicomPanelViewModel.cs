/*
 * Holds the bindable state of the DICOM panel and the handlers behind its commands: selecting rows
 * in the worklist and patient grids, entering a new patient, clearing forms, discontinuing a
 * session and running DICOM echo checks. Most properties store a backing field and raise
 * NotifyPropertyChanged with their own name, and some setters also set other properties: the
 * availability flags set the color strings, which in turn set the status texts. A new patient goes
 * from the NewPatient* fields through AddNewPatient. That method validates the fields, converts
 * height and weight using the active UI language's culture, and saves through web services or HL7
 * when they are configured. It then either creates a worklist directly or opens the new-worklist
 * tab. The echo handlers run the network check on a separate thread and post the result text back
 * to the dispatcher captured when the command ran.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CapSure2.Core;
using CapSure2.Core.Session;
using CapSure2.Core.Session.Service;
using CapSure2.Core.Staging;
using CapSure2.Dicom;
using CapSure2.Dicom.NewPatient;
using CapSure2.Dicom.Reservoir;
using ZalsaNex;
using Dicom.Network;

namespace CapSure2.Dicom {
	public partial class DicomPanelViewModel : INotifyPropertyChanged {

	#region INotifyPropertyChanged

        public bool WorklistNotSelected {
            get { return _worklistNotSelected; }
            set {
                _worklistNotSelected = value;
                NotifyPropertyChanged("WorklistNotSelected");
            }
        }

        public bool ClearEnabled {
            get { return _clearEnabled; }
            set {
                _clearEnabled = value;
                NotifyPropertyChanged("ClearEnabled");
            }
        }

        /// <summary>
        /// Unlike most properties here, the setter only stores the value and raises no change
        /// notification, so bindings to it are not refreshed when it changes.
        /// </summary>
        public bool ReportGenerated {
            get { return _reportGenerated; }
            set {
                _reportGenerated = value;
            }
        }

        public bool SessionEnded {
            get { return _sessionEnded; }
            set {
                _sessionEnded = value;
                NotifyPropertyChanged("SessionEnded");
            }
        }

        public ISessionManager SessionManager { get; set; }

        public string StationName {
            get { return _stationName; }
            set {
                _stationName = value;
                NotifyPropertyChanged("StationName");
            }
        }

        public string StorageCommitmentStatus {
            get { return _storageCommitmentStatus; }
            set {
                _storageCommitmentStatus = value;
                NotifyPropertyChanged("StorageCommitmentStatus");
            }
        }

        /// <summary>
        /// Besides storing the color, the setter rewrites StorageCommitmentStatus. The setter calls
        /// Equals on the value, so it expects a non-null string.
        /// </summary>
        public string StorageCommitmentColor //Green or Red
        {
            get { return _storageCommitmentColor; }
            set {
                _storageCommitmentColor = value;
                // The status text is blanked only when the color is "Red" and ShowStatuses is off.
                // Every other combination, including "Red" with ShowStatuses on, shows the
                // localized label followed by a comma.
                if (_storageCommitmentColor.Equals("Red") && !this.ShowStatuses)
                    StorageCommitmentStatus = "";
                else
                    StorageCommitmentStatus = Utilities.Instance.Localize("Storage_Commitment") + ",";
                NotifyPropertyChanged("StorageCommitmentColor");
            }
        }

        /// <summary>
        /// Setting this property also drives StorageCommitmentColor, and through it
        /// StorageCommitmentStatus, so one assignment raises change notifications for all three
        /// properties.
        /// </summary>
        public bool StorageCommitmentEnabled {
            get { return _storageCommitmentEnabled; }
            set {
                // The stored flag is true only if the requested value is true and
                // UseSharedAETStorageCmmt is also true. For example, assigning true while
                // UseSharedAETStorageCmmt is false stores false.
                _storageCommitmentEnabled = value && UseSharedAETStorageCmmt;
                // The color branch tests the requested value rather than the stored flag. In the
                // example above, the getter returns false while the color becomes "Green".
                if (value) {
                    //translation
                    var strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:PACS_Storage_Commitment_Enabled");
                    string strLocTxt;
                    strLoc.ResolveLocalizedValue(out strLocTxt);
                    this.StorageCommitmentColor = "Green";
                }
                else {
                    //translation
                    var strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:PACS_Storage_Commitment_Disabled");
                    string strLocTxt;
                    strLoc.ResolveLocalizedValue(out strLocTxt);
                    this.StorageCommitmentColor = "Red";
                }
                NotifyPropertyChanged("StorageCommitmentEnabled");
            }
        }

        public bool StoreFailed { get; set; }

        public int TabSelectedIndex {
            get { return _tabSelectedIndex; }
            set {
                _tabSelectedIndex = value;
                NotifyPropertyChanged("TabSelectedIndex");
            }
        }

        public string WebServicesStatus {
            get { return _webServicesStatus; }
            set {
                _webServicesStatus = value;
                NotifyPropertyChanged("WebServicesStatus");
            }
        }

        /// <summary>
        /// Works the same way as StorageCommitmentColor, except that the visible label is the fixed
        /// text "Webservices," instead of a localized string.
        /// </summary>
        public string WebServiceColor //Green or Red
        {
            get { return _webserviceColor; }
            set {
                _webserviceColor = value;
                if (_webserviceColor.Equals("Red") && !this.ShowStatuses)
                    WebServicesStatus = "";
                else
                    WebServicesStatus = "Webservices,";
                NotifyPropertyChanged("WebServiceColor");
            }
        }

        /// <summary>
        /// Raises no notification of its own; a change shows in the UI only through WebServiceColor
        /// and WebServicesStatus, which this setter assigns every time.
        /// </summary>
        public bool WebServicesAvailable {
            get { return _webServicesAvailable; }
            set {
                _webServicesAvailable = value;
                if (_webServicesAvailable) {
                    this.WebServiceColor = "Green";
                }
                else {
                    this.WebServiceColor = "Red";
                }
            }
        }

        public bool NetworkAvailable {
            get { return _networkAvailable; }
            set {
                _networkAvailable = value;
            }
        }
        public bool PacsTransferAvailable {
            get { return _pacsTransferAvailable; }
            set {
                _pacsTransferAvailable = value;
                NotifyPropertyChanged("PacsTransferAvailable");
            }
        }
        public bool StoreInProgress {
            get { return _storeInProgress; }
            set {
                _storeInProgress = value;
                NotifyPropertyChanged("StoreInProgress");
            }
        }

        public WorklistQueryRequest WorklistRequest { get; set; }

        public Modalities SelectedModality { get; set; }

        public ObservableCollection<WorklistQueryResponse> WorklistResponses {
            get { return _worklistResponses; }
            set {
                _worklistResponses = value;
                NotifyPropertyChanged("WorklistResponses");
            }
        }

        public ObservableCollection<PatientQueryResponse> PatientResponses {
            get { return _patientResponses; }
            set {
                _patientResponses = value;
                NotifyPropertyChanged("PatientResponses");
            }
        }

        public ObservableCollection<Patient> Patients {
            get { return _patientList; }
            set {
                _patientList = value;
                NotifyPropertyChanged("Patients");
            }
        }

        public string NewPatientID {
            get { return _newPatientID; }
            set {
                _newPatientID = value;
                NotifyPropertyChanged("NewPatientID");
            }
        }

        public int NewPatientDBID {
            get { return _newPatientDBID; }
            set {
                _newPatientDBID = value;
                NotifyPropertyChanged("NewPatientDBID");
            }
        }

        public string NewPatientOtherID {
            get { return _newPatientOtherID; }
            set {
                _newPatientOtherID = value;
                NotifyPropertyChanged("NewPatientOtherID");
            }
        }

        public string NewPatientFirstName {
            get { return _newPatientFirstName; }
            set {
                _newPatientFirstName = value;
                NotifyPropertyChanged("NewPatientFirstName");
            }
        }

        public string NewPatientLastName {
            get { return _newPatientLastName; }
            set {
                _newPatientLastName = value;
                NotifyPropertyChanged("NewPatientLastName");
            }
        }

        /// <summary>
        /// Under AnonLogin, even reading this property overwrites NewPatientFirstName with a
        /// placeholder: "John" for M, "Jane" for F and "Pat" for any other value. Any code that
        /// reads the gender therefore resets a first name the user typed.
        /// </summary>
        public SEX NewPatientGender {
            get {
                if (AnonLogin) {
                    if (_newPatientGender == SEX.M) {
                        NewPatientFirstName = "John";
                    }
                    else if (_newPatientGender == SEX.F) {
                        NewPatientFirstName = "Jane";
                    }
                    else {
                        NewPatientFirstName = "Pat";
                    }
                }
                return _newPatientGender;
            }

            // Applies the same AnonLogin placeholder rule when the gender is assigned, so the
            // first name follows the selected gender.
            set {
                _newPatientGender = value;
                if (AnonLogin) {
                    if (value == SEX.M) {
                        NewPatientFirstName = "John";
                    }
                    else if (value == SEX.F) {
                        NewPatientFirstName = "Jane";
                    }
                    else {
                        NewPatientFirstName = "Pat";
                    }
                }
                NotifyPropertyChanged("NewPatientGender");
            }
        }

        public DateTime NewPatientDOB {
            get { return _newPatientDOB; }
            set {
                _newPatientDOB = value;
                NotifyPropertyChanged("NewPatientDOB");
            }
        }

        /// <summary>
        /// A null value is stored as an empty string, so the getter never returns null and
        /// AddNewPatient passes a string to TransformSpecialChars. AddressLine2 below follows the
        /// same rule.
        /// </summary>
        public string NewPatientAddressLine1 {
            get { return _newPatientAddressLine1; }
            set {
                if (value == null) {
                    _newPatientAddressLine1 = "";
                }
                else {
                    _newPatientAddressLine1 = value;
                }

                NotifyPropertyChanged("NewPatientAddressLine1");
            }
        }

        public string NewPatientAddressLine2 {
            get { return _newPatientAddressLine2; }
            set {
                if (value == null) {
                    _newPatientAddressLine2 = "";
                }
                else {
                    _newPatientAddressLine2 = value;
                }
                NotifyPropertyChanged("NewPatientAddressLine2");
            }
        }

        public string NewPatientCityName {
            get { return _newPatientCityName; }
            set {
                _newPatientCityName = value;
                NotifyPropertyChanged("NewPatientCityName");
            }
        }

        public string NewPatientStateName {
            get { return _newPatientStateName; }
            set {
                _newPatientStateName = value;
                NotifyPropertyChanged("NewPatientStateName");
            }
        }

        public string NewPatientZipCode {
            get { return _newPatientZipCode; }
            set {
                _newPatientZipCode = value;
                NotifyPropertyChanged("NewPatientZipCode");
            }
        }

        public string NewPatientCountryName {
            get { return _newPatientCountryName; }
            set {
                _newPatientCountryName = value;
                NotifyPropertyChanged("NewPatientCountryName");
            }
        }

        public BLOOD_TYPE NewPatientBloodType {
            get { return _newPatientBloodType; }
            set {
                _newPatientBloodType = value;
                NotifyPropertyChanged("NewPatientBloodType");
            }
        }

        public RH NewPatientBloodRh {
            get { return _newPatientBloodRh; }
            set {
                _newPatientBloodRh = value;
                NotifyPropertyChanged("NewPatientBloodRh");
            }
        }

        public string Alerts {
            get { return _alerts; }
            set {
                _alerts = value;
                NotifyPropertyChanged("Alerts");

            }
        }

        public string KnownAllergies {
            get { return _knownAllergies; }
            set {
                _knownAllergies = value;
                NotifyPropertyChanged("KnownAllergies");
            }
        }

        public string NewPatientEmail {
            get { return _newPatientEmail; }
            set {
                _newPatientEmail = value;
                NotifyPropertyChanged("NewPatientEmail");
            }
        }

        public string NewPatientPhoneNumber {
            get { return _newPatientPhoneNumber; }
            set {
                _newPatientPhoneNumber = value;
                NotifyPropertyChanged("NewPatientPhoneNumber");
            }
        }

        public string NewPatientHeight {
            get { return _newPatientHeight; }
            set {
                _newPatientHeight = value;
                NotifyPropertyChanged("NewPatientHeight");
            }
        }

        public string NewPatientWeight {
            get { return _newPatientWeight; }
            set {
                _newPatientWeight = value;
                NotifyPropertyChanged("NewPatientWeight");
            }
        }

        public string NewPatientSSN {
            get { return _newPatientSSN; }
            set {
                _newPatientSSN = value;
                NotifyPropertyChanged("NewPatientSSN");
            }
        }

        public string NewPatientInstitution {
            get { return _newPatientInstitution; }
            set {
                _newPatientInstitution = value;
                NotifyPropertyChanged("NewPatientInstitution");
            }
        }

        public ObservableCollection<string> AuthorizedPhysicians {
            get { return _authorizedPhysicians; }
            set {
                _authorizedPhysicians = value;
                NotifyPropertyChanged("AuthorizedPhysicians");
            }
        }

        /// <summary>
        /// The add-physician button is enabled only when the list is non-null and holds at least
        /// one entry. A null list or an empty list both disable it.
        /// </summary>
        public List<string> PhysicianList {
            get { return _institutionPhysicians; }
            set {
                _institutionPhysicians = value;
                if (value != null)
                    AddPhysicianButtonEnabled = _institutionPhysicians.Count > 0;
                else
                    AddPhysicianButtonEnabled = false;
                NotifyPropertyChanged("PhysicianList");
            }
        }

        public List<WSPhysician> Physicians {
            get { return _physicians; }
            set { _physicians = value; }
        }

        public bool AddPhysicianButtonEnabled {
            get { return _addPhysicianButton; }
            set {
                _addPhysicianButton = value;
                NotifyPropertyChanged("AddPhysicianButtonEnabled");
            }
        }

        public List<WSPatientPhysicians> PatientPhysicians {
            get { return _patientPhysicians; }
            set { _patientPhysicians = value; }
        }

        public int NonRepeatID {
            get { return _nonPatientUID; }
            set {
                _nonPatientUID = value;
                NotifyPropertyChanged("NonRepeatID");
            }
        }
	#endregion

		/// <summary>
		/// The command parameter must be the clicked DataGridRow, otherwise the cast throws; the
		/// row's bound item is passed to SelectWorklist.
		/// </summary>
		public void DoubleClickSelect(object param) {
			DataGridRow row = (DataGridRow)param;
			object curItem = row.Item;
			SelectWorklist(curItem);
		}

		/// <summary>
		/// A single click only sets WorklistSelect to true when it is currently false; it does not
		/// change the current selection.
		/// </summary>
		public void PatientClickSelect(object param) {
			DataGridRow row = (DataGridRow)param;
			object curItem = row.Item;
			if(!WorklistSelect) {
				WorklistSelect = true;
			}
		}

		/// <summary>
		/// Double-click counterpart for the patient grid: passes the row's item to SelectPatient.
		/// The cast requires a DataGridRow parameter.
		/// </summary>
		public void DoubleClickPatientSelect(object param) {
			DataGridRow row = (DataGridRow)param;
			object curItem = row.Item;
			SelectPatient(curItem);
		}

		/// <summary>
		/// Sets PatientSelect to true on the first single click; later clicks leave it unchanged.
		/// </summary>
		public void SingleClickPatientSelect(object param) {
			DataGridRow row = (DataGridRow)param;
			object curItem = row.Item;
			if(!PatientSelect) {
				PatientSelect = true;
			}
		}

        /// <summary>
        /// Replaces the newPatient field with a fresh Patient before validation runs, so
        /// this.newPatient holds the rejected data even when validation fails. CurrentPatient
        /// changes only on success.
        /// </summary>
        private void AddNewPatient(object x) {
            this.newPatient = new Patient();
            this.newPatient.FirstName = Utility.TransformSpecialChars(NewPatientFirstName);
            this.newPatient.LastName = Utility.TransformSpecialChars(NewPatientLastName);
            // Builds the name in DICOM person-name order, family name then given name joined by a
            // caret. For example, last name "Doe" and first name "Pat" give "Doe^Pat".
            this.newPatient.PatientName = this.newPatient.LastName + "^" + this.newPatient.FirstName;
            this.newPatient.PatientID = Utility.TransformSpecialChars(NewPatientID);
            this.newPatient.OtherPatientID = Utility.TransformSpecialChars(NewPatientOtherID);
            this.newPatient.Gender = NewPatientGender;
            this.newPatient.DateOfBirth = NewPatientDOB;
            this.newPatient.Address.AddressLine1 = Utility.TransformSpecialChars(NewPatientAddressLine1);
            this.newPatient.Address.AddressLine2 = Utility.TransformSpecialChars(NewPatientAddressLine2);
            this.newPatient.Address.City = Utility.TransformSpecialChars(NewPatientCityName);
            this.newPatient.Address.StateOrProvince = Utility.TransformSpecialChars(NewPatientStateName);
            this.newPatient.Address.ZipCode = Utility.TransformSpecialChars(NewPatientZipCode);
            this.newPatient.Address.Country = Utility.TransformSpecialChars(NewPatientCountryName);
            this.newPatient.PhoneNumber = Utility.TransformSpecialChars(NewPatientPhoneNumber);
            this.newPatient.BloodType = NewPatientBloodType;
            this.newPatient.RhType = NewPatientBloodRh;
            this.newPatient.Email = Utility.TransformSpecialChars(NewPatientEmail);
            // ToList copies the collection into a new list, so later edits to AuthorizedPhysicians
            // do not change this patient's list.
            this.newPatient.PhysicianList = AuthorizedPhysicians.ToList();
            this.newPatient.KnownAllergies = Utility.TransformSpecialChars(KnownAllergies);
            this.newPatient.Alert = Utility.TransformSpecialChars(Alerts);

            string notValidFields;
            // The checks run on the raw form values, not on the transformed copies, except the
            // birth date, which is read back from newPatient. All seven checks must pass before
            // anything is saved.
            if (IsValidName(NewPatientLastName) && IsValidName(NewPatientFirstName) && IsFieldValid(NewPatientID) && IsValidBirthDate(newPatient.DateOfBirth) && IsValidEmail(NewPatientEmail) && IsValidHeightOrWeight(NewPatientHeight) && IsValidHeightOrWeight(NewPatientWeight)) {
                // In PACSOnlyMode, height and weight are not converted, and Height and Weight
                // below take whatever values the new Patient already holds.
                if(!PACSOnlyMode) {
                    this.newPatient.Height = ConvertHeightFromCulture(NewPatientHeight);
                    this.newPatient.Weight = ConvertWeightFromCulture(NewPatientWeight);
                }
                Height = newPatient.Height.ToString();
                Weight = newPatient.Weight.ToString();

                // Saving through web services and saving through HL7 are independent steps, so
                // both can run for the same patient. HL7 availability is refreshed just before the
                // HL7 save.
                if (WebServicesMode)
                    WSRInterface.Instance.SaveNewPatientJson(newPatient);
                if (HL7Interface.Instance.IsHL7ConfigEntered) {
                    HL7Interface.Instance.HL7Available = HL7Interface.Instance.Check4HL7Availability();
                    HL7Interface.Instance.SaveNewHL7Patient(newPatient);
                }
            } else {
                // Each failed check is evaluated again so the message lists one localized field
                // name per line under a localized heading.
                notValidFields = Utilities.Instance.Localize("Please_check_the_format_of_the_following_fields") + '\n';
                if (!IsValidName(NewPatientLastName))
                    notValidFields += Utilities.Instance.Localize("Last_Name") + '\n';
                if (!IsValidName(NewPatientFirstName))
                    notValidFields += Utilities.Instance.Localize("First_Name") + '\n';
                if (!IsFieldValid(NewPatientID))
                    notValidFields += Utilities.Instance.Localize("Patient_ID") + '\n';
                if (!IsValidBirthDate(newPatient.DateOfBirth))
                    notValidFields += Utilities.Instance.Localize("Date_Of_Birth") + '\n';
                if (!IsValidEmail(NewPatientEmail))
                    notValidFields += Utilities.Instance.Localize("Email") + '\n';
                if (!IsValidHeightOrWeight(NewPatientHeight))
                    notValidFields += Utilities.Instance.Localize("Height") + '\n';
                if (!IsValidHeightOrWeight(NewPatientWeight))
                    notValidFields += Utilities.Instance.Localize("Weight") + '\n';
                Utility.ShowMessageBox(notValidFields, "");
                // Returns with NewPatientAdded false and without touching CurrentPatient, the
                // workflow tab or the worklist fields.
                NewPatientAdded = false;
                return;
            }
            this.CurrentPatient = newPatient;
            WFPatientName = this.CurrentPatient.PatientName;
            NewPatientAdded = true;
            CKPatientSelection = Visibility.Visible;
            // Anonymous login stores the current NonRepeatID as the patient counter and marks the
            // step as an emergency patient.
            if (AnonLogin) {
                Utility.WritePatientCounter(NonRepeatID);
                NewWorklistProcedureStepDescription = Utility.Localize("Emergency_Patient");
            }
            else if (NewPatientFirstName == "Pat" && NewPatientLastName == "Doe" && NewPatientGender == SEX.O) {
                NewWorklistProcedureStepDescription = Utility.Localize("Emergency_Patient");
            }
            else {
                NewWorklistProcedureStepDescription = "New Patient";
            }
            // The new worklist always starts with modality "OT" and a start time equal to today's
            // date, formatted as a short date in the current culture.
            NewWorklistSPSModality = "OT";
            NewWorklistStartTime = DateTime.Now.ToShortDateString();
            // With no PACS, the worklist is created at once with a null parameter. Otherwise, the
            // user is shown the new-worklist tab to finish it.
            if (NoPACSMode) {
                CreateNewWorklist(null);
            }
            else {
                ShowWorkflowTab(WFTab_NewWorklist);
            }
        }

        /// <summary>
        /// Parses a height string using the active UI language's culture and returns 0 on any
        /// rejection, after logging an error. The same value is returned for invalid input and for
        /// a true zero.
        /// </summary>
        private double ConvertHeightFromCulture(string height) {
            var returnValue = 0d;
            // Only decimal points and group separators are allowed: a sign, a currency symbol or
            // leading and trailing whitespace makes TryParse fail, giving 0.
            var numberStyle = NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands;
            var culture = UserInterface.ActiveSkin.ActiveLanguage.InternalName;

            try {
                // The language's internal name is used as a culture name. If CreateSpecificCulture
                // does not recognize it, it throws, and the catch below returns 0.
                var enCulture = CultureInfo.CreateSpecificCulture(culture);
                NumberFormatInfo format = new NumberFormatInfo();
                format.NumberDecimalSeparator = enCulture.NumberFormat.NumberDecimalSeparator;
                format.NumberGroupSeparator = enCulture.NumberFormat.NumberGroupSeparator;
                // A value containing the group separator but no decimal separator is rejected
                // before parsing. Under en-US, "1,75" returns 0 and "1.75" returns 1.75; under
                // de-DE, "1.75" returns 0 and "1,75" returns 1.75.
                if (height.Contains(format.NumberGroupSeparator) && !height.Contains(format.NumberDecimalSeparator)) {
                    returnValue = 0d;
                    Logger.Error("DPVM->AddNewPatient: Invalid height, values set to 0");
                }
                else if (!Double.TryParse(height, numberStyle, enCulture, out returnValue)) {
                    returnValue = 0d;
                    Logger.Error("DPVM->AddNewPatient: Invalid height, values set to 0");
                }
            }catch(Exception e) {
                Logger.Error("Exception in Height Conversion: " + e.Message);
                returnValue = 0d;
            }
            return returnValue;
        }

        /// <summary>
        /// Applies the same culture, separator and fallback-to-0 rules as ConvertHeightFromCulture,
        /// with weight-specific log text.
        /// </summary>
        private double ConvertWeightFromCulture(string weight) {
            var returnValue = 0d;
            var numberStyle = NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands;
            var culture = UserInterface.ActiveSkin.ActiveLanguage.InternalName;

            try {
                var enCulture = CultureInfo.CreateSpecificCulture(culture);
                NumberFormatInfo format = new NumberFormatInfo();
                format.NumberDecimalSeparator = enCulture.NumberFormat.NumberDecimalSeparator;
                format.NumberGroupSeparator = enCulture.NumberFormat.NumberGroupSeparator;
                if (weight.Contains(format.NumberGroupSeparator) && !weight.Contains(format.NumberDecimalSeparator)) {
                    returnValue = 0d;
                    Logger.Error("DPVM->AddNewPatient: Invalid weight, values set to 0");
                }
                else if (!Double.TryParse(weight, numberStyle, enCulture, out returnValue)) {
                    returnValue = 0d;
                    Logger.Error("DPVM->AddNewPatient: Invalid weight, values set to 0");
                }
            }catch(Exception e) {
                Logger.Error("Exception in Weight Conversion: " + e.Message);
                returnValue = 0d;
            }
            return returnValue;
        }

		/// <summary>
		/// Hides the confirmation window instead of closing it, so it can be shown again.
		/// StoreFailed is set to true so that later code sees the store as not completed.
		/// </summary>
		private void CancelClosingApp(object x) {
			if(cam != null) {
				cam.btnCancel.IsCancel = true;
				cam.Visibility = Visibility.Hidden;
			}
			StoreFailed = true;
		}

		/// <summary>
		/// Runs on dispMain so the bound collections change on the UI thread; Invoke waits until
		/// the work has run before returning.
		/// </summary>
		public void WorklistClear(object param) {

			dispMain.Invoke(new Action(() => {
				ClearAllWorklistTextBoxes();
				ClearAllNewWorklistTextBoxes();
				WorklistResponses.Clear();
				WorklistNoFind = String.Empty;
				doingWorklistSearch = false;
			}), DispatcherPriority.Background, null);

		}
		/// <summary>
		/// Patients may be null and is cleared only when present. PatientResponses is cleared
		/// without a null test.
		/// </summary>
		public void PatientClear(object param) {

			dispMain.Invoke(new Action(() => {
				ClearAllPatientTextBoxes();
				PatientResponses.Clear();
				ClearNewPatientForm();
				if(Patients != null)
					Patients.Clear();
				PatientNoFind = String.Empty;
			}), DispatcherPriority.Background, null);

		}

		/// <summary>
		/// DiscontinueWorklist can return early when the user declines to discard images. Even
		/// then, this method still sets StoreFailed to false and hides the workflow window.
		/// </summary>
		private void DiscontinueAndCloseApp(object param) {
			if(cam != null)
				cam.Close();
			DiscontinueWorklist(null);

			StoreFailed = false;

			// Activates and focuses the owner window so focus returns to it after the workflow
			// window is hidden.
			if(wfWin.IsVisible) {
				wfWin.Hide();
				wfWin.Owner.Activate();
				wfWin.Owner.Focus();
			}
		}
		/// <summary>
		/// Asks for confirmation only when the active session already has files. An empty session
		/// is discarded without asking.
		/// </summary>
		private void DiscontinueWorklist(object param) {

			//Check whether User wants to deleete the Discontinued Session Images

			if(SessionManager.ActiveSession.GetSessionFiles().Count > 0) {

				var strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Are_you_sure_you_want_to_discard_all_images_and_data_for_the_current_study");
				string strLocTxt;
				strLoc.ResolveLocalizedValue(out strLocTxt);

				// MwlEcho is set to the prompt text before the answer is known, so it keeps that
				// text even when the user answers No.
				MwlEcho = strLocTxt;

				// Answering No leaves the session, the registry and the workflow state untouched.
				if(Utility.ShowMessageBoxWithResult(strLocTxt, String.Empty, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) {
					return;
				}

			}

			// The workflow buttons and window are reset, and the camera is unfrozen, before the
			// session data is removed.
			ResetWorkflowButtons();
			ClearWorkflowManagementWindow();
			Dicom.acqusition.UnfreezeCameraOnSessionEnd();

			// The folder name is captured here, because ActiveSession is deleted further down.
			var delString = SessionManager.ActiveSession.FolderName;
			var sList = Utility.ReadSessionRegistry();

			// Only entries equal to the folder name are removed, then any doubled separators are
			// collapsed. For "a;b;c" with b, the result is "a;c".
			sList = string.Join(";", sList.Split(';').Where(s => s != delString));

			sList = sList.Replace(";;", ";");

			// The filtered list is written back to the registry, then UpdateSessionListDisplay
			// filters it again by folder existence and writes the registry a second time.
			Utility.WriteSessionRegistry(sList);
			UpdateSessionListDisplay(sList);
			// SendNSET is called before the session is deleted and before CurrentPatient is
			// cleared.
			SendNSET(true);
			// The session is deleted only while ActiveSession is set. PrepareNewSession then sets
			// up the next session with no current patient.
			if (SessionManager.ActiveSession != null) SessionManager.DeleteSession(SessionManager.ActiveSession);
			CurrentPatient = null;
			PrepareNewSession();
			if (cam != null) cam.Close();
			// Reports idle mode to the encounter service and sets the local mode label and state
			// to match.
			WSRInterface.Instance.SendModeToEncounter("IdleMode","");
			CurrentCapSureMode = GetLocalizedString("Idle");
			C2CVLState = C2StatesEnum.READY;
		}

		/// <summary>
		/// Rebuilds SessionList from a semicolon-separated registry string, keeping only non-empty
		/// names whose folder exists under RootStoreFolder, and writes the kept names back. For
		/// example, "a;b;" where only folder a exists results in SessionList [a] and the registry
		/// "a".
		/// </summary>
		public void UpdateSessionListDisplay(string sList) {
			var retStr = String.Empty;

			// The input must be non-null, because EndsWith is called on it directly.
			var sessionlist = sList;
			var rList = new List<string>();
			if (sessionlist.EndsWith(";"))
				sessionlist = sessionlist.Substring(0, sessionlist.Length - 1);
			SessionList.Clear();

			if (sessionlist != String.Empty) {
				var sArray = sessionlist.Split(';');
				for (int i = 0; i < sArray.Length; i++) {
					// Empty entries, such as those produced by doubled separators, are skipped, as
					// are names whose directory is missing.
					if (sArray[i] != string.Empty && Directory.Exists(RootStoreFolder + "\\" + sArray[i])) {
						rList.Add(sArray[i]);
					}
				}
				if (rList.Count > 0) {
					foreach (var item in rList) {
						if (retStr.Length > 0)
							retStr += ";";
						retStr += item;
					}

				}
			}
			// SessionList is assigned a new list after being cleared, so an empty input leaves it
			// as an empty list.
			SessionList = rList;

			// The registry is always rewritten, with an empty string when nothing is kept. The
			// stored list therefore never names a missing folder.
			Utility.WriteSessionRegistry(retStr);
		}


        //Echo Routines for MPPS and STORAGE
        private void EchoMpps(object x) {
            // Shows the localized "Acquiring" text first, so the UI shows progress while the echo
            // runs.
            var strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Acquiring");
            string strLocTxt;
            strLoc.ResolveLocalizedValue(out strLocTxt);
            MppsEcho = strLocTxt;

            // With an empty host, an empty AET or a port of zero or less, no echo is attempted:
            // the result is reported as failed at once.
            if (MppsHost == String.Empty || MppsPort <= 0 || MppsAET == String.Empty) {
                strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Failed");
                strLoc.ResolveLocalizedValue(out strLocTxt);
                MppsEcho = strLocTxt;
                this.ConnectionToMPPS = false;
                return;
            }

            // The dispatcher is captured on the calling thread before the worker starts, because
            // inside the worker CurrentDispatcher would refer to the worker's own dispatcher.
            var dispatcher = Dispatcher.CurrentDispatcher;
            // The echo runs on a new foreground thread so the UI stays responsive. A foreground
            // thread keeps the process alive until the echo returns.
            System.Threading.Thread t = new System.Threading.Thread(() => {
                bool spStatus = CEcho.DoEchoAET(MppsHost, MppsPort, LocalAET, MppsAET, Logger, this);
                // The connection flag is assigned on the worker thread; only the echo text is
                // marshalled back to the UI thread.
                this.ConnectionToMPPS = spStatus;

                // BeginInvoke queues the text update without making the worker wait for it.
                dispatcher.BeginInvoke(new Action(() => {
                    if (spStatus) {
                        strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Success");
                        strLoc.ResolveLocalizedValue(out strLocTxt);
                        MppsEcho = strLocTxt;
                    }
                    else {
                        strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Failed");
                        strLoc.ResolveLocalizedValue(out strLocTxt);
                        MppsEcho = strLocTxt;
                    }
                }));
            });
            t.Start();
        }

        /// <summary>
        /// Works the same way as EchoMpps, but for the storage node: the result goes to StorageEcho
        /// and ConnectionToPACS.
        /// </summary>
        private void EchoStorage(object x) {
            var strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Acquiring");
            string strLocTxt;
            strLoc.ResolveLocalizedValue(out strLocTxt);
            StorageEcho = strLocTxt;

            // The same missing-setting rule applies: an empty host or AET, or a port below 1,
            // fails without using the network.
            if (StorageHost == String.Empty || StoragePort <= 0 || StorageAET == String.Empty) {
                strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Failed");
                strLoc.ResolveLocalizedValue(out strLocTxt);
                StorageEcho = strLocTxt;
                this.ConnectionToPACS = false;
                return;
            }

            var dispatcher = Dispatcher.CurrentDispatcher;
            System.Threading.Thread t = new System.Threading.Thread(() => {
                bool spStatus = CEcho.DoEchoAET(StorageHost, StoragePort, LocalAET, StorageAET, Logger, this);
                this.ConnectionToPACS = spStatus;
                dispatcher.BeginInvoke(new Action(() => {
                    if (spStatus) {
                        strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Success");
                        strLoc.ResolveLocalizedValue(out strLocTxt);
                        StorageEcho = strLocTxt;
                    }
                    else {
                        strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Failed");
                        strLoc.ResolveLocalizedValue(out strLocTxt);
                        StorageEcho = strLocTxt;
                    }
                }));
            });
            t.Start();
        }

        /// <summary>
        /// Checks the storage commitment node. The result sets StorageCommitmentEnabled, which also
        /// updates the commitment color and status text.
        /// </summary>
        private void EchoStorageCmmt(object x) {
            var strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Acquiring");

            string strLocTxt;
            strLoc.ResolveLocalizedValue(out strLocTxt);
            StorageCmmtEcho = strLocTxt;

            if (StorageCmmtHost == String.Empty || StorageCmmtPort <= 0 || StorageCmmtAET == String.Empty) {
                strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Failed");
                strLoc.ResolveLocalizedValue(out strLocTxt);
                StorageCmmtEcho = strLocTxt;
                // A failure here sets the color to "Red", which blanks the status text when
                // ShowStatuses is off.
                this.StorageCommitmentEnabled = false;
                return;
            }

            var dispatcher = Dispatcher.CurrentDispatcher;
            System.Threading.Thread t = new System.Threading.Thread(() => {
                bool spStatus = CEcho.DoEchoAET(StorageCmmtHost, StorageCmmtPort, LocalAET, StorageCmmtAET, Logger, this);
                // Assigned on the worker thread, so the property's setter chain and its change
                // notifications run there. A successful echo enables commitment only when
                // UseSharedAETStorageCmmt is also true.
                this.StorageCommitmentEnabled = spStatus;
                dispatcher.BeginInvoke(new Action(() => {
                    if (spStatus) {
                        strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Success");
                        strLoc.ResolveLocalizedValue(out strLocTxt);
                        StorageCmmtEcho = strLocTxt;
                    }
                    else {
                        strLoc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:Failed");
                        strLoc.ResolveLocalizedValue(out strLocTxt);
                        StorageCmmtEcho = strLocTxt;
                    }
                }));
            });
            t.Start();
        }
	}
}
