/*
 * Builds and checks a SOAP client for the remote service, and offers helpers for calling it and
 * parsing its date strings. CreateClient points a BasicHttpBinding endpoint at url plus a fixed
 * .asmx path and applies HTTPS and timeout settings. It then calls Version and refuses the client
 * unless the server's major, minor and build numbers match this assembly's file version and its
 * serialization setting fits the expected format. Faults whose detail holds one particular key are
 * treated as retryable: CheckMaximumFaultExceptions retries Version, and InvokeWithRetry retries
 * any operation once. CreateClient and GetExecutingVersionInfo share cachedVersionInfo, so the
 * assembly's file version is read only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System.ServiceModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml;
using System.Xml.Schema;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.Tasks
{
    static class TdsClientFactory
    {
        /// <summary>
        /// Filled lazily by GetExecutingVersionInfo and also assigned in CreateClient; once set,
        /// later calls reuse it without reading the file again.
        /// </summary>
        internal static FileVersionInfo cachedVersionInfo;

        /// <summary>
        /// Throws a plain Exception carrying a resource message when the endpoint is missing, a
        /// protocol error occurs, the versions differ or the serialization format disagrees. A null
        /// expectedFormat skips every format check.
        /// </summary>
        internal static TdsServiceSoapClient CreateClient(string url, string timeout, TaskLoggingHelper log, SerializationFormats? expectedFormat)
        {
            string myAssembly = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // The endpoint is url followed by "/_DEV/TdsService.asmx", so url should have no
            // trailing slash. The first argument carries this assembly's file version.
            Connector<TdsServiceSoapChannel> connector = new Connector<TdsServiceSoapChannel>(
                string.Format("TDS Deploy v{0}", FileVersionInfo.GetVersionInfo(myAssembly).FileVersion),
                new Uri(string.Format("{0}/_DEV/TdsService.asmx", url)));

            // Only the URL scheme decides transport security. The cast assumes the connector's
            // binding is a BasicHttpBinding and throws InvalidCastException otherwise.
            if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                ((BasicHttpBinding)connector.Endpoint.Binding).Security.Mode = BasicHttpSecurityMode.Transport;

            int seconds;
            // timeout is given in whole seconds, e.g. "90" sets both the send and open timeouts to
            // 1 minute 30 seconds; a null or non-numeric value keeps the binding's defaults.
            if (int.TryParse(timeout, out seconds))
            {
                connector.Endpoint.Binding.SendTimeout = new TimeSpan(0, 0, seconds);
                connector.Endpoint.Binding.OpenTimeout = new TimeSpan(0, 0, seconds);
            }

            TdsServiceSoapClient serviceClient = new TdsServiceSoapClient(connector.Endpoint.Binding, connector.Endpoint.Address);

            // Also stores the result in cachedVersionInfo, so the comparison below uses the same
            // FileVersionInfo that GetExecutingVersionInfo returns.
            FileVersionInfo info = cachedVersionInfo = GetExecutingVersionInfo();
            VersionInfo versionInfo;
            try
            {
                versionInfo = serviceClient.Version();
            }
            catch (EndpointNotFoundException)
            {
                // The message is formatted with the full service URI, including the appended path.
                throw new Exception(string.Format(ResourceStrings.EndpointNotFoundMessage, connector.Endpoint.Address.Uri));
            }
            catch (ProtocolException ex)
            {
                // Logs the inner exception's message when there is one, otherwise the outer
                // message, before throwing the generic protocol message.
                if (ex.InnerException != null)
                    log.LogError(ResourceStrings.ProtocolErrorTitle, ex.InnerException.Message);
                else
                    log.LogError(ResourceStrings.ProtocolErrorTitle, ex.Message);

                throw new Exception(ResourceStrings.ProtocolErrorMessage);
            }
            catch (FaultException fex)
            {
                // Only a fault that carries the retry key is retried; if the retries produce no
                // version, a FaultException leaves this method.
                if (!CheckMaximumFaultExceptions(fex, serviceClient, log, out versionInfo, 5))
                {
                    throw;
                }
            }

            if (versionInfo.MajorVersion != info.FileMajorPart || versionInfo.MinorVersion != info.FileMinorPart || versionInfo.FileBuild != info.FileBuildPart)
            {
                serviceClient.Abort();
                throw new Exception(ResourceStrings.VersionMismatchMessage);
            }

            // A 5.8 server with revision below 7 is never asked for its serialization setting: YML
            // is refused outright, and any other expected format is accepted unchecked.
            if (versionInfo.MajorVersion == 5 && versionInfo.MinorVersion == 8 && versionInfo.FileRevision < 7)
            {
                if (expectedFormat != null && expectedFormat.Value == SerializationFormats.YML)
                {
                    serviceClient.Abort();
                    throw new Exception(ResourceStrings.YmlNotSupportedMessage);
                }

            }
            else if (expectedFormat != null)
            {
                // The setting is lowercased, so "YAML" and "yaml" compare equal; only "yaml"
                // counts as YML, and any other value counts as non-YML.
                string serialization = serviceClient.GetSerializationSetting().ToLower();
                if (expectedFormat.Value == SerializationFormats.YML && serialization != "yaml")
                {
                    serviceClient.Abort();
                    throw new Exception(ResourceStrings.SerializationYmlMismatchMessage);

                }
                else if (expectedFormat.Value != SerializationFormats.YML && serialization == "yaml")
                {
                    serviceClient.Abort();
                    throw new Exception(ResourceStrings.SerializationMismatchMessage);
                }
            }

            // Only the version and format checks above abort the client before throwing; a
            // successful client is handed to the caller.
            return serviceClient;
        }

        /// <summary>
        /// Retries Version recursively while each new fault carries the retry key. Starting from 5,
        /// remainingAttempts allows up to six retries. Returns false with versionInfo null when the
        /// fault has no detail or lacks the key. When the attempts run out, the deepest call
        /// returns false, and the level above it rethrows the fault it caught.
        /// </summary>
        private static bool CheckMaximumFaultExceptions(FaultException fex, TdsServiceSoapClient serviceClient, TaskLoggingHelper log, out VersionInfo versionInfo, int remainingAttempts)
        {
            System.ServiceModel.Channels.MessageFault messageFault = fex.CreateMessageFault();
            if (messageFault != null
                && messageFault.HasDetail)
            {
                var exceptions = MessageFaultDetails(messageFault);

                // The detail key returned by Resources2.StringLookup.Lookup.Invoke(289) marks a
                // fault as retryable; any other detail leads to false.
                if (exceptions.ContainsKey(Resources2.StringLookup.Lookup.Invoke(289)))
                {
                    var reason = exceptions[Resources2.StringLookup.Lookup.Invoke(289)];

                    try
                    {
                        versionInfo = serviceClient.Version();
                        return true;
                    }
                    catch (FaultException innerException)
                    {
                        // Logged at High importance for each nested fault with the current count,
                        // so the first one reads "attempt #5".
                        log.LogMessage(MessageImportance.High, $"Too many faults. attempt #{remainingAttempts}");
                        if (remainingAttempts == 0)
                        {
                            versionInfo = null;
                            return false;
                        }
                        else
                        {
                            // A false result from the nested call means no version was obtained,
                            // so this level rethrows the fault it caught instead of returning
                            // false.
                            if (!CheckMaximumFaultExceptions(innerException, serviceClient, log, out versionInfo, remainingAttempts - 1))
                            {
                                throw;
                            }
                            return true;
                        }
                    }
                }
                else
                {
                    versionInfo = null;
                    return false;
                }
            }
            else
            {
                versionInfo = null;
                return false;
            }
        }

        /// <summary>
        /// Reads the executing assembly's FileVersionInfo on the first call and returns the cached
        /// object on later calls.
        /// </summary>
        internal static FileVersionInfo GetExecutingVersionInfo()
        {
            if (cachedVersionInfo == null)
                cachedVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return cachedVersionInfo;
        }


        /// <summary>
        /// Adapts an Action to InvokeWithRetry by returning null, so a void call gets the same
        /// single retry on a keyed fault; the operation always receives an empty string.
        /// </summary>
        internal static void InvokeWithLogging(TdsServiceSoapClient serviceClient, Action<string> operation)
        {
            InvokeWithRetry<string>(serviceClient, (key) =>
            {
                operation(key);

                return null;
            });
        }

        /// <summary>Logs a failed connector call: a fault as a CommunicationsFault error, then the exception's details. Returns false.</summary>
        internal static bool LogFailure(TaskLoggingHelper log, Exception ex)
        {
            var fe = ex as FaultException;
            if (fe != null)
            {
                var fault = fe.CreateMessageFault();
                // Shows the fault's Actor when it is set, otherwise the exception message.
                log.LogError("CommunicationsFault: {0}", string.IsNullOrEmpty(fault.Actor) ? fe.Message : fault.Actor);
            }
            log.LogMessage(MessageImportance.Normal, "Message: {0}\r\nExceptionType: {1}\r\nStackTrace: {2}",
                ex.Message, ex.GetType().Name, ex.StackTrace);
            return false;
        }

        

        /// <summary>
        /// Maps each child element of the fault detail to its text by local name, e.g.
        /// &lt;Key&gt;v&lt;/Key&gt; becomes Key → v; end tags are consumed and skipped. A repeated
        /// local name makes Dictionary.Add throw, and ReadElementString throws XmlException on an
        /// element that has child elements.
        /// </summary>
        private static Dictionary<string, string> MessageFaultDetails(System.ServiceModel.Channels.MessageFault messageFault)
        {
            Dictionary<string, string> rtn = new Dictionary<string, string>();
            using (var reader = messageFault.GetReaderAtDetailContents())
            {
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        reader.ReadEndElement();
                        continue;
                    }

                    rtn.Add(reader.LocalName, reader.ReadElementString());
                }
            }
            return rtn;
        }


        /// <summary>
        /// Runs operation with an empty string. On a fault whose detail holds the retry key, it
        /// runs operation once more and lets a second failure propagate. Any other fault, or a
        /// fault without detail, is rethrown unchanged, and non-fault exceptions pass straight
        /// through.
        /// </summary>
        internal static T InvokeWithRetry<T>(TdsServiceSoapClient serviceClient, Func<string, T> operation)
        {
            try
            {
                return operation("");
            }
            catch (FaultException fex)
            {
                System.ServiceModel.Channels.MessageFault messageFault = fex.CreateMessageFault();
                if (messageFault != null
                    && messageFault.HasDetail)
                {
                    var exceptions = MessageFaultDetails(messageFault);

                    if (exceptions.ContainsKey(Resources2.StringLookup.Lookup.Invoke(289)))
                    {
                        return operation("");
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns defaultDateTime for null, unrecognised or out-of-range input, because every
        /// exception inside is swallowed.
        /// </summary>
        internal static DateTime ParseSitecoreDate(string dateTime, DateTime defaultDateTime)
        {
            if (dateTime != null)
            {
                // Removes every ".000", so a value with a zero milliseconds part shrinks to the
                // plain length that GetDateParts accepts.
                dateTime = dateTime.Replace(".000", "");

                try
                {
                    // A ':' at index 15 follows a 15-character yyyyMMddTHHmmss prefix. The text
                    // after it is read as ticks, and a non-numeric tail gives 0 ticks, which is
                    // DateTime.MinValue. An empty tail falls through to GetDateParts, which
                    // rejects the length of 16.
                    if (dateTime.Length > 15)
                    {
                        if (dateTime[15] == ':')
                        {
                            var rest = dateTime.Substring(16);
                            if (rest.Length > 0)
                            {
                                return new DateTime(ParseLong(rest));
                            }
                        }
                    }

                    // GetDateParts returns six slots, so an 8-character date yields midnight of
                    // that day. Invalid parts, such as a month of 0, make the DateTime constructor
                    // throw, and the catch then returns defaultDateTime.
                    var dateArray = GetDateParts(dateTime);
                    if (dateArray == null)
                        return defaultDateTime;
                    else if (dateArray.Length >= 6)
                    {
                        return new DateTime(
                            dateArray[0],
                            dateArray[1],
                            dateArray[2],
                            dateArray[3],
                            dateArray[4],
                            dateArray[5]);
                    }
                    else if (dateArray.Length >= 3)
                    {
                        return new DateTime(
                            dateArray[0],
                            dateArray[1],
                            dateArray[2]);
                    }
                    else
                        return defaultDateTime;
                }
                catch
                {
                }
            }
            return defaultDateTime;
        }

        /// <summary>
        /// Accepts only 8 characters (yyyyMMdd) or 15 characters (yyyyMMddTHHmmss); any other
        /// length gives null. A 15-character value without 'T' at index 8 keeps hour, minute and
        /// second at 0.
        /// </summary>
        private static int[] GetDateParts(string src)
        {
            if (src.Length != 8 && src.Length != 15)
            {
                return null;
            }
            int[] parts = new int[6];
            parts[0] = ParseInteger(src.Substring(0, 4));
            parts[1] = ParseInteger(src.Substring(4, 2));
            parts[2] = ParseInteger(src.Substring(6, 2));
            if (src.Length > 8 && src[8] == 'T')
            {
                parts[3] = ParseInteger(src.Substring(9, 2));
                parts[4] = ParseInteger(src.Substring(11, 2));
                parts[5] = ParseInteger(src.Substring(13, 2));
            }
            return parts;
        }

        /// <summary>
        /// Non-numeric text becomes 0 rather than an error, which later makes a month or day fail
        /// in the DateTime constructor.
        /// </summary>
        private static int ParseInteger(string src)
        {
            int result;
            if (int.TryParse(src, out result))
                return result;
            return 0;
        }

        /// <summary>
        /// A null input, or a conversion that fails or overflows, gives 0.
        /// </summary>
        private static long ParseLong(object src)
        {
            if (src != null)
            {
                try
                {
                    return Convert.ToInt64(src);
                }
                catch
                {
                }
            }
            return 0;
        }
    }
}
