/*
 * Runs a modality worklist C-FIND search in the background and merges the matches into the panel's
 * WorklistResponses list. Search sorts the typed patient name into one of five search types and
 * builds one to three wildcard queries per modality from clones of WorklistRequest's dataset. For
 * any modality other than ALL, OT or XC it sends the request unchanged. The queries all go on a
 * single CFindClient. Each response is posted to the dispatcher captured when Search was called
 * and buffered in a local list. When the find completes, that list is filtered by name prefix and
 * merged without duplicates into WorklistResponses. After the association ends, the AET status,
 * the connection error message and the no-match text are updated.
 */
using Dicom;
using Dicom.Data;
using Dicom.Network;
using Dicom.Network.Client;
using System;
using System.ComponentModel;
using System.Windows;
using CapSure2.Core.Log;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Microsoft.Win32;
using Dicom.Imaging;
using System.Windows.Threading;
using System.Linq;
using CapSure2.Core.ViewModel;
using System.Windows.Documents;
using RenviVex;
using CapSure2.Core;
using CapSure2.Dicom.Properties;
using System.ComponentModel.Composition;
using CapSure2.Core.Messages;
using CapSure2.Communication;
using ObleBex;
using ObleBex.Messages;
using System.Threading.Tasks;

namespace CapSure2.Dicom
{
    public partial class DicomPanelViewModel : INotifyPropertyChanged
    {

        #region Fields

        /// <summary>
        /// Signature taking a host and port, calling and called AE titles, a list of session file
        /// paths, a logger and the panel view model, with no return value.
        /// </summary>
        public delegate void StoreSessionDelegate(string host, int port, string callingAET, string calledAET, List<string> sessionFiles, ILogger logger, DicomPanelViewModel dicomPanelViewModel);

        /// <summary>
        /// Signature taking the same connection settings plus a dictionary of DicomUID pairs, a
        /// logger and the panel view model, and returning a list of DcmItemSequenceItem.
        /// </summary>
        public delegate List<DcmItemSequenceItem> StorageCommitmentHandler(string host, int port, string callingAET, string calledAET, Dictionary<DicomUID, DicomUID> sopPairs, ILogger logger, DicomPanelViewModel dicomPanelViewModel);

        public enum C2States
        {
            INITIALIZING,
            READY,
            INSESSION,
            NOTRUNNING
        }
        #endregion

