/*
 * Holds worklist query criteria as a DICOM dataset created by WorklistQueryModel.NewDataset and
 * exposes its fields as bindable properties that raise PropertyChanged. Patient name, patient ID
 * and accession number read and write top-level elements, returning empty text when an element is
 * absent. Modality and the scheduled start date sit in the first item of the Scheduled Procedure
 * Step Sequence, found by two lookup helpers. StudyDateFrom and StudyDateTo are plain fields that
 * the constructor combines once into the date range, so later changes to them do not reach the
 * dataset.
 */
using System;
using System.ComponentModel;
using Dicom.Data;
using CapSure2.Dicom;

namespace CapSure2.Dicom
{
    public class WorklistQueryRequest : INotifyPropertyChanged
    {
        /// <summary>
        /// Caches the date range as read back from the dataset element, not the raw text that was
        /// assigned.
        /// </summary>
        private string _studyDateRange;

        public DcmDataset Dataset
        {
            get { return _dataset; }
            set { _dataset = value; }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the dataset already exists when
        /// the constructor writes StudyDateRange into it.
        /// </summary>
        DcmDataset _dataset = WorklistQueryModel.NewDataset();

        public WorklistQueryRequest()
        {
            StudyDateFrom = DateTime.Now.AddYears(-1);
            StudyDateTo = DateTime.Now;
            // Builds a DICOM date range in the form yyyyMMdd-yyyyMMdd, from one year before now up
            // to today, and stores it in the scheduled start date element.
            StudyDateRange = StudyDateFrom.ToString("yyyyMMdd") + "-" + StudyDateTo.ToString("yyyyMMdd");
        }

        #region Members

        public string StudyDateRange
        {
            get { return _studyDateRange; }
            set
            {
                var scheduledProcedureStepStartDateTagElement = GetScheduledProcedureStepStartDate();
                scheduledProcedureStepStartDateTagElement.SetValueString(value);
                // Reading back after writing keeps the cached string equal to whatever the element
                // actually holds.
                _studyDateRange = scheduledProcedureStepStartDateTagElement.GetValueString();
            }
        }
        /// <summary>
        ///     Gets SCHEDULED PROCEDURE STEP START DATE elements
        /// </summary>
        /// <returns></returns>
        DcmElement GetScheduledProcedureStepStartDate()
        {
            DcmElement scheduledProcedureStepStartDateTagElement = null;
            DcmItemSequence scheduleProcedureStepSq = Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence);
            if (scheduleProcedureStepSq != null)
            {
                // Only the first sequence item is consulted, and both lookup helpers use that same
                // item.
                DcmItemSequenceItem sqItem = scheduleProcedureStepSq.SequenceItems[0];
                if (sqItem != null)
                    scheduledProcedureStepStartDateTagElement = sqItem.Dataset.GetElement(DicomTags.ScheduledProcedureStepStartDate);
            }
            return scheduledProcedureStepStartDateTagElement;
        }

        /// <summary>
        /// A missing Modality element throws NullReferenceException. Text that matches no enum
        /// name, including the empty value, is returned as ALL.
        /// </summary>
        public Modalities Modality
        {
            get
            {
                var modalityTagElement = GetModalityElement();
                if (modalityTagElement == null)
                    throw (new NullReferenceException());
                var modalityString = modalityTagElement.GetValueString();
                Modalities returnValue;
                // Enum.TryParse here is case-sensitive, so a lowercase modality code in the
                // dataset falls through to ALL.
                if (Enum.TryParse(modalityString, out returnValue))
                    return returnValue;
                return Modalities.ALL;
            }
            set
            {
                DcmElement modalityTagElement = GetModalityElement();
                // The enum name is written as text, so the getter can parse it back. ALL is written
                // as an empty value, which matches any modality and reads back as ALL.
                modalityTagElement.SetValueString(value == Modalities.ALL ? string.Empty : value.ToString());
                NotifyPropertyChanged("Modality");
            }
        }

        /// <summary>
        /// Gets the Modality element
        /// </summary>
        /// <returns></returns>
        DcmElement GetModalityElement()
        {
            DcmElement modalityTagElement = null;
            DcmItemSequence scheduleProcedureStepSq = Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence);
            if (scheduleProcedureStepSq != null)
            {
                DcmItemSequenceItem sqItem = scheduleProcedureStepSq.SequenceItems[0];
                if (sqItem != null)
                    modalityTagElement = sqItem.Dataset.GetElement(DicomTags.Modality);
            }
            return modalityTagElement;
        }

        /// <summary>
        /// Gets/Sets the Patient's Name
        /// </summary>
        public string PatientsName
        {
            get
            {
                // PatientsName, PatientID and AccessionNumber all follow this pattern: a missing
                // top-level element reads as empty text.
                var patientsNameTagElement = Dataset.GetElement(DicomTags.PatientsName);
                if (patientsNameTagElement != null)
                    return patientsNameTagElement.GetValueString();
                return string.Empty;
            }
            set
            {
                var patientsNameTagElement = Dataset.GetElement(DicomTags.PatientsName);
                // When the element is missing the value is dropped, yet the change notification
                // below still fires.
                if (patientsNameTagElement != null)
                    patientsNameTagElement.SetValueString(value);
                NotifyPropertyChanged("PatientsName");
            }
        }

        /// <summary>
        /// Gets/Sets the Patient's ID
        /// </summary>
        public string PatientID
        {
            get
            {
                var patientIDTagElement = Dataset.GetElement(DicomTags.PatientID);
                if (patientIDTagElement != null)
                    return patientIDTagElement.GetValueString();
                return string.Empty;
            }
            set
            {
                var patientIDTagElement = Dataset.GetElement(DicomTags.PatientID);
                if (patientIDTagElement != null)
                    patientIDTagElement.SetValueString(value);
                NotifyPropertyChanged("PatientID");
            }
        }

        /// <summary>
        /// Gets/Sets the Accession Number
        /// </summary>
        public string AccessionNumber
        {
            get
            {
                var accessionNumberTagElement = Dataset.GetElement(DicomTags.AccessionNumber);
                if (accessionNumberTagElement != null)
                    return accessionNumberTagElement.GetValueString();
                return string.Empty;
            }
            set
            {
                var accessionNumberTagElement = Dataset.GetElement(DicomTags.AccessionNumber);
                if (accessionNumberTagElement != null)
                    accessionNumberTagElement.SetValueString(value);
                NotifyPropertyChanged("AccessionNumber");
            }
        }

        /// <summary>
        /// Gets/Sets the study date from
        /// </summary>
        DateTime _studyDateFrom;
        /// <summary>
        /// This value is kept only in the field and never written to the dataset. StudyDateRange
        /// must be set for a new range to affect the query.
        /// </summary>
        public DateTime StudyDateFrom
        {
            get
            {
                return _studyDateFrom;
            }
            set
            {
                _studyDateFrom = value;
                NotifyPropertyChanged("StudyDateFrom");
            }
        }

        /// <summary>
        /// Gets/Sets the study date to
        /// </summary>
        DateTime _studyDateTo;
        public DateTime StudyDateTo
        {
            get
            {
                return _studyDateTo;
            }
            set
            {
                _studyDateTo = value;
                NotifyPropertyChanged("StudyDateTo");
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is checked for null first, so raising a change with no subscribers does
        /// nothing.
        /// </summary>
        void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
