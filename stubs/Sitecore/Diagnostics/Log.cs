// Stands in for the Sitecore API: Sitecore.Diagnostics.Log, writing to a daily file in the log folder.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Sitecore.Configuration;

namespace Sitecore.Diagnostics
{
    public static class Log
    {
        private static readonly object SyncRoot = new object();

        public static void Info(string message, object owner)
        {
            Write("INFO", message, null, owner);
        }

        public static void Warn(string message, object owner)
        {
            Write("WARN", message, null, owner);
        }

        public static void Warn(string message, Exception exception, object owner)
        {
            Write("WARN", message, exception, owner);
        }

        public static void Error(string message, object owner)
        {
            Write("ERROR", message, null, owner);
        }

        public static void Error(string message, Exception exception, object owner)
        {
            Write("ERROR", message, exception, owner);
        }

        public static void Error(string message, Exception exception, Type ownerType)
        {
            Write("ERROR", message, exception, ownerType);
        }

        public static void Fatal(string message, object owner)
        {
            Write("FATAL", message, null, owner);
        }

        public static void Fatal(string message, Exception exception, object owner)
        {
            Write("FATAL", message, exception, owner);
        }

        public static void Audit(string message, object owner)
        {
            Write("INFO", "AUDIT (" + Context.User.Name + "): " + message, null, owner);
        }

        private static void Write(string level, string message, Exception exception, object owner)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0} {1:HH:mm:ss} {2} {3}", Thread.CurrentThread.ManagedThreadId, DateTime.Now, level, message);
            if (exception != null)
            {
                line += Environment.NewLine + "Exception: " + exception;
            }
            lock (SyncRoot)
            {
                try
                {
                    string folder = Settings.LogFolder;
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "log." + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".txt"), line + Environment.NewLine);
                }
                catch (IOException)
                {
                    Console.Error.WriteLine(line);
                }
                catch (UnauthorizedAccessException)
                {
                    Console.Error.WriteLine(line);
                }
            }
        }
    }
}
