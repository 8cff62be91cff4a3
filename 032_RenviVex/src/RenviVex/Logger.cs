using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;


namespace RenviVex
{
    public enum LogMsgSource
    {
        Debug = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Fatal = 4,
        ClearStethTest = 5,
        MessageTest = 6,
        None = 7,
        BOTH,
        Fail,
        MAIN_APP,
        UDP_TURN,
        NormalAggregate,
        InternalMsg,
        ERROR,
        INFO,
        Service,
        CI_LOG_DEBUG,
        CI_LOG_LOCAL,
        CI_LOG_ERROR,
        System,
        Internal,
        ThisAssembly,
        GMAIrisServer,
        ConsoleApp,
        EventLog,
        ErrorLog,
        eUserLog,
        eErrLog,
        ISTETH,
        Control,
        DEBUG,
        MW,
        RenviVex,
        CTI,
        AudioModule,
        ThisApp,
        LOCAL,
        MercuryUI,
        CAPSURE_REMOTE,
        EXTERNAL,
        External,
        MERCURY_CONTROL,
        CLIENT_CONNECTION,
        HEARINGS,
        UI_COMMAND,
        Mercury,
        ISE_BASE,
        General,
        MercuryControl,
        MercuryAudio,
        MERCURY_AUDIO,
        TelnetLog,
        DebugLog,
        ClearSteth,
        IssueLog,
        UnhandledExceptions
    }

    public class Logger
    {
        // A single instance of the logger 
        public delegate void LogDelegate(LogMsgSource src, string msg);
        private static Logger _instance;

        // Serialize access to the message queues
        static object _writeLock = new object();

        public static int LogIntervalInSeconds = 0;

        private const string DEFAULT_LOG_FILE_NAME = "\\log{0}.txt";
        private string _logFileName = "\\log{0}.txt";

        /// <summary>
        /// 1024 * 1024 bytes.
        /// </summary>
        private const int ONEMiB = 1048576;
        public int TargetFileLength { set; get; }
        public int TargetFileCount { set; get; }

        private const string DEFAULT_PROJECT_NAME = "Logger";
        private string _projectName = DEFAULT_PROJECT_NAME;

        /// <summary>
        /// Message source filter read from the registry.
        /// </summary>
        static LogMsgSource Filter;

        /// <summary>
        /// Amount of time which must elapse before we allow a write to the log file.  Once the time
        /// elapses we will write logs to disk immediately.  This prevents frequent writes to the disk,
        /// but we we still get a  relatively timely output.
        /// </summary>
        TimeSpan TimeBetweenLogWrites;
        /// <summary>
        /// Updated on every log() call, so this holds the time of the latest message rather than of
        /// the latest file write.
        /// </summary>
        DateTime LastLogWrite = DateTime.Now;

        /// <summary>
        /// Since the main thread is constantly generating log messages we cannot lock the queue
        /// while we copy it and start writing to disk.  This would block logging in the main 
        /// thread.  Instead we have two queues.  One is active, and the other is not.  The active 
        /// one is the one currently being access by the main thread.  The idea is that when we
        /// want to write the log to disk we'll lock the two queues, switch the active index, and then
        /// unlock the queues.  We can then write the non-active queue out to disk while the main
        /// thread continues logging to the active queue.
        /// </summary>
        Queue<MsgInfo> MsgQueue_A = new Queue<MsgInfo>();
        Queue<MsgInfo> MsgQueue_B = new Queue<MsgInfo>();
        /// <summary>
        /// 0 selects MsgQueue_A and 1 selects MsgQueue_B.
        /// </summary>
        int activeQueue;

        Version version;
        /// <summary>
        /// Structure defining the log parameters.
        /// </summary>
        class MsgInfo
        {
            public LogMsgSource _src;
            public string _msg;
            public string _timeStamp;
            public int _processId;
            public int _threadId;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="src"></param>
            /// <param name="msg"></param>
            public MsgInfo(LogMsgSource src, string msg)
            {
                _src = src;
                _msg = msg;
                _timeStamp = CurrentTimeStamp();
                _processId = Process.GetCurrentProcess().Id;
                _threadId = Thread.CurrentThread.ManagedThreadId;
            }

