/*
 * Exercises the logger, its file handler and its popup handler with xUnit, each test working in a
 * fresh temporary folder that the constructor creates and Dispose deletes. Helpers build paths in
 * that folder and read the numbered name_index.log files that file handlers write. The tests cover
 * delivery to every handler and the combined result of Log, the handler list's index rules, the
 * short and detailed record layouts, rotation over ten files, console output, the popup threshold,
 * and per-handler level filters and sequence numbers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Logger.Tests
{
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so the Guid gives each test its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "logger-tests-" + Guid.NewGuid());

        public LoggerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes every log file the test left behind.
            Directory.Delete(dir, true);
        }

        string Base(string name)
        {
            return Path.Combine(dir, name);
        }

        string Read(string name, int index)
        {
            // Handlers append _index.log to the base path they are given, so Read("a", 0) opens
            // the folder's a_0.log.
            return File.ReadAllText(Base(name) + "_" + index + ".log");
        }

        [Fact]
        public void LogPublishesToEveryHandler()
        {
            Logger logger = new Logger("jobs", false);
            logger.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, Base("a"), false));
            logger.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, Base("b"), false));
            Assert.True(logger.Log(LOG_LEVEL.INFO, "first", false));
            Assert.Contains("first", Read("a", 0));
            Assert.Contains("first", Read("b", 0));

            logger.RemoveHandlerAt(0);
            // The subfolder does not exist, so this handler's write fails and Log returns false,
            // yet handler b, now at index 0, still gets the record.
            logger.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, Path.Combine(dir, "missing", "c"), false));
            Assert.False(logger.Log(LOG_LEVEL.INFO, "second", false));
            Assert.Contains("second", Read("b", 0));
        }

        [Fact]
        public void HandlerList()
        {
            Logger logger = new Logger("list", false);
            FileLogHandler handler = new FileLogHandler(LOG_LEVEL.ALL, Base("a"), false);
            logger.AddHandler(handler);
            // The second add of the same instance leaves a single entry, shown by the single match
            // below and the null at index 1.
            logger.AddHandler(handler);
            logger.Log(LOG_LEVEL.INFO, "once", false);
            Assert.Single(Regex.Matches(Read("a", 0), "once"));

            Assert.Same(handler, logger.GetHandlerAt(0));
            // Indexes outside the list on either side give null rather than throwing, for lookups
            // and removals alike.
            Assert.Null(logger.GetHandlerAt(-1));
            Assert.Null(logger.GetHandlerAt(1));
            Assert.Null(logger.RemoveHandlerAt(-1));
            Assert.Null(logger.RemoveHandlerAt(1));
            Assert.Same(handler, logger.RemoveHandlerAt(0));
            Assert.Null(logger.GetHandlerAt(0));
        }

        [Fact]
        public void RecordText()
        {
            Logger simple = new Logger("simple", false);
            simple.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, Base("s"), false));
            // Logs early in a second, where unpadded milliseconds would show fewer than three digits.
            while (DateTime.Now.Millisecond >= 50)
                System.Threading.Thread.Sleep(1);
            simple.Log(LOG_LEVEL.INFO, "plain", false);
            Assert.Matches(@"^\[[^\]\n]+\.\d{3}\] plain" + Environment.NewLine + "$", Read("s", 0));

            Logger detailed = new Logger("detailed");
            detailed.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, Base("d"), false));
            // Keep the Log call directly below, since the expected SourceLine is this line's
            // number plus one.
            int line = new StackFrame(0, true).GetFileLineNumber() + 1;
            detailed.Log(LOG_LEVEL.WARNING, "with info", true);
            detailed.Log(LOG_LEVEL.INFO, "without info", false);
            // Each detailed record begins with a line break before "Logger name: ", so the split
            // leaves an empty first piece, which RemoveEmptyEntries drops, and every entry starts
            // with the logger's name.
            string[] entries = Read("d", 0).Split(new[] { Environment.NewLine + "Logger name: " }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, entries.Length);
            Assert.StartsWith("detailed" + Environment.NewLine + "Level: WARNING" + Environment.NewLine + "Time: ", entries[0]);
            Assert.Contains("Sequence: 0" + Environment.NewLine + "SourceFile: ", entries[0]);
            Assert.Matches(@"SourceFile: .*LoggerTests\.cs\r?\nSourceLine: " + line + @"\r?\n", entries[0]);
            Assert.Contains("Process ID: " + Process.GetCurrentProcess().Id + Environment.NewLine, entries[0]);
            Assert.EndsWith("Message: with info" + Environment.NewLine, entries[0]);
            // With false, the record omits the source and process lines but still carries its
            // sequence number.
            Assert.DoesNotContain("SourceFile", entries[1]);
            Assert.EndsWith("Sequence: 1" + Environment.NewLine + "Message: without info" + Environment.NewLine, entries[1]);
        }

        [Fact]
        public void RotatingFiles()
        {
            // A simple entry is 20 to 39 bytes, so each file takes two entries before it reaches 40.
            // Files pick up from the newest write time, so entries are kept apart by more than the
            // file system's clock step.
            Logger logger = new Logger("rotate", false);
            logger.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, Base("r"), 40, false));
            for (int i = 0; i <= 20; ++i)
            {
                System.Threading.Thread.Sleep(10);
                Assert.True(logger.Log(LOG_LEVEL.INFO, "m" + i, false));
            }

            // Files 0 to 9 fill with pairs m0 to m19, and m20 wraps back to index 0, which starts
            // over; for example, file 3 holds m6 and m7.
            for (int i = 1; i < 10; ++i)
                Assert.Matches(@"^[^\n]*\] m" + 2 * i + @"\r?\n[^\n]*\] m" + (2 * i + 1) + @"\r?\n$", Read("r", i));
            Assert.Matches(@"^[^\n]*\] m20\r?\n$", Read("r", 0));
        }

        [Fact]
        public void ConsoleMode()
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                Logger logger = new Logger("console", false);
                // Console mode writes to the redirected Console.Out, and even with a 1-byte limit
                // no file or folder appears.
                logger.AddHandler(new FileLogHandler(LOG_LEVEL.ALL, Base("c"), 1, true));
                Assert.True(logger.Log(LOG_LEVEL.INFO, "one", false));
                Assert.True(logger.Log(LOG_LEVEL.INFO, "two", false));
            } finally {
                Console.SetOut(original);
            }
            Assert.Matches(@"^[^\n]*\] one\r?\n[^\n]*\] two\r?\n$", output.ToString());
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void MessageBox()
        {
            PopupLogHandler handler = new PopupLogHandler(LOG_LEVEL.WARNING);
            int closed = 0;
            // Publish blocks until its window closes; this WinForms timer ticks on the test
            // thread, closes the first open form and counts each close.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate {
                if (Application.OpenForms.Count > 0) { Application.OpenForms[0].Close(); ++closed; }
            };
            timer.Start();
            try {
                // An INFO record is below the WARNING threshold, so nothing is shown, yet Publish
                // still returns true.
                Assert.True(handler.Publish(new LogRecord(LOG_LEVEL.INFO, "popup", "below", false, false)));
                Assert.Equal(0, closed);
                Assert.True(handler.Publish(new LogRecord(LOG_LEVEL.WARNING, "popup", "at", false, false)));
                Assert.Equal(1, closed);
                LogRecord second = new LogRecord(LOG_LEVEL.ERROR, "popup", "above", false, false);
                Assert.True(handler.Publish(second));
                Assert.Equal(2, closed);
                // The handler numbers only the records it accepts: the skipped INFO record took
                // none, the WARNING one took 0, so this one gets 1.
                Assert.Equal(1, second.SequenceNumber);
                handler.CurrentLevel = LOG_LEVEL.OFF;
                // At OFF nothing is shown, even for a record whose own level is OFF, and Publish
                // still returns true.
                Assert.True(handler.Publish(new LogRecord(LOG_LEVEL.OFF, "popup", "off", false, false)));
                Assert.Equal(2, closed);
            } finally {
                timer.Dispose();
            }
        }

        [Fact]
        public void LevelThresholdAndSequenceNumbers()
        {
            Logger logger = new Logger("levels");
            FileLogHandler all = new FileLogHandler(LOG_LEVEL.ALL, Base("all"), false);
            FileLogHandler warning = new FileLogHandler(LOG_LEVEL.WARNING, Base("warning"), false);
            logger.AddHandler(all);
            logger.AddHandler(warning);
            logger.Log(LOG_LEVEL.INFO, "info", false);
            logger.Log(LOG_LEVEL.WARNING, "warning", false);
            // Only the warning handler stops accepting, so it drops the SEVERE and OFF records
            // while the ALL handler keeps all five.
            warning.CurrentLevel = LOG_LEVEL.OFF;
            logger.Log(LOG_LEVEL.SEVERE, "severe", false);
            logger.Log(LOG_LEVEL.OFF, "off", false);
            warning.CurrentLevel = LOG_LEVEL.ALL;
            logger.Log(LOG_LEVEL.FINEST, "finest", false);

            // Sequence numbers count per handler: the ALL handler numbers its records 0 to 4,
            // while the warning handler numbered only the two it accepted, so there finest gets 1.
            Assert.Matches(@"Sequence: 0\r?\nMessage: info\r?\n(.|\n)*Sequence: 1\r?\nMessage: warning\r?\n(.|\n)*"
                + @"Sequence: 2\r?\nMessage: severe\r?\n(.|\n)*Sequence: 3\r?\nMessage: off\r?\n(.|\n)*"
                + @"Sequence: 4\r?\nMessage: finest\r?\n$", Read("all", 0));
            string accepted = Read("warning", 0);
            Assert.Matches(@"Sequence: 0\r?\nMessage: warning\r?\n(.|\n)*Sequence: 1\r?\nMessage: finest\r?\n$", accepted);
            Assert.DoesNotContain("info", accepted);
            Assert.DoesNotContain("severe", accepted);
            Assert.DoesNotContain("off", accepted);
        }
    }
}
