using System;

using CapSure2.Core.Log;

using Dicom.Network;
using Dicom.Network.Client;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Connectivity checks against a remote archive or printer, either as a DICOM verification
    /// round trip or as a bare TCP connect.
    /// </summary>
    public class CEcho
    {
        /// <summary>
        /// Verify the connection to the remote modality.
        /// </summary>
        /// <param name="host">Remote modality's ip or name</param>
        /// <param name="port">Remote Modality's port</param>
        /// <param name="callingAET">Capsure's called AE Title</param>
        /// <param name="calledAET">Remote modality's calling AE Title</param>
        public static void DoEcho(string host, int port, string callingAET = "ECHO_SCU", string calledAET = "ECHO_SCP")
        {
            // Create DICOM Client and register to the response event
            var client = new DvCEchoClient();
            {
                client.CallingAE = callingAET;
                client.CalledAE = calledAET;
            }

            DcmStatus status = null;

            // Connect to the Remote Modality and wait for response.
            client.Connect(host, port, DcmSocketType.TCP);

            client.OnCEchoResponse = (presentationID_, messageID_, status_) =>
                {
                    status = status_;
                };

            // Response has returned in callback OnCEchoResponse.
            // Following code should use the echo result.
            client.Wait();

            bool closeOnErr = client.ClosedOnError;
        }
        /// <summary>
        /// Methods for testing connections to PACS or Printer
        /// </summary>
        /// <param name="host">Ip Address for the PACS or PRinter</param>
        /// <param name="port">TCP/Ip connection Port for the PACS or PRinter</param>
        /// <param name="callingAET">AE Title for the PACS or Printer</param>
        /// <param name="calledAET">AE Title for CapSureHD</param>
        /// <param name="logger">Logger for logging debug and error messages</param>
        /// <param name="dicomPanelViewModel">TLS flag for enabling TLS when connecting to PACS</param>
        /// <returns></returns>
        public static bool DoEchoAET(string host, int port, string callingAET, string calledAET, ILogger logger, DicomPanelViewModel dicomPanelViewModel)
        {
            // Created outside the try so the finally block can close it on every exit path.
            var client = new DvCEchoClient();
            try
            {
                {
                    client.CallingAE = callingAET;
                    client.CalledAE = calledAET;
                }

                DcmStatus status = null;
                // The handler is assigned before Connect, so it is in place for any response that
                // arrives once the association starts.
                client.OnCEchoResponse = (presentationID_, messageID_, status_) =>
                {
                    status = status_;
                };

                // Connect to the Remote Modality and wait for response.
                logger.Debug("Calling client.Connect on port " + port);
                // A null view model means plain TCP; TLS is used only when the panel sets UseTLS.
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
                logger.Debug("Calling client.Wait on port " + port);
                // Blocks until the exchange ends; the status captured by the handler is read only
                // after this returns.
                client.Wait();
                logger.Debug("Returned from client.Wait on port " + port);

                // Response has returned in callback OnCEchoResponse.
                // Following code should use the echo result.
                if (client.ClosedOnError)
                {
                    // A connection that closed on error is reported as unreachable.
                    logger.Error("Client Error on port " + port + " : " + client.ErrorMessage);
                    return false;
                }
                else if (status.State != DcmState.Success)
                {
                    // A non-success status is only logged, and the method still returns true.
                    logger.Info("Echo AET " + calledAET + ": " + status.State);
                }
            }
            catch (Exception e)
            {
                // Any exception, including from Connect or Wait, counts as unreachable.
                logger.Error("CEcho DoEchoAET Exception on port " + port + " : " + e.Message);
                return false;
            }
            finally
            {
                // Runs on every path, including the early returns, so no path leaves the client
                // open.
                if (!client.IsClosed)
                    client.Close();
            }
            return true;
        }

        /// <summary>
        /// Only checks that a TCP connection to host and port can be opened; no DICOM exchange
        /// takes place, so AE titles are not checked.
        /// </summary>
        public static bool TestConnection(string host, int port, ILogger logger)
        {
            // Test Connectivity by attempting to open a TCP connection to the remote PACS Service
            var myConnection = DcmSocket.Create(DcmSocketType.TCP);
            try
            {
                // A limit of 10000 on each operation bounds how long an unreachable host can block
                // this call.
                myConnection.ConnectTimeout = 10000;
                myConnection.ReceiveTimeout = 10000;
                myConnection.SendTimeout = 10000;

                logger.Debug("Calling socket.Connect on port " + port);
                myConnection.Connect(host, port);
                logger.Debug("Returned from socket.Connect on port " + port);

                // Response means connectivity verified.
                if (myConnection.Connected)
                {
                    // The socket is only a probe, so it is closed as soon as the connection
                    // succeeds.
                    myConnection.Close();
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                // A failed connect may leave the socket unconnected, so Close is called only when
                // it did connect.
                if (myConnection.Connected)
                    myConnection.Close();
                logger.Error("CEcho Connection error on port " + port + " : " + e.Message);
                return false;
            }
        }

    }
}