            /// <summary>
            /// Returns a string containing the current UTC time.
            /// </summary>
            /// <returns>String containing the current time</returns>
            string CurrentTimeStamp()
            {
                // In a custom format "/" and ":" are the current culture's separators, and "(UTC)"
                // is appended as literal text.
                return DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss.fff(UTC)");
            }
        }


        Thread _writeThread;
        bool _writeThreadExit = false;

        AutoResetEvent _writeEvent = new AutoResetEvent(false);


        /// <summary>
        /// Constructor
        /// </summary>
        private Logger(int Seconds = 0)
        {
            TargetFileLength = ONEMiB;
            TargetFileCount = 5;

            _writeThread = new Thread(WriteLogItems);
            _writeThread.IsBackground = true;
            _writeThread.Start();
            TimeBetweenLogWrites = TimeSpan.FromSeconds(Seconds);
        }

        /// <summary>
        /// Make a final attempt to log anything that might currently be in a queue
        /// </summary>
        ~Logger()
        {
            _writeThreadExit = true;

            _writeEvent.Set();
            _writeThread.Join(500);
        }


        /// <summary>
        /// Obtain an instance of the logger, intializing it if necessary.
        /// </summary>
        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    // LogIntervalInSeconds is read only when the instance is first created; later
                    // changes have no effect on it.
                    _instance = new Logger(LogIntervalInSeconds);
                    GetFilter();
                }

