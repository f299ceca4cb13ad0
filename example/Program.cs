/*
 * Sets up one logger with three handlers, sends eight records through it, and prints each Log
 * result as True or False after any console output the handlers produce for that record.
 */
using System;

namespace Logger.Example
{
    // Logs a few messages to the console, to rotating files example_0.log ... example_9.log in the
    // working folder, and to a message box for warnings and worse.
    public class Program
    {
        public static void Main(string[] args)
        {
            Logger logger = new Logger("example");
            // With true as the last argument, this handler writes records to the console rather
            // than to files, as the ConsoleMode test shows; 300 is the per-file size at which the
            // second handler moves to the next numbered file.
            logger.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, "example", true));
            logger.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, "example", 300, false));
            logger.AddHandler(new PopupLogHandler(LOG_LEVEL.WARNING));

            Console.WriteLine("FINE: " + logger.Log(LOG_LEVEL.FINE, "Starting up", true));
            Console.WriteLine("CONFIG: " + logger.Log(LOG_LEVEL.CONFIG, "Reading the settings", true));
            Console.WriteLine("INFO: " + logger.Log(LOG_LEVEL.INFO, "Working on the first job", true));
            Console.WriteLine("INFO: " + logger.Log(LOG_LEVEL.INFO, "Working on the second job", true));
            Console.WriteLine("INFO: " + logger.Log(LOG_LEVEL.INFO, "Working on the third job", true));
            Console.WriteLine("INFO: " + logger.Log(LOG_LEVEL.INFO, "Working on the fourth job", true));
            // This WARNING record meets the popup handler's threshold, and Publish returns only
            // once the box is closed, so Main waits here for the user.
            Console.WriteLine("WARNING: " + logger.Log(LOG_LEVEL.WARNING, "The disk is almost full", true));
            Console.WriteLine("FINE: " + logger.Log(LOG_LEVEL.FINE, "Shutting down", true));
        }
    }
}
