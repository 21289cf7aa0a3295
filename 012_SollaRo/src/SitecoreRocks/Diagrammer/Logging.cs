/*
 * Writes plain or formatted messages and full exception details to the Sitecore Rocks output
 * window.
 */
using System;

namespace SollaRo.SitecoreRocks.Diagrammer
{
    internal class Logging
    {

        internal static void WriteExceptionToOutputWindow(Exception ex)
        {
            // Each exception is printed as its message, its type name and then its stack trace.
            Logging.WriteMessageToOutputWindow("Exception {0} ({1}):\n{2}",
                ex.Message,
                ex.GetType().Name,
                ex.StackTrace);

            if (ex.InnerException != null)
            {
                Logging.WriteMessageToOutputWindow("\n\nInner Exception Details:");
                // The method recurses down the InnerException chain, so each nested exception is
                // printed after the one that wraps it.
                Logging.WriteExceptionToOutputWindow(ex.InnerException);
            }
        }

        internal static void WriteMessageToOutputWindow(string message)
        {
            Sitecore.AppHost.Output.Write(message);
        }

        internal static void WriteMessageToOutputWindow(string formatString, params object[] param)
        {
            // Braces in formatString must be valid format items. Literal braces need doubling, or
            // string.Format throws a FormatException.
            string text = string.Format(formatString, param);
            Sitecore.AppHost.Output.Write(text);
        }
    }

}
