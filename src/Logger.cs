/*
 * Logger fans each message out to a list of handlers. Log builds one LogRecord and passes it to
 * every handler in the order they were added. Each handler applies its own level filter.
 */
using System;
using System.Collections;

namespace Logger
{
    /// <summary>
    /// Declaration order gives ALL=0 through OFF=9, and handlers drop records below their level;
    /// e.g. a WARNING (6) handler skips INFO (5).
    /// </summary>
    public enum LOG_LEVEL { ALL, FINEST, FINER, FINE, CONFIG, INFO, WARNING, ERROR, SEVERE, OFF };

    public class Logger
    {
        string loggerName;
        ArrayList logHandlers;
        bool detailedLogger;

        public Logger(string loggerName)
        {
            this.loggerName = loggerName;
            this.logHandlers = new ArrayList();
            // With this constructor, records use the detailed multi-line format.
            this.detailedLogger = true;
        }

        public Logger(string loggerName, bool detailedLogger)
        {
            this.loggerName = loggerName;
            this.logHandlers = new ArrayList();
            this.detailedLogger = detailedLogger;
        }

        // Generates a message and logs it using all the defined handlers
        // Returns TRUE if every handler was able to log the message,
        // FALSE if any of the handlers failed to log the message
        public bool Log(LOG_LEVEL level, string message, bool lineInfo)
        {
            bool success = true;
            // One record object is shared, and each accepting handler overwrites its
            // SequenceNumber before formatting.
            LogRecord logRecord =
                new LogRecord(level, loggerName, message, lineInfo, detailedLogger);
            // A failing handler does not stop later handlers from publishing.
            foreach (LogHandler handler in logHandlers)
            {
                if(!handler.Publish(logRecord)) { // If any error
                    success = false;
                }
            }
            return success;
        }


        public void AddHandler(LogHandler handler)
        {
            // Adding the same handler again is ignored, so it never publishes a record twice.
            if (logHandlers.Contains(handler))
                return;
            logHandlers.Add(handler);
        }


        public LogHandler GetHandlerAt(int index)
        {
            // Out-of-range indexes return null instead of throwing.
            if (index < 0 || index >= logHandlers.Count)
                return null;
            else
                return (LogHandler)logHandlers[index];
        }


        public LogHandler RemoveHandlerAt(int index)
        {
            if (index < 0 || index >= logHandlers.Count)
                return null;
            
            LogHandler rv = (LogHandler) logHandlers[index];
            // Later handlers shift down one index after removal.
            logHandlers.RemoveAt(index);
            return rv;
        }
    }
}
