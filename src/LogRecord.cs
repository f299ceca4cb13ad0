using System;
using System.Diagnostics;
using System.Threading;


namespace Logger
{
    /// <summary>
    /// Holds one message with its level, time and sequence number; source and thread details are
    /// present only when line info was requested.
    /// </summary>
    public class LogRecord
    {
        // Members  -----------------------------------------------------------------------
        LOG_LEVEL level;
        string loggerName;
        string message;
        DateTime timeStamp;
        int sequenceNumber;

        // The following variables are only stored for certain kinds of logger
        // E.g. detailedLoggers or lineInfo loggers
        string sourceFile;
        int sourceLine;
        string threadID;
        int processID;
        bool detailedEntry;

        // Constructors -------------------------------------------------------------------

        public LogRecord(LOG_LEVEL level, string loggerName,
            string message, bool lineInfo, bool detailedEntry)
        {
            this.level = level;
            this.loggerName = loggerName;
            this.message = message;
            // Local time, so entries from different time zones or across a clock change do not
            // sort by this value.
            this.timeStamp = DateTime.Now;
            this.detailedEntry = detailedEntry;
            // Note: some log records will not contain all information fields
            if (lineInfo)
            {
                // Store the source line info as well
                StackFrame callStack = new StackFrame(2, true);
                this.sourceFile = callStack.GetFileName();
                this.sourceLine = callStack.GetFileLineNumber();
                this.threadID = Thread.CurrentThread.Name;
                this.processID = Process.GetCurrentProcess().Id;
            }
        }

        // Accessors ----------------------------------------------------------------------
        public LOG_LEVEL Level
        {
            get { return this.level; }
        }

        public string LoggerName
        {
            get { return this.loggerName; }
        }
        public string Message
        {
            get { return this.message; }
        }
        // A string representation of the whole record that can be written in a log
        // file, lpt1, etc
        public string FormattedMessage
        {
            get {
                string newline = Environment.NewLine;
                // Detailed entries span several lines; simple entries are one line of bracketed
                // time plus the message.
                if (detailedEntry) {        // a detailed entry
                    String recordInfo = "";
                    recordInfo += newline + "Logger name: " + loggerName + newline +
                        "Level: " + level.ToString() + newline +
                        "Time: " + timeStamp.ToString() + newline +
                        "Sequence: " + sequenceNumber;
                    // sourceFile is set only when line info was captured and symbols were found;
                    // without them the extra block is omitted.
                    if (sourceFile != null) { // additional information
                        recordInfo += newline + "SourceFile: " + sourceFile + newline
                            + "SourceLine: " + sourceLine + newline +
                            "Thread ID: " + threadID + newline +
                            "Process ID: " + processID;
                    }
                    recordInfo += newline + "Message: " + message + newline;
                    return recordInfo;
                } else {                    // a simple entry
                    // Appends milliseconds as three digits after the default time text, e.g. 3 ms
                    // gives ".003".
                    return "[" + timeStamp.ToString() + "." + 
                        timeStamp.Millisecond.ToString("000") + "] " + message + newline;
                }
            }            
        }
        public DateTime Timestamp
        {
            get { return this.timeStamp; }
        }
        public int SequenceNumber
        {
            get { return this.sequenceNumber; }
            // Set by the handler at publish time; when several handlers publish one record, the
            // last handler's number stays.
            set { this.sequenceNumber = value; }
        }
        public string SourceFile
        {
            get { return this.sourceFile; }
        }

        public string SourceLine
        {
            // Returns "0" when no line info was captured.
            get { return this.sourceLine.ToString(); }
        }

        public string ThreadId
        {
            get { return this.threadID; }
        }

        public int ProcessId
        {
            get { return this.processID; }
        }
    }
}
