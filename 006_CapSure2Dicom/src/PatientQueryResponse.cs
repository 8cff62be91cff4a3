/*
 * Wraps a DICOM dataset returned for a patient query and exposes chosen patient attributes as
 * string properties. Both constructors run ValidateDataset, which adds an empty element for any
 * missing tag from a fixed patient list, so later setters have an element to write into. Each
 * property looks its element up in the dataset on every call. The dataset is the only state, so
 * changes made through Dataset and through the properties are seen by each other.
 */
using System;
using Dicom.Data;
using System.Windows;

namespace CapSure2.Dicom
{
    public class PatientQueryResponse
    {
        /// <summary>
        /// Readonly and set once by a constructor; the constructor keeps the caller's reference
        /// rather than copying it, so edits made through this object change that same dataset.
        /// </summary>
        private readonly DcmDataset _dataset;
        public DcmDataset Dataset { get { return _dataset; } }

        /// <summary>
        /// Starts from a new empty dataset, so ValidateDataset adds every listed tag. Each property
        /// then returns whatever GetValueString yields for an element that has no value.
        /// </summary>
        public PatientQueryResponse()
        {
            _dataset = new DcmDataset();
            ValidateDataset();
        }
        /// <summary>
        /// Any exception from ValidateDataset is caught and shown instead of rethrown. Because
        /// _dataset is assigned first, the object is still built holding the dataset as passed,
        /// even a null one.
        /// </summary>
        public PatientQueryResponse(DcmDataset dataset)
        {
            try
            {
                _dataset = dataset;
                ValidateDataset();
            }
            catch (Exception ad)
            {
                // Only the exception's Message is shown; its type and stack trace are not kept.
                MessageBox.Show("EXCEPTION: " + ad.Message);
            };
        }

        /// <summary>
        /// Requires a non-null Dataset and throws NullReferenceException otherwise. For each tag it
        /// calls GetElement and calls AddElement only when nothing is found, so existing elements
        /// and their values are left as they are.
        /// </summary>
        private void ValidateDataset()
        {
            if (Dataset == null)
                throw new NullReferenceException("Dataset is null");

            // Example: a result carrying only PatientID and PatientsName keeps those two values
            // and gets every other listed tag added empty.
            DcmElement elem = Dataset.GetElement(DicomTags.PatientsName);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientsName);
            }
            elem = Dataset.GetElement(DicomTags.PatientID);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientID);
            }
            elem = Dataset.GetElement(DicomTags.PatientsBirthDate);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientsBirthDate);
            }
            elem = Dataset.GetElement(DicomTags.PatientsSex);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientsSex);
            }
            elem = Dataset.GetElement(DicomTags.OtherPatientIDs);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.OtherPatientIDs);
            }
            elem = Dataset.GetElement(DicomTags.StationName);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.StationName);
            }
            elem = Dataset.GetElement(DicomTags.PatientsAddress);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientsAddress);
            }
            elem = Dataset.GetElement(DicomTags.RegionOfResidence);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.RegionOfResidence);
            }
            elem = Dataset.GetElement(DicomTags.CountryOfResidence);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.CountryOfResidence);
            }
            // PatientsSize is exposed below as PatientHeight; in DICOM this attribute holds the
            // patient's height in metres.
            elem = Dataset.GetElement(DicomTags.PatientsSize);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientsSize);
            }
            elem = Dataset.GetElement(DicomTags.PatientsWeight);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientsWeight);
            }
            elem = Dataset.GetElement(DicomTags.PatientsTelephoneNumbers);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.PatientsTelephoneNumbers);
            }
            elem = Dataset.GetElement(DicomTags.Allergies);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.Allergies);
            }
            elem = Dataset.GetElement(DicomTags.MedicalAlerts);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.MedicalAlerts);
            }
            elem = Dataset.GetElement(DicomTags.StationName);
            if (elem == null)
            {
                Dataset.AddElement(DicomTags.StationName);
            }
        }

        /// <summary>
        /// Each getter below works the same way: it returns the element's GetValueString, or
        /// String.Empty when the tag is absent from Dataset.
        /// </summary>
        public string PatientID
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientID);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            // Each setter writes through SetValueString. It does nothing, and raises no error,
            // when the element is absent, and it does not check the value's format.
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientID);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        /// <summary>
        /// The value is stored as given, so DICOM person-name formatting such as Family^Given is up
        /// to the caller.
        /// </summary>
        public string PatientName
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsName);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsName);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        /// <summary>
        /// DICOM dates use the YYYYMMDD form, for example 19800131; this property passes the string
        /// through unchanged.
        /// </summary>
        public string PatientBirthDate
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsBirthDate);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsBirthDate);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        /// <summary>
        /// DICOM uses M, F or O for this attribute; the property does not enforce those values.
        /// </summary>
        public string PatientSex
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsSex);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsSex);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        public string PatientAddress
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsAddress);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsAddress);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        /// <summary>
        /// Maps to OtherPatientIDs, which is read and written here as a single string.
        /// </summary>
        public string PatientOtherID
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.OtherPatientIDs);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.OtherPatientIDs);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        public string PatientRegion
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.RegionOfResidence);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.RegionOfResidence);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        public string PatientCountry
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.CountryOfResidence);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.CountryOfResidence);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        public string PatientHeight
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsSize);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsSize);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        /// <summary>
        /// DICOM records this attribute in kilograms; the string is stored without checking.
        /// </summary>
        public string PatientWeight
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsWeight);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsWeight);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        public string PatientPhone
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsTelephoneNumbers);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.PatientsTelephoneNumbers);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        public string PatientAllergies
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.Allergies);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.Allergies);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        public string PatientAlerts
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.MedicalAlerts);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.MedicalAlerts);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
        /// <summary>
        /// StationName is one of the tags ValidateDataset adds, so this setter has an element to
        /// write into even on a newly built object.
        /// </summary>
        public string StationName
        {
            get
            {
                DcmElement elem = Dataset.GetElement(DicomTags.StationName);
                if (elem != null)
                    return elem.GetValueString();
                return String.Empty;
            }
            set
            {
                DcmElement elem = Dataset.GetElement(DicomTags.StationName);
                if (elem != null)
                    elem.SetValueString(value);
            }
        }
    }
}
