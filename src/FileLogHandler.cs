using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Logger{

    // Logs to a file only if the file does not exceeds size of maxLength,
    // otherwise uses the next log file name (only uses 10 log files and recycles them)
    public class FileLogHandler: LogHandler
    {
        const int MaxLogFiles = 10;
        String fileName;
        /// <summary>
        /// Files are named baseFileName_0.log through baseFileName_9.log.
        /// </summary>
        String baseFileName; // Our convention is write to fileName_1.log, fileName_2.log, ...
        const String suffix = ".log";
        int maxLength;
        bool console;
        TextWriter synch_writer;

        public FileLogHandler(LOG_LEVEL level, String fileName, int maxLength, bool console) : base(level) {
            this.fileName = fileName + "_0" + suffix;
            this.baseFileName = fileName;
            this.maxLength = maxLength;
            this.console = console;
            // In console mode the writer exists from the start and file rotation is never used.
            this.synch_writer =  console ? TextWriter.Synchronized(Console.Out) : null;
        }

        public FileLogHandler(LOG_LEVEL level, String fileName, bool console) : 
            this(level, fileName, 1 << 20, console) { // Defaults 1MByte
        }
        
        // Returns DateTime.MinValue on error
        private DateTime GetLastWriteTime(String name) {
            FileInfo info = null;
            try {
                info = new FileInfo(name);
            } catch (Exception) { return DateTime.MinValue; }
            if (!info.Exists) return DateTime.MinValue;
            return info.LastWriteTime;
        }
        // returns true on error (so that a new file is created)
        private bool CheckFileSizeLimit(String name) {
            FileInfo info = null;
            try {
                info = new FileInfo(name);
            } catch (Exception) { return true; }
            if (!info.Exists) return true;
            // True means the file can still take writes: missing, unreadable, or under maxLength
            // bytes.
            return (info.Length < maxLength);
        }
        private String makeFileName(String name, int index) {
            return name + "_" + index + suffix;
        }

        /// <summary>
        /// Continues the most recently written file, or moves to the next index, wrapping 9 to 0.
        /// </summary>
        private String PickLogFileName() {
            int lastModifiedIndex = 0;
            DateTime max = DateTime.MinValue;
            for (int i = 0; i < MaxLogFiles; ++i) {
                DateTime tmp = GetLastWriteTime(makeFileName(baseFileName, i));
                // Strict comparison keeps the lowest index on ties; with no files at all index 0
                // is used.
                if (tmp > max) { max = tmp; lastModifiedIndex = i; }
            }

            if (CheckFileSizeLimit(makeFileName(baseFileName, lastModifiedIndex)))
                return makeFileName(baseFileName, lastModifiedIndex);

            String retVal = makeFileName(baseFileName, (lastModifiedIndex + 1) % MaxLogFiles);
            // Creating or truncating the next file gives it the newest write time, so later picks
            // resume from it, and discards its old contents.
            File.Create(retVal).Close();
            return retVal;
        }

        /// <summary>
        /// Serializes Publish per handler so rotation and sequence numbering are not interleaved by
        /// threads.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override bool Publish(LogRecord record) {
            if (CurrentLevel == LOG_LEVEL.OFF) return true; // Nothing to do here
            // Relies on enum order: a record passes when its level is at or above the threshold.
            if (record.Level < CurrentLevel) return true;
            record.SequenceNumber = sequenceNumber++;

            if (!console) {
                // The size is checked before writing, so a file can exceed maxLength by one entry.
                if(!CheckFileSizeLimit(fileName)) { // fileName refers to the current file
                    // The old writer is closed before a new file is picked so the next write
                    // reopens on the chosen name.
                    if (synch_writer != null) { synch_writer.Close(); synch_writer = null; }
                    try {
                        fileName = PickLogFileName();
                    } catch (Exception) { return false; }
                }

                if (synch_writer == null) {
                    try {
                        synch_writer = TextWriter.Synchronized(// for disallowing double thread access
                                            new StreamWriter(//StreamWriter can have a FileStream
                              File.Open(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)));//A FileStream
                    } catch (Exception) { return false; }
                }
            }
            try {
                synch_writer.Write(record.FormattedMessage);
                synch_writer.Flush();
            } catch (IOException) { return false; }

            return true;
        }
    }
}
