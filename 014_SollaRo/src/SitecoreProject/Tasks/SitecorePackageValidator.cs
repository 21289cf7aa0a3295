/*
 * Checks each package zip given to the build against the remote server and starts an install when
 * InstallPackageIfMissing is set. Execute opens one client through TdsClientFactory and reuses it
 * for every package. GetPackageInfo reads the package's metadata entries into a PackageInfo, which
 * IsInstalled sends to CheckIfInstalled. Install uploads the whole file, then polls
 * GetPackageInstallStatus until it reports Complete, so the task blocks for the whole install. A
 * package that is not installed fails the task only when installing is not allowed.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks
{
	public class SitecorePackageValidator : Microsoft.Build.Utilities.Task
	{
		internal const string PackageFileName = "package.zip";
		internal string sitecoreUrl;
		internal string connectorAccessGuid;
		internal ITaskItem[] sitecorePackages;
		internal bool installPackageIfMissing;
		internal string connectorTimeoutSeconds;

		public SitecorePackageValidator() : base()
		{
		}

		[Required]
		public string SitecoreUrl { get { return sitecoreUrl; } set { sitecoreUrl = value; } }
		[Required]
		public string SitecoreConnectorAccessGuid { get { return connectorAccessGuid; } set { connectorAccessGuid = value; } }
		[Required]
		public ITaskItem[] SitecorePackages { get { return sitecorePackages; } set { sitecorePackages = value; } }
		public bool InstallPackageIfMissing { get { return installPackageIfMissing; } set { installPackageIfMissing = value; } }
		public string ConnectorTimeoutSeconds { get { return connectorTimeoutSeconds; } set { connectorTimeoutSeconds = value; } }

		public override bool Execute()
		{
			bool allSucceeded = true;
			// Created once before the loop; every check, upload and status poll below goes through
			// this same client.
			var proxy = TdsClientFactory.CreateClient(sitecoreUrl, connectorTimeoutSeconds, Log, null);
			try
			{

			foreach (var package in sitecorePackages)
			{
				var file = package.ItemSpec;
				// A missing file stops the task at once with false, so later packages are not
				// checked and any earlier result is dropped.
				if (!System.IO.File.Exists(file))
				{
					Log.LogError("Could not locate package file '{0}'.", Path.Combine(Directory.GetCurrentDirectory(), file));
					return false;
				}

				Log.LogMessage(MessageImportance.Normal, "Checking Sitecore package '{0}'\n", Path.Combine(Directory.GetCurrentDirectory(), file));
				var packageInfo = GetPackageInfo(file);

				Log.LogMessage(MessageImportance.Low, "....Publisher: {0}", packageInfo.PackagePublisher);
				Log.LogMessage(MessageImportance.Low, "....Author: {0}", packageInfo.PackageAuthor);
				Log.LogMessage(MessageImportance.Low, "....Version: {0}", packageInfo.PackageVersion);
				Log.LogMessage(MessageImportance.Low, "....Revision: {0}", packageInfo.PackageRevision);
				Log.LogMessage(MessageImportance.Low, "....Package Id: {0}", packageInfo.PackageId);

				// A package installed here counts as success; allSucceeded turns false only when a
				// package is absent and installing is off, and the loop goes on to report the
				// rest.
				if (!IsInstalled(proxy, packageInfo))
				{
					if (installPackageIfMissing)
					{
						Log.LogMessage("Maching package was not found, installing package '{0}'...", packageInfo.PackageName);
						Install(proxy, file);
					}
					else
					{
						Log.LogError("PACKAGE ERROR: The required package '{0}' was not found installed on Sitecore.", packageInfo.PackageName);
						allSucceeded = false;
					}
				}
				else
				{
					Log.LogMessage(MessageImportance.High, "Package '{0}' was found installed on Sitecore.", packageInfo.PackageName);
				}
			}

			return allSucceeded;
			}
			finally
			{
				if (proxy.State == System.ServiceModel.CommunicationState.Faulted)
					proxy.Abort();
				else
					proxy.Close();
			}
		}

		void Install(SitecoreConnector.TdsServiceSoapClient proxy, string file)
		{
			// The whole file is read into one byte array and sent in a single call;
			// TdsClientFactory.InvokeWithLogging supplies the key the service call needs.
			TdsClientFactory.InvokeWithLogging(proxy, delegate (string key)
			{
				using (var fs = System.IO.File.OpenRead(file))
				{
					var pkg = new byte[fs.Length];
					fs.Read(pkg, 0, pkg.Length);
					proxy.StartPackageInstall(key, connectorAccessGuid, System.IO.Path.GetFileName(file), pkg);
				}
			});
			Log.LogMessage(MessageImportance.High, "Document '{0}' installation started...", file);

			// Starting with Complete false makes the loop poll at least once; the delegate below
			// replaces this object with the server's answer.
			SitecoreConnector.PackageInstallStatus installStatus = new SitecoreConnector.PackageInstallStatus()
			{
				Complete = false
			};
			int loopCount = 0;
			while (!installStatus.Complete)
			{
				
				TdsClientFactory.InvokeWithLogging(proxy, delegate (string key)
				{
					installStatus = proxy.GetPackageInstallStatus(key, connectorAccessGuid);
				});

				// This test is true on every seventh poll, so with the 5 second sleep the wait
				// message appears about every 35 seconds: polls 1 to 6 see 0 to 5, and poll 7 sees
				// 6, logs and resets to 0.
				if (loopCount++ == 6)
				{
					Log.LogMessage(MessageImportance.Normal, "Continuing to wait for processing to complete...");
					loopCount = 0;
				}
				// The sleep runs after every poll, including the one that finally reports
				// Complete.
				System.Threading.Thread.Sleep(5000);
			}

			Log.LogMessage(MessageImportance.High, "Document '{0}' was installed.", Path.GetFileName(file));
		}

		bool IsInstalled(SitecoreConnector.TdsServiceSoapClient proxy, SitecoreConnector.PackageInfo info)
		{
			return TdsClientFactory.InvokeWithRetry<bool>(proxy, delegate (string key)
			{
				return proxy.CheckIfInstalled(key, connectorAccessGuid, info);
			});
		}

		SitecoreConnector.PackageInfo GetPackageInfo(string path)
		{
			// Open a zip file stream for reading.
			using (ZipFile zf = new ZipFile(path))
			{
				// FindEntry matches the name ignoring case and returns the entry's index, or -1
				// when absent; any found index takes the nested path, where that entry is
				// itself read as a zip held in memory.
				if (zf.FindEntry(@"files/metadata/item.properties", true) >= 0)
				{
					var innerEntry = zf.GetEntry(@"files/metadata/item.properties");
					using (var innerMS = new MemoryStream())
					{
						using (var innerSR = zf.GetInputStream(innerEntry))
						{
							innerSR.CopyTo(innerMS);
						}
						// Rewinds the buffer after copying, so the inner ZipFile reads from the
						// start of the copied bytes.
						innerMS.Seek(0, SeekOrigin.Begin);
						using (var innerZf = new ZipFile(innerMS))
						{
							return GetManifestInfo(innerZf);
						}
					}
				}
				else
				{
					return GetManifestInfo(zf);
				}
			}
		}

		SitecoreConnector.PackageInfo GetManifestInfo(ZipFile zf)
		{
			// Each field is the full text of one metadata entry; an entry that cannot be read
			// leaves its field empty rather than failing.
			return new SitecoreConnector.PackageInfo()
			{
				PackageName = GetFileContents(zf, "metadata/item.properties"),
				PackageAuthor = GetFileContents(zf, "metadata/author.txt"),
				PackageId = GetFileContents(zf, "metadata/id.txt"),
				PackagePublisher = GetFileContents(zf, "metadata/publisher.txt"),
				PackageVersion = GetFileContents(zf, "metadata/version.txt"),
				PackageRevision = GetFileContents(zf, "metadata/revision.txt")
			};
		}

		string GetFileContents(ZipFile zf, string fileName)
		{
			try
			{
				ZipEntry ze = zf.GetEntry(fileName);
				using (var sr = new System.IO.StreamReader(zf.GetInputStream(ze)))
				{
					return sr.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				// An entry missing from the zip yields an empty string without a message; any
				// other read error is logged and also yields an empty string, so one bad entry
				// never stops GetManifestInfo.
				if (ex.Message.Contains("not found in zip"))
				{
					return "";
				}
				Log.LogMessage("Error: {0} for {1}.", ex.Message, fileName);
				return "";
			}
		}
	}
}
