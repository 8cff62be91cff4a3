/*
 * Wraps a DICOM dataset returned by a modality worklist query and exposes its fields as typed
 * properties. Both constructors run ValidateDataset, which adds each expected top-level element
 * plus a first Scheduled Procedure Step Sequence item holding the expected per-step elements. The
 * accessors therefore normally find their targets, though the added values are empty. Top-level
 * string properties read through GetElement; when the element is absent, a get returns an empty
 * string and a set does nothing. Per-step properties walk to the first sequence item, with getters
 * that catch exceptions and setters that let them propagate. The auto-properties at the end live
 * only on this object, not in the dataset.
 */
using System;
using Dicom;
using Dicom.Data;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Reads and writes go straight to the wrapped dataset, so changes made through this class are
    /// visible to anyone else holding that dataset.
    /// </summary>
    public class WorklistQueryResponse
    {
        /// <summary>
        /// The reference is fixed at construction, but the dataset's contents still change through
        /// ValidateDataset and the setters.
        /// </summary>
        private readonly DcmDataset _dataset;

        public DcmDataset Dataset
        {
            get { return _dataset; }
        }

        /// <summary>
        /// Starts from an empty dataset; after validation every expected element exists with no
        /// value.
        /// </summary>
        public WorklistQueryResponse()
        {
            _dataset = new DcmDataset();
            // Validation runs here too, so an empty dataset gets the same layout as a query
            // response.
            ValidateDataset();
        }

        /// <summary>
        /// Stores the caller's dataset by reference, so ValidateDataset adds missing elements to
        /// the caller's own object. A null argument makes construction throw
        /// NullReferenceException.
        /// </summary>
        public WorklistQueryResponse(DcmDataset dataset)
        {
            _dataset = dataset;
            ValidateDataset();
        }

        /** This method ensures the contained dataset is valid for our program.
           * It ensures all DICOM tags we expect to be available are in fact available.
           * However, some of these tags may remain empty.
           */
        private void ValidateDataset()
        {
            // Only reachable through the dataset constructor, since the parameterless one always
            // supplies a new dataset.
            if (Dataset == null) { throw new NullReferenceException("Dataset is null"); }

            // Each top-level check adds an element only when GetElement finds none, so values
            // already present from the query are kept.
            DcmElement element = Dataset.GetElement(DicomTags.AccessionNumber);
            if (element == null) { Dataset.AddElement(DicomTags.AccessionNumber); }

            element = Dataset.GetElement(DicomTags.ReferringPhysiciansName);
            if (element == null) { Dataset.AddElement(DicomTags.ReferringPhysiciansName); }

            element = Dataset.GetElement(DicomTags.PatientsName);
            if (element == null) { Dataset.AddElement(DicomTags.PatientsName); }

            element = Dataset.GetElement(DicomTags.PatientID);
            if (element == null) { Dataset.AddElement(DicomTags.PatientID); }

            element = Dataset.GetElement(DicomTags.PatientsBirthDate);
            if (element == null) { Dataset.AddElement(DicomTags.PatientsBirthDate); }

            element = Dataset.GetElement(DicomTags.PatientsSex);
            if (element == null) { Dataset.AddElement(DicomTags.PatientsSex); }

            element = Dataset.GetElement(DicomTags.OtherPatientIDs);
            if (element == null) { Dataset.AddElement(DicomTags.OtherPatientIDs); }

            element = Dataset.GetElement(DicomTags.StudyInstanceUID);
            if (element == null) { Dataset.AddElement(DicomTags.StudyInstanceUID); }

            element = Dataset.GetElement(DicomTags.RequestedProcedureID);
            if (element == null) { Dataset.AddElement(DicomTags.RequestedProcedureID); }

            element = Dataset.GetElement(DicomTags.Modality);
            // Modality is ensured at the top level here and again inside the sequence item below;
            // the Modality property reads only the sequence item's copy.
            if (element == null) { Dataset.AddElement(DicomTags.Modality); }

            element = Dataset.GetElement(DicomTags.ScheduledProcedureStepStatus);
            if (element == null) { Dataset.AddElement(DicomTags.ScheduledProcedureStepStatus); }

            // The Scheduled Procedure Step Sequence is created when missing, because every
            // per-step accessor depends on it.
            DcmItemSequence seq = Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence);
            if (seq == null)
            {
                seq = new DcmItemSequence(DicomTags.ScheduledProcedureStepSequence);
                Dataset.AddItem(seq);
            }

            // Only the first item is checked and filled; further items in a multi-step response
            // are left as received.
            DcmItemSequenceItem seqItem = (seq.SequenceItems.Count > 0 ? seq.SequenceItems[0] : null);
            if (seqItem == null)
            {
                seqItem = new DcmItemSequenceItem();
                seq.AddSequenceItem(seqItem);
            }

            element = seqItem.Dataset.GetElement(DicomTags.Modality);
            // Per-step elements go into the first item's own dataset, which the sequence-based
            // properties read.
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.Modality); }

            element = seqItem.Dataset.GetElement(DicomTags.RequestedContrastAgent);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.RequestedContrastAgent); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledStationAETitle);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledStationAETitle); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledProcedureStepStartDate);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledProcedureStepStartDate); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledProcedureStepStartTime);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledProcedureStepStartTime); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledPerformingPhysiciansName);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledPerformingPhysiciansName); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledProcedureStepDescription);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledProcedureStepDescription); }

            // The protocol code sequence is only created if absent; no item is added to it.
            DcmItemSequence scheduledProtocolCodeSequence = seqItem.Dataset.GetSQ(DicomTags.ScheduledProtocolCodeSequence);
            if (scheduledProtocolCodeSequence == null)
            {
                scheduledProtocolCodeSequence = new DcmItemSequence(DicomTags.ScheduledProtocolCodeSequence);
                seqItem.Dataset.AddItem(scheduledProtocolCodeSequence);
            }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledProcedureStepID);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledProcedureStepID); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledStationName);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledStationName); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledProcedureStepLocation);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledProcedureStepLocation); }

            element = seqItem.Dataset.GetElement(DicomTags.PreMedication);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.PreMedication); }

            element = seqItem.Dataset.GetElement(DicomTags.ScheduledProcedureStepStatus);
            if (element == null) { seqItem.Dataset.AddElement(DicomTags.ScheduledProcedureStepStatus); }
        }
        /// <summary>
        /// Maps the scheduled modality string onto the Modalities enum, falling back to OT.
        /// </summary>
        public Modalities Modality
        {
            get
            {
                DcmElement modalityElement = GetModalityElement();
                if (modalityElement == null)
                {
                    // Reached when the sequence is missing, its first item is null, or that item
                    // has no Modality element.
                    throw new NullReferenceException();
                }

                string scheduledModality = modalityElement.GetValueString();

                Modalities modalities;

                // This TryParse overload matches member names case-sensitively and also accepts
                // numeric strings. An empty value or a name outside the enum returns OT instead of
                // throwing.
                if (Enum.TryParse<Modalities>(scheduledModality, out modalities))
                {
                    return modalities;
                }
                else
                {
                    return Modalities.OT;
                }

            }
            set
            {
                DcmElement modalityElement = GetModalityElement();
                try
                {
                    // The enum value is turned into its name, parsed back and written as text. A
                    // value outside the enum's names comes out of ToString as a number, which
                    // Enum.Parse accepts, so that number is written.
                    modalityElement.SetValueString(Enum.Parse(typeof(Modalities), value.ToString()).ToString());
                }
                catch (Exception)
                {
                    // Writes OT when parsing or writing throws. If GetModalityElement returned
                    // null, this line throws again and the exception escapes.
                    modalityElement.SetValueString(Modalities.OT.ToString());
                }
            }

        }

        /// <summary>
        /// Looks up Modality only in the first Scheduled Procedure Step item. Returns null when the
        /// sequence or element is absent, but an empty sequence makes the [0] index throw instead.
        /// </summary>
        private DcmElement GetModalityElement()
        {
            DcmElement element = null;
            DcmItemSequence scheduledProcedureStepSequence = Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence);
            if (scheduledProcedureStepSequence != null)
            {
                DcmItemSequenceItem dcmSeqItem = scheduledProcedureStepSequence.SequenceItems[0];
                if (dcmSeqItem != null)
                {
                    element = dcmSeqItem.Dataset.GetElement(DicomTags.Modality);
                }
            }
            return element;
        }

        /// <summary>
        /// Same shape as the other top-level string properties: an absent element reads as an empty
        /// string and a set is silently dropped. After ValidateDataset this happens only if the
        /// element was removed later.
        /// </summary>
        public string PatientsName
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientsName);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientsName);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }

        /// <summary>
        /// The stored text is returned as is; no date parsing or format check happens here.
        /// </summary>
        public string PatientsBirthDate
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientsBirthDate);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientsBirthDate);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }

        public string PatientsSex
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientsSex);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientsSex);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }

        public string PatientID
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientID);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.PatientID);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }

        public string AccessionNumber
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.AccessionNumber);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.AccessionNumber);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }




        public string StudyInstanceUID
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.StudyInstanceUID);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.StudyInstanceUID);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }

        /// <summary>
        /// RequestedProcedureDescription is not among the elements ValidateDataset adds. Unless the
        /// query response carried it, this reads as empty and assignments are ignored.
        /// </summary>
        public string RequestedProcedureDescription
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.RequestedProcedureDescription);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.RequestedProcedureDescription);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }

        /// <summary>
        /// The getter returns null on any failure along the chain, while ScheduledProcedureStepID
        /// returns an empty string. The setter has no guard, so a missing sequence, item or element
        /// throws.
        /// </summary>
        public string ScheduledProcedureStepDescription
        {
            get
            {
                try
                {
                    return Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                        .SequenceItems[0]
                        .Dataset.GetElement(DicomTags.ScheduledProcedureStepDescription)
                        .GetValueString();
                }
                catch (Exception)
                {

                    return null;
                }
            }
            set
            {
                Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                       .SequenceItems[0]
                       .Dataset.GetElement(DicomTags.ScheduledProcedureStepDescription)
                       .SetValueString(value);
            }
        }

        /// <summary>
        /// Gives an empty string in two cases: a missing element, or any exception such as a
        /// missing sequence.
        /// </summary>
        public string ScheduledProcedureStepID
        {
            get
            {
                try
                {
                    DcmElement element = Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                                                .SequenceItems[0]
                                                .Dataset.GetElement(DicomTags.ScheduledProcedureStepID);
                    if (element != null)
                    {
                        return element.GetValueString();
                    }
                    return string.Empty;

                }
                catch (Exception)
                {
                    return string.Empty;
                }

            }
            // Throws when the sequence chain is broken; ValidateDataset normally ensures it is
            // intact.
            set
            {
                Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                     .SequenceItems[0]
                     .Dataset.GetElement(DicomTags.ScheduledProcedureStepID)
                     .SetValueString(value);
            }
        }

        public string RequestedProcedureID
        {
            get
            {
                DcmElement element = Dataset.GetElement(DicomTags.RequestedProcedureID);
                if (element != null)
                {
                    return element.GetValueString();
                }
                return string.Empty;
            }
            set
            {
                DcmElement element = Dataset.GetElement(DicomTags.RequestedProcedureID);
                if (element != null)
                {
                    element.SetValueString(value);
                }
            }
        }

        /// <summary>
        /// Start date and start time follow the null-on-failure getter pattern of
        /// ScheduledProcedureStepDescription and throw from their setters when the chain is broken.
        /// </summary>
        public string ScheduledProcedureStepStartDate
        {
            get
            {
                try
                {
                    return Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                        .SequenceItems[0].Dataset.GetElement(DicomTags.ScheduledProcedureStepStartDate)
                        .GetValueString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence).SequenceItems[0].Dataset
                    .GetElement(DicomTags.ScheduledProcedureStepStartDate).SetValueString(value);
            }
        }

        public string ScheduledProcedureStepStartTime
        {
            get
            {
                try
                {
                    return Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                        .SequenceItems[0]
                        .Dataset.GetElement(DicomTags.ScheduledProcedureStepStartTime)
                        .GetValueString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                Dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence).SequenceItems[0].Dataset
                        .GetElement(DicomTags.ScheduledProcedureStepStartTime).SetValueString(value);
            }
        }

        // Filled by the older worklist search (DicomPanelViewModel.WorklistSearch) from CFind.
        public DateTime ResponseDate { get; set; }
        /// <summary>
        /// Plain values held outside the dataset; the dataset-backed accessors above never read or
        /// write them.
        /// </summary>
        public bool HasRequestData { get; set; }
        public string IssuerOfPatientID { get; set; }
        /// <summary>
        /// For example, setting ScheduledStationAET does not change the Scheduled Station AE Title
        /// element that ValidateDataset adds to the sequence item.
        /// </summary>
        public string ScheduledStationAET { get; set; }
        public string ScheduledPerformingPhysiciansName { get; set; }
    }
}
