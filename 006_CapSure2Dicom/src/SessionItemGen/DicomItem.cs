/*
 * Turns a captured frame, an ECG image converted from TIFF, or the session PDF report into a DICOM
 * .dcm file inside a session folder, and deletes that file again on request. Save builds the image
 * dataset from the current worklist entry and the active session. SavePdf2Dcm builds an
 * encapsulated-PDF dataset along the same lines. Both assign study, series and instance UIDs from
 * counters kept on the active session. When the modality changes between saves, an MPPS dataset
 * closing the earlier step is sent before an in-progress one for the new step, and the static
 * AffectedInstanceMPPS UID links those messages across items. The worklist dataset, the session
 * counters and that static UID are shared, so saves from different items affect each other's
 * numbering.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using Dicom;
using Dicom.Data;
using Dicom.Network;
using Dicom.Network.Client;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;


using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.Core.Session.Service;
using CapSure2.Core.UserInterface;
using CapSure2.Dicom.DicomStorageService;
using CapSure2.Core.Session;
using CapSure2.Core.Session.Entities;
using CapSure2.Core.Session.Modules;
using CapSure2.Dicom.DicomLib.ModalityPerformedProcedureStep;
using CapSure2.Core.WelchAllynService.Interfaces;
using ObleBex.WelchAllyn.Export;



namespace CapSure2.Dicom.SessionItemGen
{
    /// <summary>
    /// ModuleItem subclass holding one image, or a PDF flag, that it writes as Name plus ".dcm"
    /// into a folder; the constructor used decides whether Save takes the snapshot, ECG or PDF
    /// path.
    /// </summary>
    class DicomItem : ModuleItem
    {
        // note: this file type we are now using
        private const string _extension = ".dcm";
        /// <summary>
        /// Static, so one MPPS step's UID outlives the item that opened it. GenerateMPPSDataset
        /// creates it when null, and Save and SavePdf2Dcm set it back to null right after the
        /// completion dataset is handed off, so the next in-progress dataset gets a fresh UID.
        /// </summary>
        public static DicomUID AffectedInstanceMPPS = null;
        /// <summary>
        /// Full path of the file last written or deleted; rebuilt from the folder, Name and
        /// Extension on every Save and Delete call.
        /// </summary>
        private string _filename;
        /// <summary>
        /// The image JPEG-encoded by Save and shown in the thumbnail. After the ECG constructor it
        /// is the encoder's BitmapFrame, which lets Save cast it directly on that path; for a PDF
        /// item it is never set.
        /// </summary>
        private BitmapSource _bitmapSource;
        /// <summary>
        /// Copied from Dicom.logger by the snapshot and report constructors; the constructor taking
        /// only a file name leaves it null, so the guarded log calls are skipped for such items.
        /// </summary>
        private CapSure2.Core.Log.ILogger logger;

        /// <summary>
        /// Service container used to look up the user interface, session manager and vital-signs
        /// services; when null, GetModalityType returns null.
        /// </summary>
        private ICore _core;
        /// <summary>
        /// The setter rejects null, but the constructors assign _core directly, so a null core is
        /// refused only when assigned through this property.
        /// </summary>
        private ICore Core
        {
            get
            {
                return this._core;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ICore");
                }
                this._core = value;
            }
        }

        /// <summary>
        /// Set from the ECG argument when a non-PDF file is passed; selects modality "OT" in
        /// GetModalityType and the low-quality JPEG branch in Save.
        /// </summary>
        private bool ecg = false;
        /// <summary>
        /// Set from the ECG argument when the file is a PDF; routes Save to SavePdf2Dcm instead of
        /// image encoding.
        /// </summary>
        private bool pdf = false;
        /// <summary>
        /// Snapshot constructor: takes the current frame from Dicom.acqusition when that source
        /// exists. Without it, _bitmapSource stays null and DefaultDirtyValue is left untouched.
        /// </summary>
        public DicomItem(ICore core = null)
        {
            this._core = core;
            if (Dicom.acqusition != null)
            {
                _bitmapSource = Dicom.acqusition.SnapFrame();
                this.DefaultDirtyValue = true;
            }
            if (Dicom.logger != null)
                logger = Dicom.logger;
 
        }

        /// <summary>
        /// Reload constructor: rebuilds the image from an existing DICOM file through CreateSource,
        /// so that file's frame 0 must hold JPEG data.
        /// </summary>
        public DicomItem(string fileName, ICore core = null)
        {
            this._core = core;
            _bitmapSource = CreateSource(fileName);
            this.DefaultDirtyValue = true;
        }

        /// <summary>
        /// Report constructor. A ".pdf" path only sets pdf. Any other path is read as a TIFF, and
        /// its first frame is re-encoded as a quality-100 JPEG into ecg.jpg in the active session
        /// folder and kept as _bitmapSource.
        /// </summary>
        public DicomItem(string fileName, bool ECG, ICore core = null)
        {
            // check file extension: .tif for ECG or .pdf for Visit/Other reports
            string ext = System.IO.Path.GetExtension(fileName);
            if (ext == ".pdf")
                pdf = ECG;   // must be true, code at DicomControl is false for Visit/Other reports
            else
            {
                // it must be ECG so we save it into a jpeg file
                fileName.Replace(ext, ".jpg");
                string jfile = System.IO.Path.GetFileNameWithoutExtension(fileName);
                // The JPEG always goes to the root store folder, then the active session's folder,
                // then ecg.jpg, so each new ECG item in a session overwrites the previous copy.
                jfile = DicomPanelViewModel.Instance.RootStoreFolder + "/" + DicomPanelViewModel.Instance.SessionManager.ActiveSession.FolderName + "/ecg.jpg";
                ecg = ECG;
                // FileShare.Read lets other readers keep the TIFF open while it is decoded here.
                using (System.IO.FileStream fStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open,
                                                        System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    // PreservePixelFormat keeps the TIFF's own pixel format; only Frames[0] is
                    // taken, so further pages of a multi-page TIFF are ignored.
                    TiffBitmapDecoder decoder = new TiffBitmapDecoder(fStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                     
                    BitmapSource bmpS = decoder.Frames[0];

                    try
                    {
                        // FileMode.Create truncates an existing ecg.jpg before the new JPEG is
                        // written.
                        using (System.IO.FileStream outStream = new System.IO.FileStream(jfile, System.IO.FileMode.Create))
                        {

                            JpegBitmapEncoder encoder1 = new JpegBitmapEncoder();
                            // Quality 100 applies only to the copy on disk; Save re-encodes this
                            // frame at quality 10 for the DICOM file.
                            encoder1.QualityLevel = 100;
                            encoder1.Frames.Add(BitmapFrame.Create(bmpS));
                            // The frame held by the encoder becomes the item's image, so
                            // _bitmapSource is a BitmapFrame on this path, which Save relies on
                            // when it adds it without BitmapFrame.Create.
                            BitmapSource bmpFileS = encoder1.Frames[0];
                            _bitmapSource = bmpFileS;
                            encoder1.Save(outStream);
                        }

                    }
                    catch (Exception e)
                    {
                        // A failure creating or writing ecg.jpg is logged and swallowed; if the
                        // output stream could not be opened, _bitmapSource is still null
                        // afterwards.
                        Dicom.logger.Error("Exception creating jpg file from tif file: " + e.Message);
                    }
                }
            }

            this._core = core;            
            // The item is marked with DefaultDirtyValue on both the PDF and TIFF paths, whether or
            // not the JPEG conversion succeeded.
            this.DefaultDirtyValue = true;
            if (Dicom.logger != null)
                logger = Dicom.logger;
        }

        /// <summary>
        /// Walks the installed GDI+ image decoders and returns the first whose FormatID equals
        /// format.Guid, or null when none matches.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
                if (codec.FormatID == format.Guid)
                    return codec;
            return null;
        }


        /// <summary>
        /// Loads a DICOM file, takes the raw bytes of frame 0 and decodes them as a JPEG stream. It
        /// returns null when the decoder yields no frames, and later frames of a multi-frame file
        /// are ignored.
        /// </summary>
        protected BitmapSource CreateSource(string fileName)
        {
            BitmapSource source = null;

            // load an uncompressed DICOM file 
            DicomFileFormat format = new DicomFileFormat();
            // Any load or parse failure is not caught here and propagates to the constructor's
            // caller.
            format.Load(fileName, DicomReadOptions.Default);

            DcmDataset ds = format.Dataset;
            DcmPixelData pixelData = new DcmPixelData(ds);

            // retrieve frame 0 into a MemoryStream 
            byte[] buffer = (byte[])pixelData.GetFrameDataU8(0);
            // The memory stream is not disposed on purpose: with BitmapCacheOption.None, WPF
            // decodes from the stream on demand, so it must stay readable for as long as the
            // returned source is in use.
            MemoryStream mem = new MemoryStream(buffer);

            JpegBitmapDecoder decoder;

                decoder = new JpegBitmapDecoder(mem, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);

                // Guards against a decoder that produced no frames, in which case the method
                // returns null.
                if (decoder.Frames != null && decoder.Frames.Count > 0)
                {
                    source = decoder.Frames[0];
                }
            
            return source;
        }

        /// <summary>
        /// Save and Delete both build Name plus this extension, so they address the same file in a
        /// folder.
        /// </summary>
        public override string Extension
        {
            get { return _extension; }
        }

        /// <summary>
        /// Chooses the DICOM modality code. It returns null without a core and "OT" for ECG items.
        /// Otherwise it matches substrings in the lower-cased name of the main workspace's source
        /// device: the first pair gives "XC", the second pair "US", and anything else, including an
        /// unreadable name, gives "OT".
        /// </summary>
        private string GetModalityType()
        {
            string modality = null;

            if (_core != null)
            {
                // The user interface service leads to the main workspace, whose source name
                // identifies the capture device.
                IUserInterface ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                string deviceName = string.Empty;
                // A null anywhere along the workspace chain, including a missing UI service, is
                // caught and logged; deviceName then stays empty and the match falls through to
                // "OT".
                try
                {
                    deviceName = ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.Source.Name.ToLower();
                }
                catch (NullReferenceException nre)
                {
                    if (logger != null)
                        logger.Error("DicomItem: GetModalityType: " + nre.ToString()+"\n"+nre.StackTrace);
                }

                if (ecg)
                    modality = "OT";
                else if (deviceName.IndexOf("adlink hdv62") >= 0 || deviceName.IndexOf("total exam hd") >= 0)
                    modality = "XC";
                else if (deviceName.IndexOf("clearprobe") >= 0 || deviceName.IndexOf("ultrasound") >= 0)
                    modality = "US";
                else
                    modality = "OT";
            }
            // Callers use this value for series grouping, MPPS and the SOP class, so a null result
            // reaches those paths unchanged.
            return modality;
        }
        /// <summary>
        /// Builds the dataset for one MPPS message. IN_PROGRESS fills in patient demographics,
        /// station, start date and time, modality and one scheduled-step item from the worklist.
        /// Any other status fills in the end date and time, a status string and one
        /// performed-series item that points at bs.PreviousSeriesUID.
        /// </summary>
        public static DcmDataset GenerateMPPSDataset(MPPSStatus status, DateTime now, IBaseSession bs,
                                                        DicomUID studyUid, WorklistQueryResponse worklist,
                                                        string modality)
        {
            DcmDataset dataset = new DcmDataset();
            try
            {
                // Lazily creates the shared step UID. Callers read AffectedInstanceMPPS after this
                // method returns, so the dataset and the message it travels with carry the same
                // UID.
                if (AffectedInstanceMPPS == null)
                {
                    AffectedInstanceMPPS = DicomUID.Generate();
                }
                // Both statuses carry an empty procedure code sequence.
                DcmItemSequence sq = new DcmItemSequence(DicomTags.ProcedureCodeSequence); // procedure sequence which is EMPTY
                dataset.AddItem(sq);

                // End date and time start out as empty elements; the completion branch later
                // supplies values for them.
                dataset.AddElement(DicomTags.PerformedProcedureStepEndDate);
                dataset.AddElement(DicomTags.PerformedProcedureStepEndTime);

                if (status == MPPSStatus.IN_PROGRESS)
                {
                    // The referenced patient sequence goes in empty; the patient is identified by
                    // the four demographic elements copied from the worklist.
                    DcmItemSequence sqP = new DcmItemSequence(DicomTags.ReferencedPatientSequence); // referenced patient sequence which is EMPTY
                    dataset.AddItem(sqP);
                    dataset.AddElementWithValue(DicomTags.PatientsName, worklist.PatientsName);
                    dataset.AddElementWithValue(DicomTags.PatientID, worklist.PatientID);
                    dataset.AddElementWithValue(DicomTags.PatientsBirthDate, worklist.PatientsBirthDate);
                    dataset.AddElementWithValue(DicomTags.PatientsSex, worklist.PatientsSex);

                    // Station AE title and station name come from the DICOM panel's configuration,
                    // not from the worklist.
                    dataset.AddElementWithValue(DicomTags.PerformedStationAETitle, DicomPanelViewModel.Instance.LocalAET);
                    dataset.AddElementWithValue(DicomTags.PerformedStationName, DicomPanelViewModel.Instance.StationName);
                    dataset.AddElement(DicomTags.PerformedLocation);

                        //always reset these two since new procedure, new time
                        dataset.AddElementWithValueString(DicomTags.PerformedProcedureStepStartDate,
                                                            now.ToString("yyyyMMdd"));
                        // The date uses the eight-digit year-month-day form and the time the
                        // six-digit 24-hour form, so 14:05:09 becomes 140509.
                        dataset.AddElementWithValueString(DicomTags.PerformedProcedureStepStartTime,
                                                            now.ToString("HHmmss"));
                        // Modality appears only in the in-progress dataset; the completion dataset
                        // does not carry it.
                        dataset.AddElementWithValueString(DicomTags.Modality, modality);

                    dataset.AddElementWithValue(DicomTags.PerformedProcedureStepStatus, "IN PROGRESS");
                    // A newly generated UID serves as the step ID, so each in-progress dataset
                    // carries a different one.
                    dataset.AddElementWithValue(DicomTags.PerformedProcedureStepID, DicomUID.Generate());

                    dataset.AddElement(DicomTags.PerformedProcedureStepDescription);
                    dataset.AddElement(DicomTags.PerformedProcedureTypeDescription);

                    // When the dataset has no scheduled step sequence yet, a new one is created to
                    // hold the single worklist item.
                    DcmItemSequence sqx = dataset.GetSQ(DicomTags.ScheduledStepAttributesSequence);
                    if (sqx == null)
                    {
                        sqx = new DcmItemSequence(DicomTags.ScheduledStepAttributesSequence);
                    }

                    // one item in the Scheduled Step Attributes Sequence (0040,0270)
                    // for the scheduled procedure step of the worklist
                    if (sqx != null)
                    {
                        // The single item carries accession number, study UID, requested and
                        // scheduled descriptions and IDs from the worklist, plus empty
                        // referenced-study and protocol-code sequences.
                        DcmItemSequenceItem item = new DcmItemSequenceItem();
                        item.Dataset.AddElementWithValue(DicomTags.AccessionNumber, worklist.AccessionNumber);
                        DcmItemSequence xseq = new DcmItemSequence(DicomTags.ReferencedStudySequence);
                        item.Dataset.AddItem(xseq);
                        item.Dataset.AddElementWithValue(DicomTags.StudyInstanceUID, studyUid);
                        item.Dataset.AddElementWithValue(DicomTags.RequestedProcedureDescription, worklist.RequestedProcedureDescription);
                        item.Dataset.AddElementWithValue(DicomTags.ScheduledProcedureStepDescription, worklist.ScheduledProcedureStepDescription);
                        DcmItemSequence aseq = new DcmItemSequence(DicomTags.ScheduledProtocolCodeSequence);
                        item.Dataset.AddItem(aseq);
                        item.Dataset.AddElementWithValue(DicomTags.ScheduledProcedureStepID, worklist.ScheduledProcedureStepID);
                        item.Dataset.AddElementWithValue(DicomTags.RequestedProcedureID, worklist.RequestedProcedureID);
                        sqx.AddSequenceItem(item);
                    }
                    // The sequence is added only after its item is filled, so the dataset receives
                    // the completed sequence.
                    dataset.AddItem(sqx);
                }
                else
                {
                    dataset.AddElementWithValueString(DicomTags.PerformedProcedureStepEndDate,
                                                        now.ToString("yyyyMMdd"));
                    dataset.AddElementWithValueString(DicomTags.PerformedProcedureStepEndTime,
                                                        now.ToString("HHmmss"));
                    // This branch already excludes IN_PROGRESS, so every status other than
                    // COMPLETED is reported as DISCONTINUED.
                    if (status == MPPSStatus.COMPLETED)
                    {
                        dataset.AddElementWithValue(DicomTags.PerformedProcedureStepStatus, "COMPLETED");
                    } else {
                        dataset.AddElementWithValue(DicomTags.PerformedProcedureStepStatus, "DISCONTINUED");
                    }

                    dataset.AddElement(DicomTags.PerformedProcedureStepDescription);
                    dataset.AddElement(DicomTags.PerformedProcedureTypeDescription);

                    DcmItemSequence sqx = dataset.GetSQ(DicomTags.PerformedSeriesSequence);
                    if (sqx == null)
                    {
                        sqx = new DcmItemSequence(DicomTags.PerformedSeriesSequence);
                    }
                    if (sqx != null)
                    {
                        // The single performed-series item leaves AE title, series description and
                        // physician and operator names empty, with empty image and non-image
                        // reference sequences.
                        DcmItemSequenceItem item = new DcmItemSequenceItem();
                        item.Dataset.AddElement(DicomTags.RetrieveAETitle);
                        item.Dataset.AddElement(DicomTags.SeriesDescription);
                        item.Dataset.AddElement(DicomTags.PerformingPhysiciansName);
                        item.Dataset.AddElement(DicomTags.OperatorsName);
                        DcmItemSequence xseq = new DcmItemSequence(DicomTags.ReferencedImageSequence);
                        item.Dataset.AddItem(xseq);

                        item.Dataset.AddElementWithValue(DicomTags.ProtocolName, "OT/XC/US Acquisition");
                        // The series UID comes from session state, so it reflects whatever the
                        // caller last stored in PreviousSeriesUID before this call.
                        item.Dataset.AddElementWithValue(DicomTags.SeriesInstanceUID, bs.PreviousSeriesUID);

                        DcmItemSequence zseq = new DcmItemSequence(DicomTags.ReferencedNonImageCompositeSOPInstanceSequence);
                        item.Dataset.AddItem(zseq);
                        sqx.AddSequenceItem(item);
                    }
                    dataset.AddItem(sqx);
                }
            }
            catch (Exception e)            
            {
                // Errors are shown as a localized message box and not rethrown, so the caller
                // still receives the dataset built so far and goes on to send it.
                Utility.ShowMessageBox(e.Message, Utility.Localize("Exception"));
            }
            return dataset;

        }

        /// <summary>
        /// Writes the item as a .dcm into folderName only while that folder is dirty. For an image
        /// the flag is cleared only after the file is written, so an exception leaves it dirty for
        /// the next call. For a PDF it is cleared once SavePdf2Dcm returns, which logs its own errors.
        /// </summary>
        public override void Save(string folderName, bool useMirror)
        {
            // Nothing is written when the folder is not dirty, so repeated Save calls for one
            // folder do nothing until the item is marked dirty again.
            if (IsDirtyFolder(folderName))
            {

                try
                {
                    // Holds whichever MPPS dataset was built last in this save; it is only passed
                    // on to MPPS.DoMPPS.
                    DcmDataset MPPSDs = null;
                    // Builds the path as folder, a backslash, then Name plus ".dcm", matching the
                    // path Delete removes.
                    _filename = folderName + "\\" + this.Name + this.Extension;
                    if (pdf)
                    {
                        SavePdf2Dcm(_filename);
                        SetDirtyFolder(folderName, false);
                    }
                    else
                    {
                        // The JPEG is built in memory and only its bytes reach the DICOM file, so
                        // this path writes no separate .jpg.
                        using (MemoryStream JBstream = new MemoryStream())
                        {

                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        // The branches differ because the ECG constructor stores a BitmapFrame
                        // that can be added as is, while a snapped frame must be wrapped with
                        // BitmapFrame.Create.
                        if (ecg)
                        {
                            encoder.QualityLevel = 10;                          // make ecg image jpeg smaller
                            encoder.Frames.Add((BitmapFrame)_bitmapSource);     // this works for ecg but not for snapshot
                        }
                        else
                        {
                            encoder.QualityLevel = 100;                         // regular quality jpeg for snapshot
                            encoder.Frames.Add(BitmapFrame.Create(_bitmapSource));  // works for snapshot but not for ecg 
                        }
                        encoder.Save(JBstream);
                        
                        DcmDataset ds = null;
                        // With no current worklist an empty dataset is used, so the patient,
                        // accession and physician values copied below come from a dataset that
                        // holds none of those tags.
                        if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                            ds = DicomPanelViewModel.Instance.CurrentWorklist.Dataset;
                        else
                        {
                            ds = new DcmDataset();
                        }
                        
                        // savedDs starts empty and receives every attribute of the output file; ds
                        // is only read, apart from a study UID that may be written back into it.
                        DcmDataset savedDs = new DcmDataset();

                        // One timestamp serves for study date and time, the MPPS datasets and the
                        // step start, so they agree within a single save.
                        DateTime now = DateTime.Now;

                        string sequence = "";
                        DcmElement seq = GetSequenceElement(ds, DicomTags.Modality);
                        if (seq != null)
                        {
                            sequence = seq.GetValueString();
                        }

                        // From here on, series grouping, MPPS and the SOP class all use the
                        // modality that GetModalityType derives from the ECG flag and the device
                        // name.
                        sequence = GetModalityType();
                        // The session manager supplies the active session, whose counters,
                        // previous modality and previous series UID drive all UID numbering below.
                        ISessionManager smi = Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
                        if (smi == null && logger != null)
                        {
                            logger.Error("Error: DicomItem.Save: SessionManager cannot be obtained.");
                        }
                        IBaseSession bs = smi.ActiveSession;
                        if (bs == null && logger != null)
                        {
                            logger.Error("Error: DicomItem.Save: ActiveSession is not available in SessionManager.");
                        }
                        // Series UIDs are generated from the study UID and the session's series
                        // count, and instance UIDs from the series UID and the image count.
                        DicomUID studyUID, seriesUID, imageUID;
                        // Worked example with SeriesCount at 0: the first save of a worklist visit
                        // finds PreviousModality null, so SeriesCount becomes 1 and
                        // ImageInSeriesCount 0. The series UID is built from studyUID and 1, no
                        // completion is sent, PreviousModality is set and an in-progress MPPS goes
                        // out. ImageInSeriesCount then becomes 1. A second save with the same
                        // modality reuses PreviousSeriesUID and becomes instance 2.
                        if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                        {
                            // get study instance UID from Dataset (WL) give by MWM SCP, or create a new one
                            studyUID = DicomUID.Lookup(ds.GetValueString(DicomTags.StudyInstanceUID));
                            // If the worklist entry has no study UID, a new one is generated and
                            // written back into the worklist dataset, so later saves of the same
                            // visit find it and share the study.
                            if (studyUID.UID.Equals(""))
                            {
                                studyUID = DicomUID.Generate();
                                DcmElement sq = ds.GetElement(DicomTags.StudyInstanceUID);
                                if (seq == null)
                                {
                                    ds.AddElement(DicomTags.StudyInstanceUID);
                                }
                                // store it back for showing worklist item as valid P/E for user;
                                ds.AddElementWithValue(DicomTags.StudyInstanceUID, studyUID);
                            }

                            // store back for writing to other tables, e.g. NotVisit/Other report;
                            bs.StudyUID = studyUID.UID;

                            // With the same modality as the previous save, the image stays in the
                            // current series. The exception is SingleImagePerSeries with modality
                            // OT or XC, where every image opens its own series.
                            if (bs.PreviousModality != null && bs.PreviousModality.Equals(sequence))
                            {
                                if (smi.SingleImagePerSeries && (sequence.Equals("OT") || sequence.Equals("XC")))
                                {
                                        // each image gets new seriesUID
                                        seriesUID = DicomUID.Lookup(bs.PreviousSeriesUID);
                                        // With useMirror set, the previous series UID and
                                        // SeriesCount are kept, so the mirror copy joins the
                                        // series of the preceding save instead of opening a new
                                        // one.
                                        if (!useMirror)
                                        {
                                            bs.SeriesCount += 1;
                                            seriesUID = DicomUID.Generate(studyUID, bs.SeriesCount);
                                        }
                                        bs.ImageInSeriesCount = 0;
                                        //save back to bs to keep track for next visit (e.g. not visit report for VU)
                                        bs.PreviousSeriesUID = seriesUID.UID;
                                }
                                else
                                {
                                    // get the seriesUID
                                    seriesUID = DicomUID.Lookup(bs.PreviousSeriesUID);
                                }
                            }
                            else
                            {
                                // A modality change or the first save opens a new series:
                                // SeriesCount is bumped, the image count is reset, and the new
                                // series UID is remembered on the session.
                                bs.SeriesCount += 1;
                                bs.ImageInSeriesCount = 0;
                                seriesUID = DicomUID.Generate(studyUID, bs.SeriesCount);
                                //save back to bs to keep track for next visit (e.g. not visit report for VU)
                                bs.PreviousSeriesUID = seriesUID.UID;
                                // A completion is sent only when a previous modality exists, since
                                // only then is a step open. After handing it off,
                                // AffectedInstanceMPPS is cleared so the in-progress dataset built
                                // next creates a new step UID.
                                if (bs.PreviousModality != null)
                                {
                                    // since this is a new series
                                    // need to finish MPPS done step 
                                    // before starting a new MPPS for this imaging device
                                    MPPSDs = GenerateMPPSDataset(MPPSStatus.COMPLETED, now, bs, studyUID, DicomPanelViewModel.Instance.CurrentWorklist, sequence);
                                    MPPS.DoMPPS(DicomPanelViewModel.Instance.MppsHost, DicomPanelViewModel.Instance.MppsPort,
                                        DicomPanelViewModel.Instance.LocalAET,
                                        DicomPanelViewModel.Instance.MppsAET, AffectedInstanceMPPS,
                                        MPPSStatus.IN_PROGRESS, MPPSDs,
                                        logger, DicomPanelViewModel.Instance);
                                    AffectedInstanceMPPS = null;
                                }
                                // Reaching this branch already means the previous modality is null
                                // or different, so PreviousModality is set to the current modality
                                // here.
                                if (bs.PreviousModality == null || !bs.PreviousModality.Equals(sequence))
                                {
                                    //keep track for Not Visit report of this series in other session modules
                                    bs.PreviousModality = sequence;

                                }
                                // Every new series opens a new in-progress step carrying the
                                // worklist's patient and scheduled-step data.
                                MPPSDs = GenerateMPPSDataset(MPPSStatus.IN_PROGRESS, now, bs, studyUID, DicomPanelViewModel.Instance.CurrentWorklist, sequence);
                                MPPS.DoMPPS(DicomPanelViewModel.Instance.MppsHost, DicomPanelViewModel.Instance.MppsPort,
                                    DicomPanelViewModel.Instance.LocalAET,
                                    DicomPanelViewModel.Instance.MppsAET, AffectedInstanceMPPS,
                                    MPPSStatus.IN_PROGRESS, MPPSDs,
                                    logger, DicomPanelViewModel.Instance);
                            }

                            // When useMirror is true the image counter is not advanced, so the
                            // mirror file's instance number is the count left by the previous
                            // save.
                            if(!useMirror)
                                bs.ImageInSeriesCount += 1;
                            imageUID = DicomUID.Generate(seriesUID, bs.ImageInSeriesCount);
                        }
                        else
                        {
                            //just create a new Study UID, Series and Image for this specific visit
                            bs.SeriesCount += 1;
                            // Without a worklist every save generates a brand-new study UID, so
                            // such images never share a study. The series count still advances
                            // across the session, and the instance number always comes out as 1.
                            bs.ImageInSeriesCount = 0;
                            studyUID = DicomUID.Generate();
                            //save back to bs to keep track for next visit (e.g. not visit report for VU)
                            bs.StudyUID = studyUID.UID;
                            seriesUID = DicomUID.Generate(studyUID, bs.SeriesCount);
                            bs.ImageInSeriesCount += 1;
                            imageUID = DicomUID.Generate(seriesUID, bs.ImageInSeriesCount);
                        }

                        // IsNotVistA selects ISO_IR 192, the DICOM term for UTF-8; otherwise
                        // ISO_IR 100, Latin-1, is declared.
                        if (DicomPanelViewModel.Instance.IsNotVistA)
                            savedDs.AddElementWithValue(DicomTags.SpecificCharacterSet, "ISO_IR 192");
                        else
                            savedDs.AddElementWithValue(DicomTags.SpecificCharacterSet, "ISO_IR 100");

                        // The SOP class follows the modality: XC gives VL Photographic Image
                        // Storage, US gives Ultrasound Image Storage, anything else gives
                        // Secondary Capture. A null modality writes no SOP class.
                        if (sequence != null)
                        {
                            if (sequence.Equals("XC"))
                            {
                                savedDs.AddElementWithValue(DicomTags.SOPClassUID, DicomUID.VLPhotographicImageStorage);

                            }
                            else if (sequence.Equals("US"))
                                savedDs.AddElementWithValue(DicomTags.SOPClassUID, DicomUID.UltrasoundImageStorage);
                            else
                                savedDs.AddElementWithValue(DicomTags.SOPClassUID, DicomUID.SecondaryCaptureImageStorage);
                        }
                        // Study date and time are stamped with the save time, not taken from the
                        // worklist.
                        savedDs.AddElementWithValue(DicomTags.StudyDate, now);
                        savedDs.AddElementWithValue(DicomTags.StudyTime, now);
                        savedDs.AddElementWithValue(DicomTags.AccessionNumber, ds.GetValueString(DicomTags.AccessionNumber));
                        savedDs.AddElementWithValue(DicomTags.Modality, sequence);
                        savedDs.AddElementWithValue(DicomTags.Manufacturer, "LanleDex LLC");
                        savedDs.AddElementWithValue(DicomTags.InstitutionName, DicomPanelViewModel.Instance.InstitutionName);
                        savedDs.AddElementWithValue(DicomTags.ReferringPhysiciansName, ds.GetValueString(DicomTags.ReferringPhysiciansName));
                        savedDs.AddElementWithValue(DicomTags.StationName, DicomPanelViewModel.Instance.StationName);
                        // normally RPD is defined, otherwise SPD is used
                        if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                        {
                            // Study description falls back from the requested procedure
                            // description to the scheduled step description to "NONE"; without a
                            // worklist no study description is written.
                            if (DicomPanelViewModel.Instance.CurrentWorklist.RequestedProcedureDescription != null &&
                                DicomPanelViewModel.Instance.CurrentWorklist.RequestedProcedureDescription != string.Empty)
                                savedDs.AddElementWithValue(DicomTags.StudyDescription,
                                    DicomPanelViewModel.Instance.CurrentWorklist.RequestedProcedureDescription);
                            else if (DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription != null &&
                                DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription != string.Empty)
                                savedDs.AddElementWithValue(DicomTags.StudyDescription,
                                    DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription);
                            else
                                savedDs.AddElementWithValue(DicomTags.StudyDescription,"NONE");
                        }

                        // create a new series description
                        savedDs.AddElementWithValue(DicomTags.SeriesDescription, "Series " + bs.SeriesCount.ToString());

                        DcmItemSequence sqs = savedDs.GetSQ(DicomTags.ScheduledProcedureStepSequence);
                        // When no scheduled step sequence exists yet, a one-item sequence with an
                        // empty description element is created, so the indexing of item 0 below
                        // has something to reach.
                        if (sqs == null)
                        {
                            sqs = new DcmItemSequence(DicomTags.ScheduledProcedureStepSequence);
                            savedDs.AddItem(sqs);
                        }
                        DcmItemSequenceItem sqsi = sqs.SequenceItems.Count > 0 ? sqs.SequenceItems[0] : null;
                        if (sqsi == null)
                        {
                            sqsi = new DcmItemSequenceItem();
                            sqsi.Dataset = new DcmDataset();
                            sqsi.Dataset.AddElement(DicomTags.ScheduledProcedureStepDescription);
                            sqs.AddSequenceItem(sqsi);
                        }
                        // The description on item 0 comes from the worklist's scheduled step, or
                        // is set to an empty string when there is no worklist.
                        if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                        {
                            savedDs.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                                   .SequenceItems[0]
                                   .Dataset.GetElement(DicomTags.ScheduledProcedureStepDescription)
                                   .SetValueString(DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription);
                        }
                        else
                        {
                            savedDs.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                                   .SequenceItems[0]
                                   .Dataset.GetElement(DicomTags.ScheduledProcedureStepDescription)
                                   .SetValueString("");
                        }
                        savedDs.AddElement(DicomTags.PhysiciansOfRecord);
                        savedDs.AddElementWithValue(DicomTags.ManufacturersModelName, "CapSure");


                        DcmItemSequence seqp = new DcmItemSequence(DicomTags.ReferencedPerformedProcedureStepSequence);
                        DcmItemSequenceItem fd = new DcmItemSequenceItem();
                        fd.Dataset.AddElement(DicomTags.ReferencedSOPClassUID);
                        fd.Dataset.AddElement(DicomTags.ReferencedSOPInstanceUID);
                        seqp.AddSequenceItem(fd);


                        // Patient identity is copied straight from the source dataset, so the file
                        // carries whatever the worklist held for these four tags.
                        savedDs.AddElementWithValue(DicomTags.PatientsName, ds.GetValueString(DicomTags.PatientsName));
                        savedDs.AddElementWithValue(DicomTags.PatientID, ds.GetValueString(DicomTags.PatientID));
                        savedDs.AddElementWithValue(DicomTags.PatientsBirthDate, ds.GetValueString(DicomTags.PatientsBirthDate));
                        savedDs.AddElementWithValue(DicomTags.PatientsSex, ds.GetValueString(DicomTags.PatientsSex));

                        // Ethnic group and additional history are written as empty elements; only
                        // the other patient IDs come from the worklist.
                        savedDs.AddElementWithValue(DicomTags.OtherPatientIDs, ds.GetValueString(DicomTags.OtherPatientIDs));
                        savedDs.AddElement(DicomTags.EthnicGroup);
                        savedDs.AddElement(DicomTags.AdditionalPatientHistory);

                        // vital signs go into the visit comments
                        try
                        {
                            // Visit comments receive the vital-signs service's report text when
                            // that service is registered, or a template with empty labels
                            // otherwise. Any exception is logged, and the file is still written
                            // without visit comments.
                            IWelchAllynService ws = _core.ServiceManager.GetService("CapSure2.WelchAllynControl") as IWelchAllynService;
                            String vs = "";
                            if (ws != null)
                            {
                                vs = ws.VitalSignsDataForReport;
                            }
                            else
                            {
                                vs = "Blood Pressure: \n\rTemperature: \n\rSpO2: \n\rPulse Rate:";
                            }
                            
                            savedDs.AddElementWithValue(DicomTags.VisitComments, vs);

                        }
                        catch(Exception e)
                        {
                            logger.Error("Vital Sign error:" + e.Message);
                        }
                        // SoftwareVersions is the version of the process's entry assembly, not of
                        // this library.
                        savedDs.AddElementWithValue(DicomTags.SoftwareVersions, Assembly.GetEntryAssembly().GetName().Version.ToString());
                        savedDs.AddElementWithValue(DicomTags.StudyInstanceUID, studyUID);
                        savedDs.AddElementWithValue(DicomTags.StudyID, ds.GetValueString(DicomTags.StudyID));
                        savedDs.AddElementWithValue(DicomTags.PerformedProcedureStepStartDate, now);
                        savedDs.AddElementWithValue(DicomTags.PerformedProcedureStepStartTime, now);
                        savedDs.AddElement(DicomTags.ProtocolName);
                        savedDs.AddElement(DicomTags.PerformedProcedureStepID);
                        savedDs.AddElement(DicomTags.PerformedProcedureStepDescription);
                        DcmItemSequence seqxq = new DcmItemSequence(DicomTags.RequestAttributesSequence);
                        DcmItemSequenceItem item1 = new DcmItemSequenceItem();
                        item1.Dataset.AddElement(DicomTags.RequestedProcedureID);
                        item1.Dataset.AddElement(DicomTags.ScheduledProcedureStepDescription);
                        item1.Dataset.AddElement(DicomTags.ScheduledProcedureStepID);
                        savedDs.AddItem(seqxq);
                        savedDs.AddElementWithValue(DicomTags.ConversionType, "DI");
                        savedDs.AddElementWithValue(DicomTags.BodyPartExamined, ds.GetValueString(DicomTags.BodyPartExamined));
                        // The UIDs chosen above are written here, and SeriesNumber and
                        // InstanceNumber are the session counters as they stand after the
                        // numbering step.
                        savedDs.AddElementWithValue(DicomTags.SeriesInstanceUID, seriesUID);
                        savedDs.AddElementWithValue(DicomTags.SOPInstanceUID, imageUID);
                        savedDs.AddElementWithValue(DicomTags.SeriesNumber, bs.SeriesCount);
                        savedDs.AddElementWithValue(DicomTags.InstanceNumber, bs.ImageInSeriesCount);
                        savedDs.AddElementWithValue(DicomTags.PatientOrientation, ds.GetValueString(DicomTags.PatientOrientation));

                        // need to add for secondary capture on XC
                        if (sequence.Equals("XC"))
                        {
                            // XC files get extra attributes: empty acquisition-context and
                            // anatomic-region sequences, image type ORIGINAL\PRIMARY, an empty
                            // lossy-compression element and a 16\9 pixel aspect ratio. The
                            // backslash separates the two values of a multi-valued element.
                            savedDs.AddItem(new DcmItemSequence(DicomTags.AcquisitionContextSequence));
                            savedDs.AddElementWithValue(DicomTags.ImageType, "ORIGINAL\\PRIMARY");
                            savedDs.AddElement(DicomTags.LossyImageCompression);
                            savedDs.AddElementWithValue(DicomTags.PixelAspectRatio, "16\\9");
                            savedDs.AddItem(new DcmItemSequence(DicomTags.AnatomicRegionSequence));
                        }
                        else
                        {
                            // Every modality other than XC, including a null one, gets a 4\3 pixel
                            // aspect ratio.
                            savedDs.AddElementWithValue(DicomTags.PixelAspectRatio, "4\\3");
                        }

                        // The finished dataset and the in-memory JPEG bytes are combined by
                        // CJPEGBaselineSCDicomFile and written to _filename.
                        CJPEGBaselineSCDicomFile file = new CJPEGBaselineSCDicomFile(savedDs, JBstream.ToArray());
                        file.SaveToFile(_filename);
                        
                        SetDirtyFolder(folderName, false);
                        if (logger!=null)
                            logger.Info("Dicom file saved: " + _filename);

                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception while building or writing is logged and swallowed. MPPS
                    // messages already handed off and session counters already advanced are not
                    // rolled back, so a retry advances the counters again.
                    if (logger != null)
                        logger.Error("EXCEPTION:DicomItem->Save: " + e.ToString()+"\n"+e.StackTrace);
                }
            }
           
        }

        /// <summary>
        /// Builds an Encapsulated PDF Storage dataset for the session report and writes it to
        /// fName. It reads "Session Report.pdf" from the active session's folder, not the file
        /// passed to the constructor. UID and MPPS handling follow Save, except that the counters
        /// advance on every call and the written modality is fixed to "OT".
        /// </summary>
        private void SavePdf2Dcm(string fName)
        {
            // The report path is built from the panel's root store folder and the active session's
            // folder name, separated by backslashes.
            string outputfile = DicomPanelViewModel.Instance.RootStoreFolder + "\\"
                 + DicomPanelViewModel.Instance.SessionManager.ActiveSession.FolderName + "\\Session Report.pdf";

            try
            {
                DcmDataset ds = null;
                DcmDataset MPPSDs = null;
                DcmDataset savedDs = null;
                if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                    ds = DicomPanelViewModel.Instance.CurrentWorklist.Dataset;
                else
                {
                    ds = new DcmDataset();
                }

                savedDs = new DcmDataset();
                // One timestamp serves for study, instance-creation and content dates and for the
                // MPPS datasets.
                DateTime now = DateTime.Now;
                string sequence = "";
                DcmElement seq = GetSequenceElement(ds, DicomTags.Modality);
                if (seq != null)
                {
                    sequence = seq.GetValueString();
                }

                // As in Save, GetModalityType's result drives series grouping and MPPS, even
                // though the file itself is labelled OT further down.
                sequence = GetModalityType();
                ISessionManager smi = Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
                if (smi == null && logger != null)
                {
                    logger.Error("Error: DicomItem.Save: SessionManager cannot be obtained.");
                }
                IBaseSession bs = smi.ActiveSession;
                if (bs == null && logger != null)
                {
                    logger.Error("Error: DicomItem.Save: ActiveSession is not available in SessionManager.");
                }
                DicomUID studyUID, seriesUID, imageUID;
                if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                {
                    // get study instance UID from Dataset (WL) give by MWM SCP, or create a new one
                    studyUID = DicomUID.Lookup(ds.GetValueString(DicomTags.StudyInstanceUID));
                    // If the worklist entry has no study UID, a new one is generated and stored
                    // back in the worklist dataset so later saves share it.
                    if (studyUID.UID.Equals(""))
                    {
                        studyUID = DicomUID.Generate();
                        DcmElement dseq = ds.GetElement(DicomTags.StudyInstanceUID);
                        if (seq == null)
                        {
                            ds.AddElement(DicomTags.StudyInstanceUID);
                        }
                        // store it back for showing worklist item as valid P/E for user;
                        ds.AddElementWithValue(DicomTags.StudyInstanceUID, studyUID);
                    }

                    // store back for writing to other tables, e.g. NotVisit/Other report;
                    bs.StudyUID = studyUID.UID;

                    if (bs.PreviousModality != null && bs.PreviousModality.Equals(sequence))
                    {
                        // With SingleImagePerSeries and modality OT or XC, each PDF opens its own
                        // series; there is no mirror mode here to hold the counter back.
                        if (smi.SingleImagePerSeries && (sequence.Equals("OT") || sequence.Equals("XC")))
                        {
                                // each image gets new seriesUID
                                seriesUID = DicomUID.Lookup(bs.PreviousSeriesUID);
                                bs.SeriesCount += 1;
                                seriesUID = DicomUID.Generate(studyUID, bs.SeriesCount);

                                bs.ImageInSeriesCount = 0;
                                //save back to bs to keep track for next visit (e.g. not visit report for VU)
                                bs.PreviousSeriesUID = seriesUID.UID;
                        }
                        else
                        {
                            // get the seriesUID
                            seriesUID = DicomUID.Lookup(bs.PreviousSeriesUID);
                        }
                    }
                    else
                    {
                        // A modality change or the first save opens a new series and sends the
                        // completion and in-progress MPPS pair, exactly as Save does.
                        bs.SeriesCount += 1;
                        bs.ImageInSeriesCount = 0;
                        seriesUID = DicomUID.Generate(studyUID, bs.SeriesCount);
                        //save back to bs to keep track for next visit (e.g. not visit report for VU)
                        bs.PreviousSeriesUID = seriesUID.UID;
                        if (bs.PreviousModality != null)
                        {
                            // since this is a new series
                            // need to finish MPPS done step 
                            // before starting a new MPPS for this imaging device
                            MPPSDs = GenerateMPPSDataset(MPPSStatus.COMPLETED, now, bs, studyUID, DicomPanelViewModel.Instance.CurrentWorklist, sequence);
                            MPPS.DoMPPS(DicomPanelViewModel.Instance.MppsHost, DicomPanelViewModel.Instance.MppsPort,
                                DicomPanelViewModel.Instance.LocalAET,
                                DicomPanelViewModel.Instance.MppsAET, AffectedInstanceMPPS,
                                MPPSStatus.IN_PROGRESS, MPPSDs,
                                logger, DicomPanelViewModel.Instance);
                            // Cleared after the completion is handed off, so the in-progress
                            // dataset built next creates a new step UID.
                            AffectedInstanceMPPS = null;
                        }
                        if (bs.PreviousModality == null || !bs.PreviousModality.Equals(sequence))
                        {
                            //keep track for Not Visit report of this series in other session modules
                            bs.PreviousModality = sequence;

                        }
                        MPPSDs = GenerateMPPSDataset(MPPSStatus.IN_PROGRESS, now, bs, studyUID, DicomPanelViewModel.Instance.CurrentWorklist, sequence);
                        MPPS.DoMPPS(DicomPanelViewModel.Instance.MppsHost, DicomPanelViewModel.Instance.MppsPort,
                            DicomPanelViewModel.Instance.LocalAET,
                            DicomPanelViewModel.Instance.MppsAET, AffectedInstanceMPPS,
                            MPPSStatus.IN_PROGRESS, MPPSDs,
                            logger, DicomPanelViewModel.Instance);
                    }

                    // The image counter advances on every PDF save that has a worklist.
                    bs.ImageInSeriesCount += 1;
                    imageUID = DicomUID.Generate(seriesUID, bs.ImageInSeriesCount);
                }
                else
                {
                    //just create a new Study UID, Series and Image for this specific visit
                    bs.SeriesCount += 1;
                    bs.ImageInSeriesCount = 0;
                    studyUID = DicomUID.Generate();
                    //save back to bs to keep track for next visit (e.g. not visit report for VU)
                    bs.StudyUID = studyUID.UID;
                    seriesUID = DicomUID.Generate(studyUID, bs.SeriesCount);
                    bs.ImageInSeriesCount += 1;
                    imageUID = DicomUID.Generate(seriesUID, bs.ImageInSeriesCount);
                }
                // The media-storage SOP class, the transfer syntax (explicit VR little endian) and
                // later the media-storage instance UID are placed in the dataset itself before
                // DicomFileFormat writes it.
                savedDs.AddElementWithValue(DicomTags.MediaStorageSOPClassUID, DicomUID.EncapsulatedPDFStorage);
                savedDs.AddElementWithValue(DicomTags.TransferSyntaxUID, DicomUID.ExplicitVRLittleEndian);
                if (DicomPanelViewModel.Instance.IsNotVistA)
                    savedDs.AddElementWithValue(DicomTags.SpecificCharacterSet, "ISO_IR 192");
                else
                    savedDs.AddElementWithValue(DicomTags.SpecificCharacterSet, "ISO_IR 100");
                // The creation date uses the same timestamp as the study and content dates.
                savedDs.AddElementWithValue(DicomTags.InstanceCreationDate, now);

                // Conversion type, series description and document title are fixed strings, the
                // same for every session report.
                savedDs.AddElementWithValue(DicomTags.ConversionType, "SD");
                savedDs.AddElementWithValue(DicomTags.SeriesDescription, "Summary PDF Report");
                savedDs.AddElementWithValue(DicomTags.DocumentTitle, "eNcounter Summary");


                DcmItemSequence sqs = savedDs.GetSQ(DicomTags.ScheduledProcedureStepSequence);
                if (sqs == null)
                {
                    sqs = new DcmItemSequence(DicomTags.ScheduledProcedureStepSequence);
                    // A new one-item scheduled step sequence is added when none exists, so item 0
                    // can be indexed below.
                    savedDs.AddItem(sqs);
                }
                DcmItemSequenceItem sqsi = sqs.SequenceItems.Count > 0 ? sqs.SequenceItems[0] : null;
                if (sqsi == null)
                {
                    sqsi = new DcmItemSequenceItem();
                    sqsi.Dataset = new DcmDataset();
                    sqsi.Dataset.AddElement(DicomTags.ScheduledProcedureStepDescription);
                    sqs.AddSequenceItem(sqsi);
                }
                if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                {
                    savedDs.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                           .SequenceItems[0]
                           .Dataset.GetElement(DicomTags.ScheduledProcedureStepDescription)
                           .SetValueString(DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription);
                }
                else
                {
                    savedDs.GetSQ(DicomTags.ScheduledProcedureStepSequence)
                           .SequenceItems[0]
                           .Dataset.GetElement(DicomTags.ScheduledProcedureStepDescription)
                           .SetValueString("");
                }
                savedDs.AddElement(DicomTags.PhysiciansOfRecord);
                savedDs.AddElementWithValue(DicomTags.ManufacturersModelName, "CapSure");
                savedDs.AddElementWithValue(DicomTags.SoftwareVersions, Assembly.GetEntryAssembly().GetName().Version.ToString());

                DcmItemSequence seqp = new DcmItemSequence(DicomTags.ReferencedPerformedProcedureStepSequence);
                DcmItemSequenceItem fd = new DcmItemSequenceItem();
                fd.Dataset.AddElement(DicomTags.ReferencedSOPClassUID);
                fd.Dataset.AddElement(DicomTags.ReferencedSOPInstanceUID);
                seqp.AddSequenceItem(fd);



                // Patient identity and accession number come from the worklist dataset, or from an
                // empty dataset when there is no worklist.
                savedDs.AddElementWithValue(DicomTags.PatientsName, ds.GetValueString(DicomTags.PatientsName));
                savedDs.AddElementWithValue(DicomTags.PatientID, ds.GetValueString(DicomTags.PatientID));
                savedDs.AddElementWithValue(DicomTags.PatientsBirthDate, ds.GetValueString(DicomTags.PatientsBirthDate));
                savedDs.AddElementWithValue(DicomTags.PatientsSex, ds.GetValueString(DicomTags.PatientsSex));

                savedDs.AddElementWithValue(DicomTags.OtherPatientIDs, ds.GetValueString(DicomTags.OtherPatientIDs));
                savedDs.AddElement(DicomTags.EthnicGroup);
                savedDs.AddElement(DicomTags.AdditionalPatientHistory);
                savedDs.AddElementWithValue(DicomTags.StudyDate, now);
                savedDs.AddElementWithValue(DicomTags.ReferringPhysiciansName,
                                                ds.GetValueString(DicomTags.ReferringPhysiciansName));
                savedDs.AddElementWithValue(DicomTags.StudyInstanceUID, studyUID);
                savedDs.AddElementWithValue(DicomTags.AccessionNumber, ds.GetValueString(DicomTags.AccessionNumber));

                // Study description falls back from requested to scheduled description to "NONE",
                // and is omitted when there is no worklist.
                if (DicomPanelViewModel.Instance.CurrentWorklist != null)
                {
                    if (DicomPanelViewModel.Instance.CurrentWorklist.RequestedProcedureDescription != null &&
                               DicomPanelViewModel.Instance.CurrentWorklist.RequestedProcedureDescription != string.Empty)
                        savedDs.AddElementWithValue(DicomTags.StudyDescription,
                            DicomPanelViewModel.Instance.CurrentWorklist.RequestedProcedureDescription);
                    else if (DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription != null &&
                        DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription != string.Empty)
                        savedDs.AddElementWithValue(DicomTags.StudyDescription,
                            DicomPanelViewModel.Instance.CurrentWorklist.ScheduledProcedureStepDescription);
                    else
                        savedDs.AddElementWithValue(DicomTags.StudyDescription, "NONE");
                }
                // The PDF object is always written with modality OT, whatever GetModalityType
                // returned.
                savedDs.AddElementWithValue(DicomTags.Modality, "OT");
                savedDs.AddElementWithValue(DicomTags.SeriesInstanceUID, seriesUID);
                savedDs.AddElementWithValue(DicomTags.SOPInstanceUID, imageUID);
                // The SOP instance UID and the media-storage instance UID are the same value.
                savedDs.AddElementWithValue(DicomTags.MediaStorageSOPInstanceUID, imageUID);
                savedDs.AddElementWithValue(DicomTags.SeriesNumber, bs.SeriesCount);
                savedDs.AddElementWithValue(DicomTags.InstanceNumber, bs.ImageInSeriesCount);
                savedDs.AddElementWithValue(DicomTags.SOPClassUID, DicomUID.EncapsulatedPDFStorage);
                savedDs.AddElementWithValue(DicomTags.MIMETypeOfEncapsulatedDocument, "application/pdf");

                savedDs.AddElementWithValue(DicomTags.ContentDate, now);
                savedDs.AddElementWithValue(DicomTags.BurnedInAnnotation, "YES");

                // The whole report is loaded into memory and written into an OB
                // EncapsulatedDocument element; a missing report file throws from
                // ReadBytesFromFile and lands in the catch below.
                byte[] pdfBytes = ReadBytesFromFile(outputfile);
                int pdfArrayLenght = pdfBytes.Length;
                DcmElement pdfElement = new DcmOtherByte(DicomTags.EncapsulatedDocument);
                pdfElement.ByteBuffer.Stream.Write(pdfBytes, 0, pdfArrayLenght);
                savedDs.AddItem(pdfElement);

                // DicomFileFormat wraps savedDs, including the file meta elements added above, and
                // writes it to fName.
                DicomFileFormat DFF = new DicomFileFormat(savedDs);
                DFF.SavePdf(fName, DicomWriteOptions.Default);

            }
            catch (Exception e)
            {
                // Errors are only logged and not rethrown, so Save still clears the dirty flag
                // after this returns.
                logger.Error("ConvertPdf2Dcm exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads an entire file with one Read call into a buffer sized to its length, and closes
        /// the stream in finally. Opening happens outside the try, so a missing file propagates to
        /// the caller. Errors after opening, including a length too large for an int, are logged
        /// and return null.
        /// </summary>
        private byte[] ReadBytesFromFile(string fileName)
        {
            System.IO.FileStream fs = File.OpenRead(fileName);
            try
            {
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                return buffer;
            }
            catch (Exception e)
            {
                logger.Error("ConvertPdf2Dcm exception reading file: " + e.Message);
                return null;
            }
            finally
            {
                fs.Close();
            }
        }

        /// <summary>
        /// Returns the given tag from the first item of the dataset's
        /// ScheduledProcedureStepSequence, or null when that sequence is absent or its first item
        /// is null.
        /// </summary>
        private DcmElement GetSequenceElement(DcmDataset dataset, DicomTag tag)
        {
            DcmElement element = null;
            DcmItemSequence Seq = dataset.GetSQ(DicomTags.ScheduledProcedureStepSequence);
            if (Seq != null)
            {
                DcmItemSequenceItem seqItem = Seq.SequenceItems[0];
                if (seqItem != null)
                {
                    element = seqItem.Dataset.GetElement(tag);
                }
            }
            return element;
        }
        /// <summary>
        /// Deletes the file at folder, a backslash, then Name plus ".dcm". A missing file is logged
        /// as an error rather than thrown, and other failures are logged and swallowed.
        /// </summary>
        public override void Delete(string folder)
        {
            try
            {
                _filename = folder + "\\" + this.Name + this.Extension;
                if (System.IO.File.Exists(_filename))
                {
                    System.IO.File.Delete(_filename);
                }
                else if (logger != null)
                {
                    logger.Error("Error: DicomItem.Delete: File doesn't exist: " + _filename);
                }
            }
            catch (Exception e)
            {
                if (logger!=null)
                  logger.Error("EXCEPTION:DicomItem->Delete: " + e.ToString()+"\n"+e.StackTrace);
            }
        }

        /// <summary>
        /// The getter passes through to the base class. The setter stores the value and, when it is
        /// non-null, sets its Image to _bitmapSource, which is null for a PDF item.
        /// </summary>
        public override ItemThumbnail Thumbnail
        {
            get
            {
                return base.Thumbnail;
            }
            set
            {
                base.Thumbnail = value;

                // Copy image into thumbnail, we don't own the image.
                if (base.Thumbnail != null)
                    this.Thumbnail.Image = (_bitmapSource as System.Windows.Media.ImageSource);
            }
        }
    }
}
