/*
 * Runs as a setup custom action that stores a validated licence key, writes an embedded
 * package-building program under Program Files and adds a Visual Studio extension on install, then
 * removes the extension and that program on uninstall. Install runs the licence step, then the
 * file copy, then the extension step. A failure in either of the first two propagates and fails
 * the install, while any failure in the extension step only shows a message. The extension is
 * added through the registered VSIX launcher command when one exists, and otherwise through
 * VsixInstaller.exe in the Visual Studio 2022 folder found from registry Capabilities entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyreVan.Library.LicenseManager;
using Microsoft.Win32;

namespace SollaRo.SitecoreProject.SetupCustomActions_64bit
{
	/// <summary>
	/// RunInstaller(true) lets installer tooling that scans this assembly discover and run the
	/// class.
	/// </summary>
	[RunInstaller(true)]
	public class InstallTDS : Installer
	{
		private IContainer components;

		public InstallTDS()
		{
			InitializeComponent();
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);

			// The licence is checked first, so an invalid key throws before any file is written or
			// the extension is touched.
			InstallLicense();
            InstallPackageBuilder();

		    // Only the extension step is guarded, so a machine without Visual Studio still keeps
		    // the licence and the package builder.
		    try
		    {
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
                // Exceptions here include the one FindVisualStudioDir throws when no 2022 entry
                // exists, so uninstall carries on without Visual Studio.
                UninstallTDSVSIX();
            }
		    catch (Exception)
		    {
		        // we'll ignore this; just means it couldn't find visual studio or couldn't uninstall
		    }
        }

        private void UninstallTDSVSIX()
        {
            var vsRoot = FindVisualStudioDir();
			if (!String.IsNullOrEmpty(vsRoot))
			{ 
                Trace.WriteLine("CustomAction::Install:: Found VSRoot " + vsRoot);
                var process = Process.Start(new ProcessStartInfo
                {
                    Arguments = "/uninstall:Sitecore.DeveloperCollection.TDS.VSIP.b10da1c5-7e4f-4d18-a342-7cdf5a6a4364",
                    FileName = Path.Combine(vsRoot, "VsixInstaller.exe"),
                    WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                });
			    // Process.Start can return null, and waiting keeps the rest of the uninstall from
			    // running until the extension installer has exited.
			    process?.WaitForExit();
            }
        }

        /// <summary>
        /// Runs after the base uninstall has completed; the path it deletes must match the one
        /// InstallPackageBuilder writes.
        /// </summary>
        protected override void OnAfterUninstall(IDictionary savedState)
        {
            UninstallPackageBuilder();
        }

        private void UninstallPackageBuilder()
        {
            try
            {
                var tdsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                    "MSBuild\\SollaRo\\SitecoreProject\\v9.0");
                var packageBuilderExePath =
                    Path.Combine(tdsFolder, "SollaRo.SitecoreProject.PackageBuilder.exe");

                if (File.Exists(packageBuilderExePath))
                {
                    File.Delete(packageBuilderExePath);
                }
            }
            catch (Exception)
            {
                // If this fails, it will get overwritten on next IP install anyway so we'll just quietly fail.
            }
        }

        private void InstallPackageBuilder()
        {
            try
            {
                var tdsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                    "MSBuild\\SollaRo\\SitecoreProject\\v9.0");
                var packageBuilderExePath =
                    Path.Combine(tdsFolder, "SollaRo.SitecoreProject.PackageBuilder.exe");

                if (File.Exists(packageBuilderExePath))
                {
                    // Remove any existing package builder, will replace with new version
                    File.Delete(packageBuilderExePath);
                }

                // If no embedded resource has exactly this name, the stream is null and the copy
                // throws, which the catch below reports.
                using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    "SollaRo.SitecoreProject.SetupCustomActions_64bit.Resources.SollaRo.SitecoreProject.PackageBuilder.exe"))
                using (var destStream = File.Create(packageBuilderExePath))
                {

                    resourceStream.CopyTo(destStream);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Package builder install failed with {0}", e.Message), "TDS Installer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Rethrowing after the message makes Install fail instead of carrying on without
                // the package builder.
                throw;
            }
        }

        private void InstallLicense()
		{
			// get the name and key from the installer "Context"
			string owner = Context.Parameters["productowner"];
			// Both values come from the installer context parameters; a missing entry gives null,
			// which the null-conditional cleanup below tolerates.
			string key = Context.Parameters["licensekey"];

			// our current license vesion in effect
			string appName = "Sitecore Visual Studio Integration 2.0";

			// sanitize the key, ensuring dashes are real 
			key = key?.Replace('–', '-').Trim();

			// After cleanup a pasted key such as " AB–12 " becomes "AB-12". If the owner or the
			// key is empty, the licence step is skipped and the install continues without storing
			// a key.
			if (!String.IsNullOrEmpty(owner) && !String.IsNullOrEmpty(key))
			{
				// Validate key first before saving it to the license store.
				SyreVanLicense license = new SyreVanLicense(owner, key);
				// Validation happens against the fixed application name, and the exception aborts
				// Install before the package builder is copied.
				if (!Validator.IsValid(license, appName))
				{
					throw new HedgehogLicenseException("Invalid user key");
				}

				// Key was valid, save to the license store
                SyreVanLicenseProvider.AddLicense(owner, key, appName);
			}
		}

		/// <summary>
		/// Tries to hunt down the VS installation directory by checking the registry.
		/// </summary>
		/// <returns>Path to directory containing Visual Studio executables</returns>
		private string FindVisualStudioDir()
		{
			// HKLM\SOFTWARE\Wow6432Node\Microsoft\VisualStudio_15.0_Config\Capabilities

            var machineKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft");
            // The Wow6432Node branch is searched first, and SOFTWARE\Microsoft is used only when
            // it holds no VisualStudio_ subkeys.
            var vsKeys = machineKey.GetSubKeyNames().Where(rkName => rkName.StartsWith("VisualStudio_")).ToList();

            if (!vsKeys.Any())
            {
                machineKey.Dispose();
                machineKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft");
                vsKeys = machineKey.GetSubKeyNames().Where(rkName => rkName.StartsWith("VisualStudio_")).ToList();

            }
            // Have to list for all, so can figure out which is 2022
			if (vsKeys.Any())
			{
				// The first key whose Capabilities ApplicationName starts with the 2022 product
				// name wins, and later keys are not examined.
				foreach (var key in vsKeys)
				{
					Trace.WriteLine("Custom Action::Install:: Found Key " + key);
					using (var regKey = machineKey.OpenSubKey(key + @"\Capabilities"))
					{

                    // Keys without a Capabilities subkey give null here and are skipped.
                    var appVersion = regKey?.GetValue("ApplicationName") as string;
                    // Now ensure we find a 2022
					if (appVersion != null && appVersion.StartsWith("Microsoft Visual Studio 2022"))
                    {
                        var applicationPath = regKey.GetValue(@"ApplicationDescription") as string;
                        //eg "@%ProgramFiles86%\Microsoft Visual Studio 10.0\Common7\IDE\devenv.exe,-101\"

                        if (!String.IsNullOrEmpty(applicationPath))
                        {
                            // For "@C:\VS\Common7\IDE\devenv.exe,-101" this strips the @ and
                            // quotes, cuts at the comma to "C:\VS\Common7\IDE\devenv.exe", and
                            // returns "C:\VS\Common7\IDE".
                            applicationPath = applicationPath.Replace("@", "").Replace("\"", "");
                            var commaIndex = applicationPath.IndexOf(",");

                            if (commaIndex != -1)
                            {
                                applicationPath = applicationPath.Substring(0, commaIndex);
                            }

                            machineKey.Dispose();
                            return Path.GetDirectoryName(applicationPath);
                        }

                    }
					}
				}

                Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
                machineKey.Dispose();

				// Reaching here means VisualStudio_ keys existed but none described a 2022
				// installation with a description path; both throw paths end in the callers' catch
				// blocks.
				throw new HedgehogLicenseException("EnvironmentPath not found");
			}

			Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
			machineKey.Dispose();

			throw new HedgehogLicenseException("EnvironmentPath not found");
		}

        /// <summary>
        /// Tries the registered launcher first, then falls back to VsixInstaller.exe, and each path
        /// returns as soon as a process starts.
        /// </summary>
        private void InstallTDSVSIX()
        {
			// see if we can get the vslauncher path and then use it to install the VSIX
            var launcherCommand = GetLauncherCommand();
			if (!String.IsNullOrEmpty(launcherCommand))
			{
				Trace.WriteLine("CustomAction::Install:: Found VSLauncher " + launcherCommand);
                Process process = null;
                try
                {
                    process = Process.Start(new ProcessStartInfo
                    {
                        Arguments = "SollaRo.SitecoreProject.VSIP.vsix",
                        FileName = launcherCommand,
                        WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                    });
                }
                catch (Win32Exception x)
                {
                    Trace.WriteLine("Custom Action::Install:: VSLauncher did not start: " + x.Message);
                }
                if (process != null)
                {
                    process.WaitForExit();
                    // Returning here keeps the fallback from starting a second install of the same
                    // package.
                    return;
                }
                else
                {
                    Trace.WriteLine("Custom Action::Install:: Can't install VSIX.");
                }
            }
            
			var vsRoot = FindVisualStudioDir();
			if (!String.IsNullOrEmpty(vsRoot))
			{ 
                Trace.WriteLine("CustomAction::Install:: Found VSRoot " + vsRoot);
                var process = Process.Start(new ProcessStartInfo
                {
                    Arguments = "SollaRo.SitecoreProject.VSIP.vsix",
                    FileName = Path.Combine(vsRoot, "VsixInstaller.exe"),
                    WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                });
                if (process != null)
			    {
			        process.WaitForExit();
			        return;
			    }
			
			    Trace.WriteLine("Custom Action::Install:: Can't start visual studio.");
			    // This exception reaches the catch in Install, which shows the Visual Studio
			    // message and lets the install finish.
			    throw new HedgehogLicenseException("Can't start visual studio");
            }
        }

        string GetLauncherCommand()
		{
			// Reads the open command of the .vsix file association, whose default value names the
			// launcher executable.
			var vsixLauncher = Registry.ClassesRoot.OpenSubKey(@"VisualStudio.Launcher.Vsix\Shell\Open\Command");

			// no vsixen?
			if (vsixLauncher == null)
			{
				return null;
			}

			string installedPath = vsixLauncher.GetValue("") as string;
			vsixLauncher.Close();

			if (String.IsNullOrEmpty(installedPath))
			{
				return null;
			}

			// A value such as C:\Tools\VSLauncher.exe "%1" becomes C:\Tools\VSLauncher.exe,
			// leaving only the program to start.
			return installedPath.Replace(" \"%1\"", "");
        }

        protected override void Dispose( bool disposing )
        {
            // Releases the container created in InitializeComponent only on an explicit dispose,
            // not from a finaliser.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates the container that Dispose later releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