                return _instance;
            }
        }

        private static void GetFilter()
        {
            RegistryKey renviVexKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\LANLEDEX GROUP,LLC\\RenviVex");

            // A missing key leaves the filter at None.
            if (renviVexKey == null)
            {
                Filter = LogMsgSource.None;
                return;
            }

            String userFilter = (String)renviVexKey.GetValue("LogFilter");
            switch (userFilter)
            {
                case "Debug":
                    Filter = LogMsgSource.Debug;
                    break;
                case "Information":
                    Filter = LogMsgSource.Information;
                    break;
                case "Warning":
                    Filter = LogMsgSource.Warning;
                    break;
                case "Error":
                    Filter = LogMsgSource.Error;
                    break;
                case "Fatal":
                    Filter = LogMsgSource.Fatal;
                    break;
                case "ClearStethTest":
                    Filter = LogMsgSource.ClearStethTest;
                    break;
                case "MessageTest":
                    Filter = LogMsgSource.MessageTest;
                    break;
                // A missing value or unrecognised text also gives None.
                default:
                    Filter = LogMsgSource.None;
                    break;
            }
        }


        public void SetProjectName(string projName, string logFileName = "")
        {
            _projectName = projName;

            // A null or blank name falls back to the default; anything else is used trimmed.
            if (logFileName == null || (logFileName.Trim() == ""))
            {
                _logFileName = DEFAULT_LOG_FILE_NAME;
            }
            else
            {
                _logFileName = logFileName.Trim();
            }
        }

        string GetLogFileName(int number)
        {
            string num = "";
            // Zero or any number outside 1..TargetFileCount-1 yields an empty suffix; with the
            // default name and count 5, 0 gives "\log.txt", 3 gives "\log3.txt" and 5 gives
            // "\log.txt".
            if (number > 0 && number < TargetFileCount)
            {
                num = number.ToString();
            }
            // The name goes through string.Format, so a custom name needs "{0}" to receive the
            // suffix and must start with a path separator, because callers append it straight to
            // the folder path.
            return string.Format(_logFileName, num);
        }

        void ShiftFiles(string fullPath)
        {
            // The oldest slot is freed first because File.Move throws when the destination exists;
            // with TargetFileCount of 1 this slot is the live file, which is simply deleted.
            string lastLog = fullPath + GetLogFileName(TargetFileCount - 1);

            if (File.Exists(lastLog))
            {
                File.Delete(lastLog);
            }

            if (TargetFileCount >= 2)
            {
                // Moving from the highest slot downward empties each destination before it is
                // used; with count 5 this deletes log4, then moves log3 to log4, log2 to log3,
                // log1 to log2 and log to log1.
                for (int i = TargetFileCount - 1; i > 0; i--)
                {
                    string destination = fullPath + GetLogFileName(i);
                    string sourcePath = fullPath + GetLogFileName(i - 1);

                    if (File.Exists(sourcePath))
                    {
                        File.Move(sourcePath, destination);
                    }
                }
            }
        }


        /// <summary>
        /// Add a log entry.  We don't allow the file to be written with each log request.  It's simply
        /// way too time consuming.  Instead we queue the item for logging.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="msg"></param>
        public void log(LogMsgSource src, string msg)
        {
            // With a filter set, sources below it are not queued; None (no LogFilter) keeps every source.
            if (Filter != LogMsgSource.None && src < Filter)
                return;

            MsgInfo info = new MsgInfo(src, msg);

            lock (_writeLock)
                {
                    Enqueue(activeQueue, info);

                    // The thread is signalled only when the gap since the previous log() call
                    // exceeds the interval; during steady logging the one-second timeout in
                    // WriteLogItems drives the writes instead.
                    if ((DateTime.Now - LastLogWrite) > TimeBetweenLogWrites)
                    {
                        _writeEvent.Set();
                    }

                    LastLogWrite = DateTime.Now;
                }


        }

        /// <summary>
        /// Add a log entry to the queue.  We don't allow the log file to be written with each log.  We instead
        /// do it periodically.  This improve performance over writing immediately
        /// </summary>
        /// <param name="msg">Message to log</param>
        public void log(string msg)
        {
            log(LogMsgSource.Debug,msg);
        }



        /// <summary>
        /// Periodically write the logging queue to disk
        /// </summary>
        void WriteLogItems()
        {
            while (!_writeThreadExit)
            {
                try
                {
                    // The one-second timeout flushes queued messages roughly every second even
                    // when log() never signals.
                    _writeEvent.WaitOne(1000);

                    // Also runs once after _writeThreadExit is set, so the finalizer's wake-up writes what is left.
                    {
                        // Captured before the swap, this is the queue log() has been filling; once
                        // the index flips, new messages go to the other queue, so this one can be
                        // drained below without holding the lock.
                        int index = activeQueue;
                        lock (_writeLock)
                        {
                            activeQueue++;
                            activeQueue %= 2;
                        }

                        if (QueueCount(index) > 0)
                        {
                            string verDir = @"C:\ProgramData\";

                            string fullPath = System.IO.Path.Combine(verDir, @"LANLEDEX GROUP LLC\" + _projectName);

                            if (!Directory.Exists(fullPath))
                            {
                                Directory.CreateDirectory(fullPath);
                            }

                            FileInfo logFile = null;
                            try
                            {
                                logFile = new FileInfo(fullPath + GetLogFileName(0));

                                // Size is checked before appending, so a file can grow past
                                // TargetFileLength by one batch.
                                if (logFile.Exists && (logFile.Length >= TargetFileLength))
                                {
                                    ShiftFiles(fullPath);

                                    logFile = new FileInfo(fullPath + GetLogFileName(0));
                                }
                            }
                            catch
                            {
                                // If rotation fails, the batch is still appended to the current
                                // file.
                                logFile = null;
                            }
                            if (logFile == null)
                            {
                                logFile = new FileInfo(fullPath + GetLogFileName(0));
                            }

                            try
                            {
                                var targetStream = logFile.AppendText();
                                while (QueueCount(index) > 0)
                                {
                                    // Messages are removed as they are written, so anything left
                                    // after a write error stays queued for the next pass.
                                    MsgInfo info = Dequeue(index);

                                    // Produces lines such as "[1234:7] [timestamp] [Warning] -
                                    // text".
                                    string messageOutput = $"[{info._processId}:{info._threadId}] [{info._timeStamp}] [{info._src.ToString()}] - {info._msg}";

                                    targetStream.WriteLine(messageOutput);
                                }
                                targetStream.Close();
                            }
                            catch(Exception)
                            {
                                
                            }
                        }
                    }
                }
                catch
                {
                    // Consume any exceptions intializing log or writing to it
                }
            }
        }

        int QueueCount(int queueIndex)
        {
            if (queueIndex == 0)
                return MsgQueue_A.Count;

            return MsgQueue_B.Count;
        }

        void Enqueue(int queueIndex, MsgInfo item)
        {
            if (queueIndex == 0)
                MsgQueue_A.Enqueue(item);
            else
                MsgQueue_B.Enqueue(item);
        }

        MsgInfo Dequeue(int queueIndex)
        {
            if (queueIndex == 0)
                return MsgQueue_A.Dequeue();

            return MsgQueue_B.Dequeue();
        }
    }
}
