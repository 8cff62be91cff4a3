using System;
using System.ServiceProcess;
using CapSure2.Core.Log;
using Dicom.Network;
using Dicom.Network.Server;

namespace CapSure2.Dicom.DicomLib.StorageCommitment
{
    public class StorageCommitmentService : ServiceBase
    {
        #region Private Attributes

        private DcmServer<StorageCommitmentServer> server;

        #endregion

        /// <summary>
        /// Handed to the server of each storage-commitment connection, which logs every report.
        /// </summary>
        public ILogger Logger { get; set; }

        public StorageCommitmentService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the service run from a console, outside the Service Control Manager.
        /// </summary>
        public void Start(string[] args)
        {
            Console.WriteLine("Storage Commitment started on console...");
            OnStart(args);
        }

        public void Stop()
        {
            OnStop();
        }

        /// <summary>
        /// Method is actually called by Windows Service Controller.
        /// </summary>
        /// <param name="args">Command line args.</param>
        /// <remarks>Required by ServiceBase class.</remarks>
        protected override void OnStart(string[] args)
        {
            server = new DcmServer<StorageCommitmentServer>(Logger);

            // Despite the method's name, it opens only TCP port 104.
            ConfigureServerToListenOnAllPorts();

            server.Start();
        }

        /// <summary>
        /// Called by Stop and by the Windows Service Controller; closes the listening port.
        /// </summary>
        protected override void OnStop()
        {
            server.Stop();
        }

        private void ConfigureServerToListenOnAllPorts()
        {

            UInt16 port = 104;
            server.AddPort(port, DcmSocketType.TCP);
        }

        private void InitializeComponent()
        {
            // Service name displayed in SC.
            ServiceName = "Storage Commitment C2 Service";
        }
    }
}
