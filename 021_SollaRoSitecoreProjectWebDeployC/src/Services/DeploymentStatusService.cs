/*
 * Collects deployment log lines in an in-memory queue that callers can read and optionally drain,
 * and forwards each message to the Sitecore log at a matching level. Every queue access goes
 * through one lock object, so lines from several threads are enqueued, read and cleared without
 * interleaving.
 */
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using Sitecore.Diagnostics;

namespace SollaRo.SitecoreProject.WebDeployClient.Services
{
    internal class DeploymentStatusService : IDeploymentStatus
    {
        private Queue<string> _deploymentMessages = new Queue<string>();
        private object _deploymentMessageLock = new object();

        public float DeploymentProgressPercent { get; set; }
        public string CurrentDeploymentFolder { get; set; }
        public DeploymentStatus DeploymentStatus { get; set; }

        public void LogInfo(string message, params object[] args)
        {
            LogMessage(MessageLevel.Info, message, args);
        }

        public void LogMessage(MessageLevel messageLevel, string message, params object[] args)
        {
            // The message is a format string, so literal braces must be doubled or string.Format
            // throws. A queued line looks like "7 14:03:09 Info  Deploying", using the thread name
            // when set and the managed thread id otherwise.
            var msg = string.Format(message, args);
            lock (_deploymentMessageLock)
                _deploymentMessages.Enqueue(
                    string.Format("{0} {1:HH:mm:ss} {2}  {3}",
                    Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString(),
                    DateTime.Now, messageLevel, msg));

            // A level outside these four cases is still queued but is not sent to the Sitecore
            // log.
            switch (messageLevel)
            {
                case MessageLevel.Fatal:
                    Log.Fatal(msg, new object());
                    break;
                case MessageLevel.Error:
                    Log.Error(msg, new object());
                    break;
                case MessageLevel.Warning:
                    Log.Warn(msg, new object());
                    break;
                case MessageLevel.Info:
                    Log.Info(msg, new object());
                    break;
            }
        }

        public void LogException(Exception ex, string message, params object[] args)
        {
            // Holding the lock across the nested LogMessage calls keeps one exception's lines
            // together in the queue. The lock is reentrant, so the inner locks do not block.
            lock (_deploymentMessageLock)
            {
                LogMessage(MessageLevel.Error,message, args);
                // Follows the InnerException chain, logging each exception's message, type name
                // and stack trace, with a marker line before each inner one.
                while (ex != null)
                {
                    LogMessage(MessageLevel.Error,"Exception {0}({1}):\n{2}", ex.Message, ex.GetType().Name,ex.StackTrace);
                    if (ex.InnerException != null)
                        LogMessage(MessageLevel.Error,"**** Inner Exception:");
                    ex = ex.InnerException;

                }
            }
        }

        public string[] GetMessages(bool flush)
        {
            lock (_deploymentMessageLock)
            {
                // ToArray copies the queue oldest first. Clearing under the same lock means no
                // message can arrive between the copy and the flush and then be lost.
                var ret = _deploymentMessages.ToArray();
                if (flush)
                    _deploymentMessages.Clear();
                return ret;
            }
        }

        public void ClearLogs()
        {
            lock (_deploymentMessageLock)
                _deploymentMessages.Clear();
        }
    }
}
