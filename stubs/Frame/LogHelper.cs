// Stand-in for the host framework's log (RALMETEC.Frame.Utils.LogHelper): appends lines to a log file.
using System;
using System.IO;

namespace RALMETEC.Frame.Utils
{
    public static class LogHelper
    {
        private static readonly object sync = new object();

        /// <summary>The log file; the host may point it elsewhere.</summary>
        public static string LogFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "logs", "RALMETEC.log");

        public static void Info(string msg) => Write("INFO", msg);

        public static void Info(string format, params object[] args) => Write("INFO", string.Format(format, args));

        public static void Debug(string msg) => Write("DEBUG", msg);

        public static void Warn(string msg) => Write("WARN", msg);

        public static void Warn(string msg, Exception ex) => Write("WARN", msg + " " + ex);

        public static void Error(string msg) => Write("ERROR", msg);

        public static void Error(Exception ex) => Write("ERROR", ex?.ToString());

        public static void Error(string msg, Exception ex) => Write("ERROR", msg + " " + ex);

        public static void Error(Exception ex, string msg) => Write("ERROR", msg + " " + ex);

        private static void Write(string level, string msg)
        {
            try
            {
                lock (sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {msg}{Environment.NewLine}");
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
