/*
 * Runs commands over an interactive SSH shell and passes every line the shell prints to a
 * callback. Connect authenticates by keyboard-interactive login, opens an xterm shell stream and
 * starts a background reader thread. SendCommand writes lines to the same stream, and Disconnect
 * disposes the stream and then the client.
 */
using RenviVex;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.IO;
using System.Threading;

namespace CameraControlManager
{
    class SSHProtocol : IProtocol
    {
        public Action<string> readAction;
        private SshClient client;
        private ShellStream stream;

        public SSHProtocol()
        {
        }

        public Boolean IsConnected
        {
            get {
                return client != null && client.IsConnected;
            }
        }

        public void SetReadAction(Action<string> act)
        {
            this.readAction = act;
        }

        public void Connect(string ip, int port, string username, string password)
        {
            KeyboardInteractiveConnectionInfo connectionInfo = new KeyboardInteractiveConnectionInfo(ip, port, username);
            // Only prompts whose text equals "Password: ", ignoring case, get the password; any
            // other prompt is left unanswered.
            connectionInfo.AuthenticationPrompt += (sender, e) =>
            {
                foreach (AuthenticationPrompt prompt in e.Prompts)
                {
                    if (prompt.Request.Equals(("Password: "), StringComparison.InvariantCultureIgnoreCase))
                    {
                        prompt.Response = password;
                    }
                }
            };

            client = new SshClient(connectionInfo);
            // Throws if the server can't be reached or login fails, and then no shell stream or
            // reader thread is created.
            client.Connect();
            // The terminal is 80 columns by 24 rows and 800 by 600 pixels, with a 1024-byte
            // buffer.
            stream = client.CreateShellStream("xterm", 80, 24, 800, 600, 1024);

            Thread read_t = new Thread(new ThreadStart(() => { ReadStream(); }));
            read_t.Name = "SSH ReadStream Thread";
            read_t.IsBackground = true;
            read_t.Start();
        }

        public void Disconnect()
        {
            // The shell stream is disposed before the client, and exceptions from the client's
            // disposal are ignored so both fields still end up null.
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            if (client != null)
            {
                try
                {
                    client.Dispose();
                }
                catch
                { }

                client = null;
            }
        }

        public void SendCommand(string cmd)
        {
            try
            {
                if (stream != null)
                {
                    // Does nothing before Connect or after Disconnect, because stream is null
                    // then; write errors are logged, not thrown.
                    stream.WriteLine(cmd);
                }
            }
            catch (Exception ex)
            {
                RenviVex.Logger.Instance.log(LogMsgSource.ERROR,
                    "SSHProtocol - SendCommand() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
        }

        private void ReadStream()
        {
            try
            {
                StreamReader sr = new StreamReader(stream);

                // The loop has no exit: the thread ends only on an exception, for example once
                // Disconnect has set stream to null, and that exception is logged.
                while (true)
                {
                    // Length is what the shell has buffered; when nothing is waiting, the loop
                    // sleeps 500 ms instead of spinning.
                    if (stream.Length == 0)
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                 
                    String line = null;

                    while ((line = sr.ReadLine()) != null)
                    {
                        if (readAction != null)
                        {
                            readAction(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RenviVex.Logger.Instance.log(LogMsgSource.ERROR,
                    "SSHProtocol - ReadStream() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
        }
    }
}
