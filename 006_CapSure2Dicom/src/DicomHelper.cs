/*
 * Sends a DICOM Storage Commitment request for a set of SOP class and instance pairs and returns
 * the instances that were not confirmed. DoStoreCommit builds a dataset with a new transaction UID
 * and one referenced-SOP item per pair, connects a StorageCommitmentClient over TLS or TCP, and
 * blocks on Wait. Failures come from the response callback or, after a network error with no
 * response, from the request itself. Exceptions are logged, not thrown, and the client is closed
 * if still open. StorageCommitmentStatus holds the response status and event type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CapSure2.Core.Log;
using Dicom.Data;
using Dicom.Network;

namespace CapSure2.Dicom
{
   public class StorageCommitment
   {
      /// <summary>
      /// Because sopPairs is keyed by SOP class UID, each class appears once, so at most one
      /// instance per class can be sent in one request.
      /// </summary>
      public static List<DcmItemSequenceItem> DoStoreCommit(string host,
                                                            int port,
                                                            string callingAET,
                                                            string calledAET,
                                                            Dictionary<DicomUID, DicomUID> sopPairs,
                                                            ILogger logger,
                                                            DicomPanelViewModel dicomPanelViewModel)
      {
         // Filled only inside the response callback; its event type reaches the caller only
         // through the view model.
         var result = new StorageCommitmentStatus();
         var failedStorageCommitmentList = new List<DcmItemSequenceItem>();
         var client = new StorageCommitmentClient(logger);
         try
         {
            client.CalledAE = calledAET;
            client.CallingAE = callingAET;
            client.SerializedPresentationContexts = true;
            client.PreferredTransferSyntax = null;
            // Stays null until a response arrives, so the check after Wait can tell "no response"
            // apart from a received status.
            DcmStatus status = null;
            var dataset = new DcmDataset();
            // Each call generates a new transaction UID, which identifies this commitment request.
            DicomUID transactionUID = DicomUID.Generate();
            dataset.AddElementWithObjectValue(DicomTags.TransactionUID, transactionUID);

            DicomUID sopClass = null;
            DicomUID sopInstance = null;
            if (sopPairs != null)
            {
               var count = sopPairs.Keys.Count;
               for (var i = 0; i < count; i++)
               {
                  // A Dictionary enumerates Keys and Values in the same order, so index i pairs
                  // each class with its own instance; each ElementAt call walks from the start, so
                  // the loop is quadratic in count.
                  sopClass = sopPairs.Keys.ElementAt(i);
                  sopInstance = sopPairs.Values.ElementAt(i);
                  // Add reference SOP to dataset.
                  dataset.AddReferenceSequenceItem(DicomTags.ReferencedSOPSequence,
                                                   sopInstance,
                                                   sopClass);
               } 
            }
            // Runs on the client's response path. With no response the failed list is replaced
            // only after a network error (below), else the caller gets an empty list, not null.
            client.OnStoreCommitResponse = (presentationID_,
                                            messageID_,
                                            status_) =>
                                           {
                                              status = status_;
                                              result.StorageCommitmentEnabled = status;
                                              result.EventTypeId = client.EventTypeId;

                                              // Event type 0 is the default, so the panel shows
                                              // commitment as enabled only when the client reports
                                              // a nonzero event type.
                                              if (dicomPanelViewModel != null)
                                              {
                                                 dicomPanelViewModel.StorageCommitmentEnabled =
                                                    result.EventTypeId !=
                                                    0;
                                              }

                                              // On Success the list stays empty; any other status
                                              // replaces it with the items the client reports as
                                              // failed.
                                              if (status != DcmStatus.Success)
                                              {
                                                 failedStorageCommitmentList =
                                                    client.FailedItems.ToList();
                                              }
                                           };

            client.Dataset = dataset;
            // TLS is used only when a view model is given and asks for it; without a view model
            // the connection is plain TCP.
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
               client.Connect(host, port, DcmSocketType.TCP); // default                  
            }
            // Blocks until the client finishes, so the status test below sees whether the callback
            // ran.
            client.Wait();
            // A request that ended in a network error before any response (connection refused,
            // association rejected or aborted, timeout) confirmed nothing, so every requested
            // instance is returned as failed.
            if (client.ClosedOnError && status == null && dataset.GetSQ(DicomTags.ReferencedSOPSequence) != null)
            {
               failedStorageCommitmentList = dataset.GetSQ(DicomTags.ReferencedSOPSequence).SequenceItems.ToList();
            }
         }
         catch (Exception ex)
         {
            // The method still returns the list as it stood, usually empty, so a caller cannot
            // tell an exception apart from full success.
            logger.Error("Storage Commitment Exception: " + ex.Message);
         }
         finally
         {
            // Closing only when still open also covers exceptions thrown before or during Connect.
            if (!client.IsClosed)
            {
               client.Close();
            }
         }
         return failedStorageCommitmentList;
      } 
   }

   public class StorageCommitmentStatus
   {
      /// <summary>
      /// FailedItems starts empty; DoStoreCommit returns its own list rather than filling this one.
      /// </summary>
      public StorageCommitmentStatus()
      {
         EventTypeId = 0; //Not successful
         StorageCommitmentEnabled = DcmStatus.Success;// No Storage commitment requested
         FailedItems = new List<DcmItemSequenceItem>();
      }

      public ushort EventTypeId { get; set; }
      public DcmStatus StorageCommitmentEnabled { get; set; }
      public List<DcmItemSequenceItem> FailedItems { get; set; }
   }
}
