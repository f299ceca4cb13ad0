using System.Windows.Forms;

namespace Logger
{
    // Generates a message box
    public class PopupLogHandler: LogHandler
    {
        /// <summary>
        /// Shows each accepted record in a modal message box, blocking the calling thread until
        /// dismissed.
        /// </summary>
        public PopupLogHandler(LOG_LEVEL level) :
            base(level) { }
        /// <summary>
        /// Generates a message box with logRecord displayed.
        /// </summary>
        /// <param name="record">The message record</param>
        /// <returns>Always returns true</returns>
        public override bool Publish(LogRecord record) {
            if (CurrentLevel == LOG_LEVEL.OFF) return true; // Nothing to do here
            if (record.Level < CurrentLevel) return true;
            record.SequenceNumber = sequenceNumber++;
            MessageBox.Show(record.FormattedMessage);
            return true;
        }
    }
}
