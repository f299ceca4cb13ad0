/*
 * Abstract base for log handlers: it holds the minimum level that the subclasses' Publish compares
 * records against, and a per-handler counter that subclasses stamp onto each record they accept.
 */
using System.Runtime.CompilerServices;

namespace Logger
{
    public abstract class LogHandler
    {
        LOG_LEVEL currentLevel;
        /// <summary>
        /// Each handler keeps its own count, so a record published by several handlers ends up with
        /// the number from the last one.
        /// </summary>
        protected int sequenceNumber = 0;

        // Construction methods -------------------------------------------------
        public LogHandler(LOG_LEVEL level) {
            currentLevel = level;
        }

        // Instance variables (methods) -----------------------------------------
        public LOG_LEVEL CurrentLevel {
            get { return this.currentLevel; }
            set { this.currentLevel = value; }
        }

        // Abstract Methods -----------------------------------------------------
        public abstract bool Publish(LogRecord record);
    }
}
