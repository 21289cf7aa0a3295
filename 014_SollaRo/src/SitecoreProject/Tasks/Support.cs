/*
 * Connects the build tasks to the TdsService.asmx endpoint under /_DEV and also parses ISO-style
 * dates. GetTdsServiceSoapClient builds a client from the binding in the executing assembly's
 * .config file. It then checks the service version against this assembly's file version and checks
 * that the serialization format agrees. HandleFaultException and CallServiceWrapper retry calls
 * whose fault detail carries a Code element. IsoDateToDateTime uses GetIsoDateParts, GetInt and
 * GetLong and falls back to a default when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks
{
	internal static class Support
	{
        /// <summary>
        /// Holds the executing assembly's version info, filled lazily by GetFileVersionInfo.
        /// </summary>
        private static FileVersionInfo _fvi;

		/// <summary>
		/// Returns a verified client. It throws Exception with a resource message when the service
		/// is unreachable, fails with a protocol error, reports a different version, or disagrees
		/// on the serialization format.
		/// </summary>
		internal static TdsServiceSoapClient GetTdsServiceSoapClient(string sitecoreUrl, string connectorTimeoutSecondsString, TaskLoggingHelper log, SerializationFormats? serializationFormat)
		{
            var assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			// The binding comes from "<assembly path>.config" and the address is sitecoreUrl plus
			// "/_DEV/TdsService.asmx", so a trailing slash in sitecoreUrl gives a double slash.
			var ccfSoapChannel = new CustomConfigChannelFactory<TdsServiceSoapChannel>(
                 string.Format("{0}.config", assemblyPath),
				new Uri(string.Format("{0}/_DEV/TdsService.asmx", sitecoreUrl)));

			// HTTPS URLs need transport security. The cast requires the configured binding to be a
			// BasicHttpBinding.
			if (sitecoreUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				((BasicHttpBinding) ccfSoapChannel.Endpoint.Binding).Security.Mode = BasicHttpSecurityMode.Transport;
			}

			int connectorTimeoutSeconds;
			// A null or non-numeric string keeps the configured timeouts. The value "120" sets
			// both the send and open timeouts to two minutes.
			if (int.TryParse(connectorTimeoutSecondsString, out connectorTimeoutSeconds))
			{
				ccfSoapChannel.Endpoint.Binding.SendTimeout = new TimeSpan(0, 0, connectorTimeoutSeconds);
				ccfSoapChannel.Endpoint.Binding.OpenTimeout = new TimeSpan(0, 0, connectorTimeoutSeconds);
			}

			TdsServiceSoapClient client = new TdsServiceSoapClient(ccfSoapChannel.Endpoint.Binding, ccfSoapChannel.Endpoint.Address);

			FileVersionInfo fileVersion = GetFileVersionInfo();

			VersionInfo versionInfo;
			try
			{
				// The Version call is also the first round trip to the service.
				versionInfo = client.Version();
			}
			catch (EndpointNotFoundException)
			{
				throw new Exception(string.Format(Strings.ERROR_CantFindService, ccfSoapChannel.Endpoint.Address.Uri));
			}
			catch (ProtocolException ex)
			{
				// Logs the inner message when there is one, otherwise the outer one, then throws a
				// generic exception.
				if (ex.InnerException != null)
				{
					log.LogError(Strings.ERROR_ServerException, ex.InnerException.Message);
				}
				else
				{
					log.LogError(Strings.ERROR_ServerException, ex.Message);
				}

				throw new Exception(Strings.ERROR_SitecoreException);
			}
			catch (FaultException e)
			{
				// Faults whose detail has a Code element are retried through HandleFaultException.
				// Any other fault is rethrown unchanged.
				if (!HandleFaultException(e, client, log, out versionInfo, 5))
				{
					throw;
				}
			}

			if (versionInfo.MajorVersion == fileVersion.FileMajorPart
				&& versionInfo.MinorVersion == fileVersion.FileMinorPart
				&& versionInfo.FileBuild == fileVersion.FileBuildPart)
			{
				// For 5.8 with a revision below 7, the setting is not queried, and asking for YML
				// fails outright.
				if (versionInfo.MajorVersion == 5 && versionInfo.MinorVersion == 8 && versionInfo.FileRevision < 7)
				{
					if (serializationFormat.HasValue && serializationFormat.Value == SerializationFormats.YML)
					{
						throw new Exception(Strings.ERROR_PleaseUpgradeToYMLCompatibleService);
					}
				}
				else
				{
					if (serializationFormat.HasValue)
					{
						// The comparison is lower-cased. YML needs the setting "yaml", and any
						// other format needs it not to be "yaml".
						var setting = client.GetSerializationSetting().ToLower();

						if (serializationFormat.Value == SerializationFormats.YML)
						{
							if (setting != "yaml")
							{
								throw new Exception(Strings.ERROR_SitecoreNotConfiguredForYamlSerialization);
							}
						}
						else if (setting == "yaml")
						{
							throw new Exception(Strings.ERROR_SitecoreNotConfiguredForItemSerialization);
						}
					}
				}
				return client;
			}

			throw new Exception(Strings.ERROR_InvalidVersionOfConnnector);
		}

		/// <summary>
		/// Retries Version when the fault detail has a Code element. Each further fault recurses
		/// with retry - 1, so retry 5 allows up to six calls. When a recursive call returns false,
		/// that level rethrows its own fault. The method returns false when there is no Code or the
		/// final attempt fails.
		/// </summary>
		private static bool HandleFaultException(FaultException ex, TdsServiceSoapClient client, TaskLoggingHelper log, out VersionInfo connectorVersion, int retry)
		{
			var fault = ex.CreateMessageFault();
			if (fault != null && fault.HasDetail)
			{
				var exceptionData = ExtractCodeFromException(fault);
				if (exceptionData.ContainsKey("Code"))
				{
					try
					{
						connectorVersion = client.Version();
						return true;
					}
					catch (FaultException secondEx)
					{
						log.LogMessage(MessageImportance.High, "Task: Unlock failed " + retry);
						if (retry != 0)
						{
							if (!HandleFaultException(secondEx, client, log, out connectorVersion, retry - 1))
							{
								throw;
							}

							return true;
						}
						else
						{
							connectorVersion = null;
							return false;
						}
					}
				}
			}

			connectorVersion = null;
			return false;
		}

		/// <summary>
		/// Reads the executing assembly's file version once and reuses it afterwards.
		/// </summary>
		internal static FileVersionInfo GetFileVersionInfo()
		{
			if (_fvi == null)
			{
				_fvi = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
			}

			return _fvi;
		}

		/// <summary>
		/// Lets calls with no result use the generic wrapper by returning null, so they get the
		/// same single retry.
		/// </summary>
		internal static void CallServiceWrapper(TdsServiceSoapClient client, Action<string> clientCall)
		{
			CallServiceWrapper<string>(client, key =>
			{ //We need to return something, so return null
				clientCall(key);
				return null;
			});
		}

		/// <summary>
		/// Reads each detail element into a name-to-text map. A repeated name throws from
		/// Dictionary.Add, and an element with child elements makes ReadElementString throw.
		/// </summary>
		private static Dictionary<string, string> ExtractCodeFromException(MessageFault fault)
		{
			var exceptionData = new Dictionary<string, string>();
			using (var xdr = fault.GetReaderAtDetailContents())
			{
				while (!xdr.EOF)
				{
					if (xdr.NodeType != XmlNodeType.EndElement)
					{
						exceptionData.Add(xdr.LocalName, xdr.ReadElementString());
					}
					else
					{
						xdr.ReadEndElement();
					}
				}
			}

			return exceptionData;
		}

		/// <summary>
		/// Calls clientCall with an empty key. A fault whose detail has a Code element gets exactly
		/// one retry, and faults from that retry propagate. Any other fault is rethrown.
		/// </summary>
		internal static T CallServiceWrapper<T>(TdsServiceSoapClient client, Func<string, T> clientCall)
		{
			try
			{
				return clientCall("");
			}
			catch (FaultException e)
			{
				var fault = e.CreateMessageFault();
				if (fault != null && fault.HasDetail)
				{
					var exceptionData = ExtractCodeFromException(fault);
						if (exceptionData.ContainsKey("Code"))
						{
							return clientCall("");
						}

						throw;
				}

				throw;
			}
		}

		/// <summary>
		/// Accepts "yyyyMMdd" or "yyyyMMddTHHmmss", or a tick count after a colon at index 15.
		/// Every "Z" is removed first, so "20071212T120000Z" gives 12 Dec 2007 12:00:00. Null
		/// input, other lengths or out-of-range parts return defaultValue.
		/// </summary>
		internal static DateTime IsoDateToDateTime(string isoDate, DateTime defaultValue)
		{
			if (isoDate != null)
			{
				// "20071212T120000Z"
				isoDate = isoDate.Replace("Z", "");

				try
				{
					// In "yyyyMMddTHHmmss:ticks" only the ticks count and the date prefix is
					// ignored. A non-numeric tail gives 0 ticks, which is DateTime.MinValue, and
					// ticks out of range are caught and return defaultValue.
					if (isoDate.Length > 15)
					{
						if (isoDate[15] == ':')
						{
							//check if there's more than seconds..
							string numberOfTicks = isoDate.Substring(16);
							if (numberOfTicks.Length > 0)
							{
								return new DateTime(GetLong(numberOfTicks, 0));
							}
						}
					}

					// Inputs of 16 or more characters that are not in tick form reach here and
					// fail the length check.
					int[] parts = GetIsoDateParts(isoDate);
					if (parts == null)
					{
						return defaultValue;
					}

					// A bare date leaves hour, minute and second at 0, so "20071212" gives
					// midnight.
					if (parts.Length >= 6)
					{
						return new DateTime(
							parts[0],
							parts[1],
							parts[2],
							parts[3],
							parts[4],
							parts[5]);
					}
					if (parts.Length >= 3)
					{
						return new DateTime(
							parts[0],
							parts[1],
							parts[2]);
					}
				}
				catch
				{
				}
			}

			return defaultValue;
		}

		private static int[] GetIsoDateParts(string isoDate)
		{
			// Only 8 or 15 characters are accepted. Non-numeric pieces become 0, and a zero year,
			// month or day makes the DateTime constructor throw, so the caller returns
			// defaultValue.
			if (isoDate.Length != 8 && isoDate.Length != 15)
			{
				return null;
			}
			int[] parts = new int[6];

			parts[0] = GetInt(isoDate.Substring(0, 4), 0);
			parts[1] = GetInt(isoDate.Substring(4, 2), 0);
			parts[2] = GetInt(isoDate.Substring(6, 2), 0);

			// Time is read only when index 8 is 'T'. A 15-character string with any other
			// separator keeps the time at zero.
			if (isoDate.Length > 8 && isoDate[8] == 'T')
			{

				parts[3] = GetInt(isoDate.Substring(9, 2), 0);
				parts[4] = GetInt(isoDate.Substring(11, 2), 0);
				parts[5] = GetInt(isoDate.Substring(13, 2), 0);
			}

			return parts;
		}

		private static int GetInt(String value, int defaultValue)
		{
			int result;
			return int.TryParse(value, out result) ? result : defaultValue;
		}

		/// <summary>
		/// Returns defaultValue for null or for any Convert.ToInt64 failure, such as non-numeric
		/// text or overflow.
		/// </summary>
		private static long GetLong(object value, long defaultValue)
		{
			if (value != null)
			{
				try
				{
					return Convert.ToInt64(value);
				}
				catch
				{
				}
			}

			return defaultValue;
		}
	}
}
