/*
 * Runs as an installer custom action. On install it checks and stores the licence passed in as
 * setup parameters, then writes the embedded package-builder executable under the MSBuild folder
 * in Program Files, then installs the extension package. For that it prefers the registered .vsix
 * launcher and falls back to the VsixInstaller found through the registry. A licence or
 * package-builder failure stops the install, while a failed extension install only shows a
 * message. On uninstall the extension is removed first and the package builder is deleted
 * afterwards, with all errors ignored so uninstall always completes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

using SyreVan.Library.LicenseManager;

namespace SollaRo.SitecoreProject.SetupCustomActionsVS2017
{
	[RunInstaller(true)]
	public class InstallTDS : Installer
	{
		/// <summary>
		/// Created in InitializeComponent and disposed in Dispose.
		/// </summary>
		private IContainer components;

		public InstallTDS()
		{
			InitializeComponent();
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			// The licence is checked before any file is written, so an invalid key throws here and
			// stops the install before the package builder or extension are touched.
			InstallLicense();
			InstallPackageBuilder();
			try
			{
				// Any failure here, including FindVisualStudioDir throwing when no matching
				// install exists, becomes a message, so the install still succeeds with only the
				// build tool.
				InstallTDSVSIX();
			}
			catch (Exception)
			{
				MessageBox.Show("Could not locate Visual Studio. TDS Visual Studio integration will be disabled.\nTDS Build functions will still be available.");
			}
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			try
			{
				// Errors are swallowed so that a missing Visual Studio or a failed removal never
				// blocks uninstall.
				UninstallTDSVSIX();
			}
			catch (Exception)
			{
			}
		}

		private void UninstallTDSVSIX()
		{
			var vsRoot = FindVisualStudioDir();
			if (!string.IsNullOrEmpty(vsRoot))
			{
				Trace.WriteLine("CustomAction::Install:: Found VSRoot " + vsRoot);
				var p = Process.Start(new ProcessStartInfo
				{
					Arguments =
						"/uninstall:SollaRo.TeamDevelopmentForSitecore.13e38988-d2fc-45c9-9706-6407149984a5",
					FileName = Path.Combine(vsRoot, "VsixInstaller.exe"),
					WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
				});
				// Waiting keeps the uninstall from finishing while the extension is still being
				// removed.
				if (p != null) p.WaitForExit();
			}
		}

		protected override void OnAfterUninstall(IDictionary savedState)
		{
			// Runs after the base uninstall has finished, so the tool is deleted last.
			UninstallPackageBuilder();
		}

		private void UninstallPackageBuilder()
		{
			try
			{
				var packageBuilderPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MSBuild"), @"SollaRo\SitecoreProject\v9.0"), "SollaRo.SitecoreProject.PackageBuilder.exe");
				if (File.Exists(packageBuilderPath))
					File.Delete(packageBuilderPath);
			}
			catch (Exception)
			{
			}
		}

		private void InstallPackageBuilder()
		{
			try
			{
				var packageBuilderPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MSBuild"), @"SollaRo\SitecoreProject\v9.0"), "SollaRo.SitecoreProject.PackageBuilder.exe");
				// An existing copy is removed before the embedded resource is written in its
				// place.
				if (File.Exists(packageBuilderPath))
					File.Delete(packageBuilderPath);
				using (Stream asm = Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.SetupCustomActionsVS2017.Resources.SollaRo.SitecoreProject.PackageBuilder.exe"))
				using (var fl = File.Create(packageBuilderPath))
					asm.CopyTo(fl);
			}
			catch(Exception x)
			{
				MessageBox.Show(string.Format("Package builder install failed with {0}", x.Message), "TDS Installer", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Rethrowing after the message makes the install fail instead of carrying on
				// without the tool.
				throw;
			}
		}

		private void InstallLicense()
		{
			var productOwner = Context.Parameters["productowner"];
			var productKey = Context.Parameters["licensekey"];
			const string productName = "Sitecore Visual Studio Integration 2.0";
			if (productKey != null)
				productKey = productKey.Replace('–', '-').Trim();

			// If either value is missing, the whole step is skipped and the install goes on with
			// no licence stored.
			if ((!string.IsNullOrEmpty(productOwner)) && (!string.IsNullOrEmpty(productKey)))
			{
				// validate the key
				var licenseKey = new SyreVanLicense(productOwner, productKey);
				if (!Validator.IsValid(licenseKey, productName))
				{
					throw new HedgehogLicenseException("Invalid user key");
				}
				SyreVanLicenseProvider.AddLicense(productOwner, productKey, productName);
			}
		}

		private string FindVisualStudioDir()
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft");
			// Keys under Wow6432Node are searched first, and SOFTWARE\Microsoft is searched only
			// when none start with "VisualStudio_".
			var visualStudioKeys = (rk == null ? new string[0] : rk.GetSubKeyNames()).Where(rkName => rkName.StartsWith("VisualStudio_")).ToList();
			if (!visualStudioKeys.Any())
			{
				// look for a 32-bit installation
				if (rk != null) rk.Close();
				rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft");
				visualStudioKeys = rk.GetSubKeyNames().Where(rkName => rkName.StartsWith("VisualStudio_")).ToList();
			}
			using (rk)
			if (visualStudioKeys.Any())
			{
				foreach (var subKey in visualStudioKeys)
				{
					Trace.WriteLine("Custom Action::Install:: Found Key " + subKey);
					using (var cap = rk.OpenSubKey(subKey + "\\Capabilities"))
					{
					if (cap == null) continue;
					// Only the first key whose Capabilities report this exact application name is
					// used, and any others are skipped.
					if (cap.GetValue("ApplicationName") as string != "Microsoft Visual Studio 2017") continue;
					var appDesc = cap.GetValue("ApplicationDescription") as string;
					if (string.IsNullOrEmpty(appDesc)) continue;
					// format @%SystemRoot%\system32\shell32.dll,-24578

					appDesc = appDesc.Replace("@", "").Replace("\"", "");
					var comma = appDesc.IndexOf(",");
					if (comma != -1) appDesc = appDesc.Substring(0, comma);
					// Traced with the format above, "@%SystemRoot%\system32\shell32.dll,-24578"
					// loses the "@", is cut at the comma, and yields "%SystemRoot%\system32".
					return Path.GetDirectoryName(appDesc);
					}
				}
				Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
				// Reached when keys exist but none match. The exception reaches Install's catch
				// and becomes a message there.
				throw new HedgehogLicenseException("EnvironmentPath not found");
			}
			else
			{
				Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
				throw new HedgehogLicenseException("EnvironmentPath not found");
			}
		}

		private void InstallTDSVSIX()
		{
			// try using the .vsix launcher
			var launcherCommand = GetLauncherCommand();
			if (!string.IsNullOrEmpty(launcherCommand))
			{
				Trace.WriteLine("CustomAction::Install:: Found VSLauncher " + launcherCommand);
				Process p = null;
				try
				{
					p = Process.Start(new ProcessStartInfo
					{
						Arguments = "SollaRo.SitecoreProject.VSIP2017.vsix",
						FileName = launcherCommand,
						WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
					});
				}
				catch (Win32Exception x)
				{
					Trace.WriteLine("Custom Action::Install:: VSLauncher did not start: " + x.Message);
				}
				if (p != null)
				{
					p.WaitForExit();
					return;
				}
				// If the launcher could not be started, the code falls through to the
				// VsixInstaller path.
				Trace.WriteLine("Custom Action::Install:: Can't install VSIX.");
			}
			var vsRoot = FindVisualStudioDir();
			if (!string.IsNullOrEmpty(vsRoot))
			{
				Trace.WriteLine("CustomAction::Install:: Found VSRoot " + vsRoot);
				var p = Process.Start(new ProcessStartInfo
				{
					Arguments = "SollaRo.SitecoreProject.VSIP2017.vsix",
					FileName = Path.Combine(vsRoot, "VsixInstaller.exe"),
					WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
				});
				if (p != null)
				{
					p.WaitForExit();
					return;
				}
				Trace.WriteLine("Custom Action::Install:: Can't start visual studio.");
				throw new HedgehogLicenseException("Can't start visual studio");
			}
		}

		private string GetLauncherCommand()
		{
			var vsLauncher = Registry.ClassesRoot.OpenSubKey("VisualStudio.Launcher.Vsix\\Shell\\Open\\Command");
			if (vsLauncher == null) return null;
			var vsCommand = vsLauncher.GetValue("") as string;
			vsLauncher.Close();
			if (string.IsNullOrEmpty(vsCommand)) return null;
			// Strips the " \"%1\"" file placeholder, so only the launcher path from the registered
			// open command is kept.
			return vsCommand.Replace(" \"%1\"", "");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}
	}
}