        #region Methods
        #region Worklist
        /// <summary>
        /// Returns as soon as the search task is started, and results appear in WorklistResponses
        /// later. Call it on the thread that owns WorklistResponses, because every change to that
        /// list and to tempResponses is posted back to the dispatcher captured here.
        /// </summary>
        public void Search()
        {
            // Dispatcher.CurrentDispatcher gives the dispatcher of the calling thread, creating
            // one if that thread has none. It must therefore be read here, before the work moves
            // to a pool thread, where it would return a different dispatcher.
            var dispMain = Dispatcher.CurrentDispatcher;
            // Buffer for this search only. It is read and changed only inside actions posted to
            // dispMain, so the three callbacks below never touch it from another thread.
            var tempResponses = new ObservableCollection<WorklistQueryResponse>();

            // The C-FIND runs on a pool thread because client.Wait() further down blocks until the
            // association ends.
            Task.Factory.StartNew(() =>
            {
                try
                {

                    // A new client for each search, so the queries and callbacks of an earlier
                    // search are not carried over.
                    var client = new CFindClient();
                    client.CalledAE = MwlAET;
                    client.CallingAE = LocalAET;
                    client.FindSopClassUID = DicomUID.ModalityWorklistInformationModelFIND;
                    // Set by the classification below: name holds the caret-separated parts of the
                    // entered patient name, and searchType picks which query set (0 to 4) is
                    // queued and which name filter the merge applies.
                    string[] name;
                    int searchType;

                    // Examples of the classification: "SMITH^" gives type 2, "^JOHN" type 3,
                    // "SMITH^JOHN" type 4, "SMITH" type 1 and an empty name type 0. The tests run
                    // in this order, so a lone "^", which both ends and starts with a caret,
                    // becomes type 2 with name ["", ""].
                    if (!String.IsNullOrEmpty(WorklistRequest.PatientsName))
                    {
                        // Split keeps empty parts, so "SMITH^" yields ["SMITH", ""] and "^JOHN"
                        // yields ["", "JOHN"]. Types 2 and 3 rely on that second element existing
                        // when they read name[1].
                        name = WorklistRequest.PatientsName.Split('^');

                        if (WorklistRequest.PatientsName.EndsWith("^"))
                        {
                            searchType = 2;
                        }
                        else if (WorklistRequest.PatientsName.StartsWith("^"))
                        {
                            searchType = 3;
                        }
                        else if (name.Length > 1 && name[0] != string.Empty && name[1] != string.Empty)
                        {
                            // Parts past the second are ignored, so "SMITH^JOHN^A" is still type 4
                            // and uses only SMITH and JOHN.
                            searchType = 4;
                        }
                        else if (name.Length > 1 && name[0] == string.Empty && name[1] == string.Empty)
                        {
                            searchType = 0;
                        }
                        else
                        {
                            // A name without a caret lands here, e.g. "SMITH" gives ["SMITH"]. So
                            // does "SMITH^^JOHN", whose second part is empty. Type 1 reads only
                            // name[0].
                            searchType = 1;
                        }
                    }
                    else
                    {
                        // An empty name still gets two empty parts so name[0] can be read. Type 0
                        // then sends the name pattern as just "*".
                        name = "^".Split('^');
                        searchType = 0;
                    }

                    // Query wrappers for the OT and XC patterns. Which variable carries which name
                    // pattern differs between the branches, so match them by the Modality set on
                    // them, not by the suffix.
                    var xcQuery = new WorklistQueryRequest();
                    var otQuery = new WorklistQueryRequest();
                    var otQuery1 = new WorklistQueryRequest();
                    var otQuery2 = new WorklistQueryRequest();
                    var xcQuery1 = new WorklistQueryRequest();
                    var xcQuery2 = new WorklistQueryRequest();

                    // The selected modality is written into the shared WorklistRequest before
                    // branching, so the request keeps it after the search.
                    WorklistRequest.Modality = SelectedModality;

                    // For ALL, each name pattern is sent once with Modality OT and once with XC. A
                    // type 4 search therefore queues six queries and types 1 to 3 queue four.
                    if (WorklistRequest.Modality == Modalities.ALL)
                    {
                        switch (searchType)
                        {
                            // Type 0 (empty name): name[0] is empty, so each query's name pattern
                            // is "*" and the results are limited by the PatientID prefix and the
                            // other fields cloned from the request.
                            case 0:
                                otQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                // Appending "*" makes the entered PatientID a prefix pattern. An
                                // empty or null ID becomes "*", since string concatenation treats
                                // null as empty.
                                otQuery2.PatientID = WorklistRequest.PatientID + "*";
                                otQuery2.Modality = Modalities.OT;
                                otQuery2.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery2.Dataset);
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                break;
                            // Type 1 ("SMITH") sends both "SMITH*" and "^SMITH*" for each
                            // modality. The merge applies no client-side name filter to type 1
                            // results.
                            case 1:
                                otQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery2.PatientID = WorklistRequest.PatientID + "*";
                                otQuery2.Modality = Modalities.OT;
                                otQuery2.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery2.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = "^" + name[0] + "*";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = "^" + name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                break;
                            // Type 2 ("SMITH^") sends "SMITH*" and "SMITH*^". The merge later
                            // keeps only entries whose first name part starts with SMITH.
                            case 2:
                                otQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery2.PatientID = WorklistRequest.PatientID + "*";
                                otQuery2.Modality = Modalities.OT;
                                otQuery2.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery2.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = name[0] + "*^";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = name[0] + "*^";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                break;
                            // Type 3 ("^JOHN") builds both patterns from name[1]: "JOHN*" and
                            // "^JOHN*". "JOHN*" can return entries whose first part starts with
                            // JOHN, so the merge keeps only entries whose second part starts with
                            // JOHN.
                            case 3:
                                otQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery2.PatientID = WorklistRequest.PatientID + "*";
                                otQuery2.Modality = Modalities.OT;
                                otQuery2.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(otQuery2.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = "^" + name[1] + "*";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = "^" + name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                break;
                            // Type 4 ("SMITH^JOHN") sends "SMITH*", "JOHN*" and "SMITH*^JOHN*".
                            // The merge keeps an entry only when its first part starts with SMITH
                            // and its second with JOHN, so hits on just one part are dropped.
                            case 4:
                                otQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery2.PatientID = WorklistRequest.PatientID + "*";
                                otQuery2.Modality = Modalities.OT;
                                otQuery2.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery2.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                otQuery.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery.PatientID = WorklistRequest.PatientID + "*";
                                otQuery.Modality = Modalities.OT;
                                otQuery.PatientsName = name[0] + "*^" + name[1] + "*";
                                client.FindQueries.Enqueue(otQuery.Dataset);

                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                xcQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery2.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery2.Modality = Modalities.XC;
                                xcQuery2.PatientsName = name[0] + "*^" + name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery2.Dataset);
                                break;
                        }
                    }
                    else if (WorklistRequest.Modality == Modalities.OT)
                    {
                        // Same patterns as the ALL branch but with Modality OT only, so one to
                        // three queries are queued.
                        switch (searchType)
                        {
                            case 0:
                                otQuery.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery.PatientID = WorklistRequest.PatientID + "*";
                                otQuery.Modality = Modalities.OT;
                                otQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery.Dataset);
                                break;
                            case 1:
                                otQuery.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery.PatientID = WorklistRequest.PatientID + "*";
                                otQuery.Modality = Modalities.OT;
                                otQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = "^" + name[0] + "*";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                break;
                            case 2:
                                otQuery.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery.PatientID = WorklistRequest.PatientID + "*";
                                otQuery.Modality = Modalities.OT;
                                otQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = name[0] + "*^";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                break;
                            case 3:
                                otQuery.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery.PatientID = WorklistRequest.PatientID + "*";
                                otQuery.Modality = Modalities.OT;
                                otQuery.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(otQuery.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = "^" + name[1] + "*";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                break;
                            case 4:
                                otQuery.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery.PatientID = WorklistRequest.PatientID + "*";
                                otQuery.Modality = Modalities.OT;
                                otQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(otQuery.Dataset);
                                otQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery1.PatientID = WorklistRequest.PatientID + "*";
                                otQuery1.Modality = Modalities.OT;
                                otQuery1.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(otQuery1.Dataset);
                                otQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                otQuery2.PatientID = WorklistRequest.PatientID + "*";
                                otQuery2.Modality = Modalities.OT;
                                otQuery2.PatientsName = name[0] + "*^" + name[1] + "*";
                                client.FindQueries.Enqueue(otQuery2.Dataset);
                                break;
                        }
                    }
                    else if (WorklistRequest.Modality == Modalities.XC)
                    {
                        // Mirror of the OT branch with Modality XC.
                        switch (searchType)
                        {
                            case 0:
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                break;
                            case 1:
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = "^" + name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                break;
                            case 2:
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = name[0] + "*^";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                break;
                            case 3:
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = "^" + name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                break;
                            case 4:
                                xcQuery.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery.Modality = Modalities.XC;
                                xcQuery.PatientsName = name[0] + "*";
                                client.FindQueries.Enqueue(xcQuery.Dataset);
                                xcQuery1.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery1.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery1.Modality = Modalities.XC;
                                xcQuery1.PatientsName = name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery1.Dataset);
                                xcQuery2.Dataset = WorklistRequest.Dataset.Clone();
                                xcQuery2.PatientID = WorklistRequest.PatientID + "*";
                                xcQuery2.Modality = Modalities.XC;
                                xcQuery2.PatientsName = name[0] + "*^" + name[1] + "*";
                                client.FindQueries.Enqueue(xcQuery2.Dataset);
                                break;
                        }
                    }
                    else
                    {
                        // Any other modality sends the request dataset itself, with no clone and
                        // no added wildcards, so PatientID and name go out exactly as entered.
                        client.FindQueries.Enqueue(WorklistRequest.Dataset);
                    }

                    // Each matched entry is wrapped and posted to dispMain instead of being added
                    // here, so tempResponses only changes on the dispatcher thread.
                    client.OnCFindResponse = (query, result) =>
                    {
                        Action cb = () =>
                        {
                            tempResponses.Add(new WorklistQueryResponse(result));
                            return;

                        };
                        dispMain.BeginInvoke(cb, System.Windows.Threading.DispatcherPriority.Normal);
                    };
                    // Merges the buffered entries into WorklistResponses. Its actions are posted
                    // at Normal priority like the per-response ones, and a dispatcher runs
                    // same-priority work in posting order. So every response posted before this
                    // callback is already in tempResponses when the merge reads it.
                    client.OnCFindComplete = (query) =>
                    {
                        #region PredefinedOrder
                        // The first buffered entry matching CurrentWorklist on PatientID, name and
                        // accession number is removed before the merge runs, so the worklist
                        // already in use is not put back into the list.
                        if (CurrentWorklist != null)
                        {
                            dispMain.BeginInvoke((Action)(() =>
                            {
                                var i = tempResponses.Where(wr => wr.PatientID == CurrentWorklist.PatientID && wr.PatientsName == CurrentWorklist.PatientsName && wr.AccessionNumber == CurrentWorklist.AccessionNumber).FirstOrDefault();
                                if (i != null)
                                {
                                    tempResponses.Remove(i);
                                }
                            }));
                        }

                        // For each entry, the merge skips it when WorklistResponses already holds
                        // one with the same PatientID, name and accession number. This also
                        // absorbs overlaps between the several queries and repeated merges.
                        // Otherwise the name filter for the search type decides.
                        dispMain.BeginInvoke((Action)(() =>
                        {
                            foreach (var wl in tempResponses)
                            {
                                var r = WorklistResponses.Where(wr => wr.PatientID == wl.PatientID && wr.PatientsName == wl.PatientsName && wr.AccessionNumber == wl.AccessionNumber).FirstOrDefault();
                                // The returned name's caret-separated parts. WlNames[1] exists
                                // only when the name contains a caret, hence the length checks
                                // below.
                                var WlNames = wl.PatientsName.Split('^');
                                if (r == null)
                                {
                                    // Type 2 keeps entries whose first part starts with name[0],
                                    // ignoring case under the current UI culture. A lone "^"
                                    // search, where name[0] is empty, keeps every entry.
                                    if (searchType == 2)
                                    {
                                        if (name[0] != string.Empty)
                                        {
                                            if (WlNames[0].StartsWith(name[0], true, System.Globalization.CultureInfo.CurrentUICulture))
                                            {
                                                WorklistResponses.Add(wl);
                                            }
                                        }
                                        else
                                        {
                                            WorklistResponses.Add(wl);
                                        }
                                    }
                                    else if (searchType == 3)
                                    {
                                        // Type 3 needs a second part starting with name[1]. For
                                        // example, "^JO" keeps "DOE^JOHN" but drops "JONES^ANN"
                                        // and any name without a caret. An empty name[1], as from
                                        // "^^JOHN", keeps everything.
                                        if (name[1] != string.Empty)
                                        {
                                            if (WlNames.Length > 1 && WlNames[1].StartsWith(name[1], true, System.Globalization.CultureInfo.CurrentUICulture))
                                            {
                                                WorklistResponses.Add(wl);
                                            }
                                        }
                                        else
                                        {
                                            WorklistResponses.Add(wl);
                                        }
                                    }
                                    else if (searchType == 4)
                                    {
                                        // Type 4 example: "SMI^JO" keeps "SMITH^JOHN" but drops
                                        // "SMITH^ANN" and "JOHNSON^MARY", which the single-part
                                        // queries also return.
                                        if (WlNames.Length > 1 && WlNames[0].StartsWith(name[0], true, System.Globalization.CultureInfo.CurrentUICulture) && WlNames[1].StartsWith(name[1], true, System.Globalization.CultureInfo.CurrentUICulture))
                                        {
                                            WorklistResponses.Add(wl);
                                        }
                                    }
                                    else
                                    {
                                        // Types 0 and 1 get no client-side name filter, so every
                                        // new entry the server returned is added.
                                        WorklistResponses.Add(wl);
                                    }
                                }
                            }
                        }));
                        #endregion
                        // This line runs in the callback itself, not inside the posted merge, so
                        // it reads the count WorklistResponses had when the callback ran. The
                        // final dispatcher action below also sets ClearEnabled when results exist.
                        ClearEnabled = (WorklistResponses.Count > 0) ? true : false;
                    }; //ONCFINDCOMPLETED


                    // All queries and callbacks are in place before Connect starts the exchange.
                    // UseTLS only selects the socket type.
                    if (UseTLS == true)
                        client.Connect(MwlHost, MwlPort, DcmSocketType.TLS);
                    else
                        client.Connect(MwlHost, MwlPort, DcmSocketType.TCP);

                    // Blocks this pool thread until the client finishes, so the status checks
                    // below see the final state.
                    client.Wait();

                    try
                    {
                        // A ReleaseRequest state after the wait is reported as an AET
                        // configuration error, with the error comment logged and statuses shown.
                        // Any other state clears AETStatus.
                        if ((client.currentStatus.State == DcmState.ReleaseRequest))
                        {
                            AETStatus = "AET configuration error.";
                            Logger.Error("Error: " + client.currentStatus.ErrorComment);
                            ShowStatuses = true;
                        }
                        else
                        {
                            AETStatus = String.Empty;
                        }
                    }
                    catch
                    {
                        // If reading the status throws, AETStatus is cleared and the search goes
                        // on, instead of the exception reaching the outer handler.
                        AETStatus = String.Empty;
                    }

                    // A connection closed on error shows a localized message box. The no-match
                    // handling below still runs afterwards.
                    if (client.ClosedOnError)
                    {
                        Utility.ShowMessageBox(Utilities.Instance.Localize("Connection_failed"), "");
                    }
                    // Any status other than the "No error" text is logged at Info level only.
                    if (client.ErrorMessage != "No error")
                    {
                        Logger.Info("Search finished with status: " + client.ErrorMessage);
                    }

                    // Posted from this thread after Wait returns. At the same Normal priority it
                    // runs behind actions posted earlier, so a merge queued during the exchange
                    // has finished before WorklistResponses.Count is read here.
                    dispMain.BeginInvoke((Action)(() =>
                    {
                    // Acts only while doingWorklistSearch is set, and clears it afterwards, so the
                    // no-match text is set once for each flagged search.
                    if (this.doingWorklistSearch)
                    {
                        WorklistNoFind = string.Empty;
                        // An empty list after the merge shows the localized No_Matches text.
                        // Otherwise the text is cleared and ClearEnabled is set.
                        if (WorklistResponses.Count == 0)
                        {
                            this.WorklistNoFind = Utilities.Instance.Localize("No_Matches");
                        }
                        else
                        {
                            this.WorklistNoFind = string.Empty;
                            this.ClearEnabled = true;
                        }
                        this.doingWorklistSearch = false;
                    } 
                    }), System.Windows.Threading.DispatcherPriority.Normal);

                }
                catch (Exception e)
                {
                    // Exceptions from building or running the search are logged with their message
                    // only and not rethrown. The task is never awaited, so Search's caller never
                    // sees them, and the final dispatcher action above is skipped.
                    Logger.Error("DPVM->Search: Failed worklist search: " + e.Message);
                }
            });

        } // SearchMethod
        #endregion
        #endregion
    }
}
