/*
 * Logs startup, then creates an AppConnection with the shared LogMessage callback only when no
 * other process holds the named mutex, and then sleeps forever in one-second steps so the process
 * stays alive either way.
 */
using System.Threading;

namespace GMAppManager
{
    class Program
    {
        const string PROJECT_NAME = "GMAppManager";
        const string MUTEX_NAME = "GMAM{4596CB00-6A21-4805-9BB6-FC566596D3DE}";

        /// <summary>
        /// Keeps the owned mutex referenced for the life of the process.
        /// </summary>
        Mutex _mutex = null;

        EvmeVik.AppConnection _appConnection;

        static void Main(string[] args)
        {
            Program p = new Program();
            p.Main2(args);
        }

        void Main2(string[] args)
        {
            RenviVex.Logger.Instance.SetProjectName(PROJECT_NAME, "");
            LogMessage(RenviVex.LogMsgSource.System, "MainWindow() - GMAppManager starting.");

            if (IsSingleInstance())
            {
                try
                {
                    _appConnection = new EvmeVik.AppConnection(LogMessage,PROJECT_NAME);
                }
                catch (System.Exception ex)
                {
                    // e.g. the PRIVATE_KEY placeholder is not a key: the agent does not start
                    LogMessage(RenviVex.LogMsgSource.Error, "Main2() - AppConnection failed: " + ex.Message);
                }
            }
            // Runs even when another instance exists or the connection failed, so a second copy
            // never exits.
            do

            {
                Thread.Sleep(1000);
            }
            while (true);

        }

        bool IsSingleInstance()
        {
            bool isSingleInstance = false;

            // Any exception from OpenExisting counts as no existing instance; the catch then
            // creates the mutex with initial ownership.
            try
            {
                // Try to open existing mutex.
                Mutex.OpenExisting(MUTEX_NAME);
            }
            catch
            {
                // If exception occurred, there is no such mutex.
                _mutex = new Mutex(true, MUTEX_NAME);

                isSingleInstance = true;
            }

            return isSingleInstance;
        }

        object logLock = new object();

        public void LogMessage(RenviVex.LogMsgSource src, string msg)
        {
            // Serializes log calls from any thread, including those made through the AppConnection
            // callback.
            lock (logLock)
            {
                RenviVex.Logger.Instance.log(src, msg);
            }
        }
    }
}
