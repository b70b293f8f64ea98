/*
 * Writes timestamped, level-tagged lines to a monthly log file under the user's Documents folder.
 * The static constructor fixes the path once and creates the directory. Info, Warning and Error
 * call WriteLog only while nEnable is 2. WriteLog serialises appends with one lock and swallows
 * any write failure, so callers never see an exception from it.
 */
using System;
using System.IO;

namespace GallaRo
{
    public static class Log
    {
        private static readonly string LogDirectory;
        private static readonly string LogFilePath;
        private static readonly object LockObject = new object();
        public static int nEnable = 2;      //  2 : enabled, any other value : disabled

        static Log()
        {
            LogDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Logs\ZEUS_CAST\Main");
            // The month is read once, when the type initialises, so a process that runs into a new
            // month keeps appending to the previous month's file.
            LogFilePath = Path.Combine(LogDirectory, $"{DateTime.Now:yyyy-MM}.log");

            // Ensure log directory exists
            if (!Directory.Exists(LogDirectory))
            {
                Directory.CreateDirectory(LogDirectory);
            }
        }

        public static void Info(string message)
        {
            if(nEnable == 2)
                WriteLog("INFO", message);
        }

        public static void Warning(string message)
        {
            if (nEnable == 2)
                WriteLog("WARNING", message);
        }

        public static void Error(string message, Exception ex = null)
        {
            string errorMessage = message;
            if (ex != null)
            {
                // Exception.ToString adds the type, message and stack trace, on their own line
                // after the message.
                errorMessage += $"{Environment.NewLine}Exception: {ex}";
            }
            if (nEnable == 2)
                WriteLog("ERROR", errorMessage);
        }

        private static void WriteLog(string level, string message)
        {
            lock (LockObject)  // Ensure thread safety
            {
                try
                {
                    string logEntry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {message}";
                    File.AppendAllText(LogFilePath, logEntry + Environment.NewLine);
                }
                catch (Exception)
                {
                    // Fail silently if logging fails
                }
            }
        }
    }
}
