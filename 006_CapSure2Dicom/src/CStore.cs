using System;
using System.Collections.Generic;
using CapSure2.Core.Log;
using Dicom.Data;
using Dicom.Network;
using Dicom.Network.Client;

namespace CapSure2.Dicom
{
    /// <summary>
    ///     All methods relating to running C-Store
    /// </summary>
    public class CStore
    {
        #region Private Constants

        // Maximum number of C-Store retries on one file
        private const int MIN_RETRIES = 1;
        private const int MAX_RETRIES = 4;

        // Time allotted to perform the C-Store operation, and its retries
        private const double RETRY_TIME_WINDOW_SEC = 480.0;

        #endregion Private Constants

        #region Private Methods

        /// <summary>
        /// Decides whether a failed file gets another attempt. The first retry is always granted
        /// once the clock has moved past dtStart. Later retries need less than 480 s elapsed and
        /// retriesDone at most 4. So a file gets up to 5 retries (6 attempts) in all.
        /// </summary>
        private static bool DoRetry(DateTime dtStart, int retriesDone)
        {
            bool retry = false;
            DateTime dtCurr = DateTime.Now;
            // If the clock has not advanced, or has moved backwards, no retry is made even when
            // retriesDone is 0.
            if (dtCurr > dtStart)
            {
                if (retriesDone < MIN_RETRIES)
                {
                    retry = true;
                }
                else
                {
                    TimeSpan span = dtCurr - dtStart;
                    double dTotalSeconds = span.TotalSeconds;
                    if (dTotalSeconds < RETRY_TIME_WINDOW_SEC &&
                        retriesDone <= MAX_RETRIES)
                    {
                        retry = true;
                    }
                }
            }

            return retry;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        ///     Perform a CStore operation on all the files in the session directory
        /// </summary>
        /// <param name="host">Remote server host name</param>
        /// <param name="port">Remote server port</param>
        /// <param name="callingAET">Our AE title</param>
        /// <param name="calledAET">Called AE title</param>
        /// <param name="sessionFiles">List of files, with full path</param>
        /// <param name="logger">Logger object</param>
        public static void StoreSession(string host,
            int port,
            string callingAET,
            string calledAET,
            List<string> sessionFiles,
            ILogger logger,
            DicomPanelViewModel dicomPanelViewModel)
        {
            logger.Info("Beginning of CStore->StoreSession");

            // BytesSent grows across all files and retries. Bytes from a retried file are counted
            // again.
            dicomPanelViewModel.BytesSent = 0;

            // Clear our list of FailedStorageInstances
            if (dicomPanelViewModel.FailedStorageInstances != null)
            {
                dicomPanelViewModel.FailedStorageInstances.Clear();
            }
            else
            {
                dicomPanelViewModel.FailedStorageInstances = new List<CStoreRequestInfo>();
            }

            // This dictionary is only created when null and is never cleared here. Entries from
            // earlier sessions stay in it.
            if (dicomPanelViewModel.StorageCommitmentSopPairs == null)
            {
                dicomPanelViewModel.StorageCommitmentSopPairs = new Dictionary<DicomUID, DicomUID>();
            }

            dicomPanelViewModel.CurrentFileCount = 0;

            // Go through each file in the session directory, do a CStore on it
            // If some fail, retry them a number of times
            foreach (string sFileName in sessionFiles)
            {
                // Files past MaxStoreFiles are still stored. Only the displayed count stops
                // rising.
                if (dicomPanelViewModel.CurrentFileCount < dicomPanelViewModel.MaxStoreFiles)
                {
                    // Increment FilesStored by 1 on the dialog each time we store a file
                    dicomPanelViewModel.CurrentFileCount++;
                }

                // Keep trying this file until we exceed the retry window, or 
                // we exceed our maximum number of retries
                int retriesDone = 0;
                // The retry window is measured per file, so every file gets its own 480 s.
                DateTime dtStart = DateTime.Now;

                bool retryFailedFile = true;
                bool fileStoreFailed = false;

                while (retryFailedFile)
                {
                    CStoreRequestInfo reqInfo = null;
                    fileStoreFailed = false;

                    if (dicomPanelViewModel.ConnectionToPACS)
                    {
                        logger.Info("CStore->Calling StoreFile");
                        reqInfo = StoreFile(
                            host,
                            port,
                            callingAET,
                            calledAET,
                            sFileName,
                            logger,
                            dicomPanelViewModel);
                    }
                    else
                    {
                        logger.Info("CStore->Calling CStoreRequestInfo");
                        // With no connection to the archive, nothing is sent. The outcome depends
                        // on the status this new request info holds.
                        reqInfo = new CStoreRequestInfo(sFileName, false);
                    }
                    
                    if (reqInfo != null)
                    {
                        // The ContainsKey check stops retries of the same file from adding a
                        // duplicate key. Failed files are recorded here too, so the pairs cover
                        // every file attempted, not just stored ones.
                        try
                        {
                            // Add our info to our files sop class pairs to commit
                            if (!dicomPanelViewModel.StorageCommitmentSopPairs.ContainsKey(
                                reqInfo.SOPInstanceUID))
                            {
                                dicomPanelViewModel.StorageCommitmentSopPairs.Add(
                                    reqInfo.SOPInstanceUID,
                                    reqInfo.SOPClassUID);
                            }
                        }
                        catch (Exception e)
                        {
                            // ignore exception
                            logger.Error("CStore->StoreSession: " + e.Message);
                        }

                        if (reqInfo.Status != DcmStatus.Success)
                        {
                            // this file failed to store! Need to look into why
                            logger.Info("StoreFile failed for " + sFileName);
                            fileStoreFailed = true;
                        }
                        else
                        {
                            retryFailedFile = false;
                            logger.Info("StoreFile succeeded for " + sFileName);
                        }

                        // If our file failed, and we are allowed to retry
                        if (retryFailedFile)
                        {
                            if (DoRetry(dtStart, retriesDone))
                            {
                                logger.Info("Going to retry storing file: " + sFileName);
                                retriesDone++;
                                // This 5 s pause counts toward the 480 s window because dtStart
                                // stays fixed for the file.
                                System.Threading.Thread.Sleep(5000);
                            }
                            else
                            {
                                logger.Info("Not going to retry storing file: " + sFileName);
                                retryFailedFile = false;
                            }
                        }

                        // If we failed but are not going to retry, then don't
                        // forget this failed file! Need to know exactly which SOP
                        // Instance UIDs failed
                        if (!retryFailedFile)
                        {
                            // Only the last attempt's request info is kept, and each failed file
                            // is added once.
                            if (fileStoreFailed)
                            {
                                // This file failed to store but we exceeded
                                // our retry limit, just add this failed file
                                // to the list for review
                                dicomPanelViewModel.FailedStorageInstances.Add(reqInfo);
                            }
                        }
                    }
                }
            }
        }

        public static CStoreRequestInfo StoreFile(string host, int port,
            string callingAET, string calledAET,
            string fileName, ILogger logger,
            DicomPanelViewModel dicomPanelViewModel)
        {
            // This object is handed to the client, so the response callbacks update it and it is
            // returned whatever happens. The caller treats any status other than Success as a
            // failure.
            var retRequestInfo = new CStoreRequestInfo(fileName, false);
            int throttleSpeed = -1;
            int maxPduSize = -1;

            // The PDU size is 512 for every speed. Only the throttle changes: 2048 for Fast, 4096
            // for Veryfast, and 0 for any other speed.
            if (dicomPanelViewModel.UploadSpeed == (int) DicomUploadSpeed.Fast)
            {
                throttleSpeed = 2048;
                maxPduSize = 512;
            }
            else if (dicomPanelViewModel.UploadSpeed == (int) DicomUploadSpeed.Veryfast)
            {
                throttleSpeed = 4096;
                maxPduSize = 512;
            }
            else
            {
                throttleSpeed = 0;
                maxPduSize = 512;
            }

            var client = new CStoreClient();

            try
            {
                client.CallingAE = callingAET;
                client.CalledAE = calledAET;

                client.DisableFileStreaming = true;
                client.ConnectTimeout = 10000;
                client.DimseTimeout = 6000000;
                client.SocketTimeout = 1000;
                client.ThrottleSpeed = throttleSpeed;
                client.MaxPduSize = Convert.ToUInt32(maxPduSize);
                client.SerializedPresentationContexts = true;
                client.PreferredTransferSyntax = null;
                client.AddFile(retRequestInfo);
                DcmStatus status = null;

                // Callbacks run inside the client during Connect/Wait. The captured status is read
                // after Wait returns.
                client.OnCStoreResponseReceived =
                    (stClient, rInfo) =>
                        { status = rInfo.Status;
                            dicomPanelViewModel.CurrentFileStoreStatus = rInfo.Status.ToString();
                        };

                client.OnCStoreRequestProgress =
                    (stClient, rInfo, progress) =>
                    {
                        dicomPanelViewModel.BytesSent += progress.BytesTransfered;
                    };

                if (dicomPanelViewModel != null)
                {
                    if (dicomPanelViewModel.UseTLS)
                    {
                        client.Connect(host, port, DcmSocketType.TLS);
                    }
                    else
                    {
                        client.Connect(host, port, DcmSocketType.TCP);
                    }
                }
                else
                {
                    client.Connect(host, port, DcmSocketType.TCP);
                }

                // Wait up to 10 minutes for the operation to complete
                bool success = client.Wait(600000);

                if (client.ClosedOnError)
                {
                    logger.Error("CStore: " + client.ErrorMessage);
                }

                if (!success)
                {
                    // We failed due to no response from the other side
                    logger.Info("CStore: " + fileName + " failed due to time out");
                }
                else
                {
                    dicomPanelViewModel.CurrentFileStoreStatus = status.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("CStore Exception: " + e.Message);
            }
            finally
            {
                // Each attempt opens its own association, which is closed here even after an
                // exception so retries start fresh.
                if (!client.IsClosed)
                {
                    client.Close();
                }
            }

            return retRequestInfo;
        }

        #endregion Public Methods
    }
}
