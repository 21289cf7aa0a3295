/*
 * Runs as a setup custom action during install and uninstall. Install registers the licence from
 * the installer's parameters, writes the package builder executable from an embedded resource into
 * the MSBuild folder under Program Files, then removes the older extension and installs the
 * current one. Uninstall removes the extension, and OnAfterUninstall then deletes the package
 * builder. The install and removal steps for the extension rely on FindVisualStudioDir, which
 * throws when no matching Visual Studio is found; the callers' catch blocks treat that as the
 * editor being absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SyreVan.Library.LicenseManager;
using Microsoft.Win32;

namespace SollaRo.SitecoreProject.SetupCustomActionsVS2019
{
    /// <summary>
    /// RunInstaller(true) lets the install tooling find and create this class when it runs the
    /// assembly's custom actions.
    /// </summary>
    [RunInstaller(true)]
    public class InstallTDS : Installer
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;

        public InstallTDS()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Order matters: an invalid licence key throws before any file is written, and a failed
        /// package builder copy rethrows. Only the editor steps are wrapped, so a missing Visual
        /// Studio shows a warning and the install still succeeds.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            this.InstallLicense();
            this.InstallPackageBuilder();
            try
            {
                this.UninstallOldTDS();
                this.InstallTDSVSIX();
            }
            catch (Exception)
            {
                MessageBox.Show(
                    "Could not locate Visual Studio. TDS Visual Studio integration will be disabled.\nTDS Build functions will still be available."
                );
            }
        }

        /// <summary>
        /// Quietly removes the extension registered under the older identifier, so the install that
        /// follows does not sit beside it.
        /// </summary>
        private void UninstallOldTDS()
        {
            var visualStudioDir = this.FindVisualStudioDir();
            if (!string.IsNullOrEmpty(visualStudioDir))
            {
                Trace.WriteLine("CustomAction::Install:: Found VSRoot " + visualStudioDir);
                var loaderProcess = Process.Start(new ProcessStartInfo
                {
                    Arguments = "/uninstall:SollaRo.TeamDevelopmentForSitecore-19.13e38988-d2fc-45c9-9706-6407149984a5 /quiet",
                    FileName = Path.Combine(visualStudioDir, "VsixInstaller.exe")
                    , WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                });

                // Waiting here lets the removal finish before InstallTDSVSIX starts its own
                // installer process.
                loaderProcess?.WaitForExit();
            }
        }

        /// <summary>
        /// Every exception from removing the extension is swallowed, so a missing Visual Studio
        /// never blocks uninstall.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            try
            {
                this.UninstallTDSVSIX();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses a different extension identifier from UninstallOldTDS and passes no /quiet switch.
        /// </summary>
        private void UninstallTDSVSIX()
        {
            var visualStudioDir = this.FindVisualStudioDir();
            if (!string.IsNullOrEmpty(visualStudioDir))
            {
                Trace.WriteLine("CustomAction::Install:: Found VSRoot " + visualStudioDir);
                var loaderProcess = Process.Start(new ProcessStartInfo
                {
                    Arguments = "/uninstall:SollaRo.TeamDevelopmentForSitecore.13e38988-d2fc-45c9-9706-6407149984a5",
                    FileName = Path.Combine(visualStudioDir, "VsixInstaller.exe")
                    , WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                });

                loaderProcess?.WaitForExit();
            }
        }

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            this.UninstallPackageBuilder();
        }

        /// <summary>
        /// Errors are ignored, so a locked or already missing file does not stop uninstall.
        /// </summary>
        private void UninstallPackageBuilder()
        {
            try
            {
                string target = Path.Combine(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        @"MSBuild\SollaRo\SitecoreProject\v9.0"),
                    "SollaRo.SitecoreProject.PackageBuilder.exe");
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// With Program Files at C:\Program Files, the target is C:\Program
        /// Files\MSBuild\SollaRo\SitecoreProject\v9.0\SollaRo.SitecoreProject.PackageBuilder.exe.
        /// File.Create needs that folder to exist already; otherwise its exception goes to the
        /// catch below.
        /// </summary>
        private void InstallPackageBuilder()
        {
            try
            {
                var target = Path.Combine(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        @"MSBuild\SollaRo\SitecoreProject\v9.0"),
                    "SollaRo.SitecoreProject.PackageBuilder.exe");
                if (File.Exists(target))
                {
                    File.Delete(target);
                }

                // The resource name is the assembly's default namespace, then the Resources
                // folder, then the file name. If no resource has that name, the stream is null and
                // CopyTo throws into the catch.
                using (Stream stream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream(
                        "SollaRo.SitecoreProject.SetupCustomActionsVS2019.Resources.SollaRo.SitecoreProject.PackageBuilder.exe"))
                using (var toFile = File.Create(target))
                {
                    stream.CopyTo(toFile);
                }
            }
            catch (Exception x)
            {
                // Tells the user why it failed, then rethrows so the installer reports the failure
                // of Install.
                System.Windows.Forms.MessageBox.Show(
                    $"Package builder install failed with {x.Message}", "TDS Installer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
        }

        /// <summary>
        /// Both values come from the installer context's parameters. If either one is missing or
        /// empty, nothing is registered and no error is raised.
        /// </summary>
        private void InstallLicense()
        {
            var license = this.Context.Parameters["productowner"];
            var licenseKey = this.Context.Parameters["licensekey"];
            const string product = "Sitecore Visual Studio Integration 2.0";
            // An en dash in the key becomes a hyphen, and spaces around it are trimmed. For
            // example, "AB12–CD34 " becomes "AB12-CD34". A null key stays null.
            licenseKey = licenseKey?.Replace('–', '-').Trim(); // for some reason some dashes are coming thru as (-) ?          
            if (!string.IsNullOrEmpty(license) && !string.IsNullOrEmpty(licenseKey))
            {
                if (!Validator.IsValid(new SyreVanLicense(license, licenseKey), product))
                {
                    throw new HedgehogLicenseException("Invalid user key");
                }

                SyreVanLicenseProvider.AddLicense(license, licenseKey, product);
            }
        }

        /// <summary>
        /// Looks first under the 32-bit registry node and falls back to the native node only when
        /// no VisualStudio_ subkeys exist there. The first subkey whose Capabilities
        /// ApplicationName names Visual Studio 2019 or 2017 wins.
        /// </summary>
        private string FindVisualStudioDir()
        {
            var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft");
            var visualStudioKeys = key == null
                ? new List<string>()
                : key.GetSubKeyNames()
                    .Where(rkName => rkName.StartsWith("VisualStudio_"))
                    .ToList();
            if (!visualStudioKeys.Any())
            {
                // key is reassigned so that the subkeys opened below come from the same root as
                // the name list.
                key?.Close();
                key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft");
                visualStudioKeys =
                    key.GetSubKeyNames()
                        .Where(rkName => rkName.StartsWith("VisualStudio_"))
                        .ToList();
            }

            using (key)
            if (visualStudioKeys.Any())
            {
                foreach (var subKey in visualStudioKeys)
                {
                    Trace.WriteLine("Custom Action::Install:: Found Key " + subKey);
                    using (var visualStudioKey = key.OpenSubKey(subKey + "\\Capabilities"))
                    if (visualStudioKey != null)
                    {
                        var appName = visualStudioKey.GetValue("ApplicationName") as string;
                        if (appName == "Microsoft Visual Studio 2019" || appName == "Microsoft Visual Studio 2017")
                        {
                            var EnvironmentPath = visualStudioKey.GetValue("ApplicationDescription") as string;
                            if (!string.IsNullOrEmpty(EnvironmentPath))
                            {
                                // Worked example: @"C:\VS\Common7\IDE\devenv.exe",-1004 loses the
                                // @ and the quotes, is cut at the comma to
                                // C:\VS\Common7\IDE\devenv.exe, and the method returns
                                // C:\VS\Common7\IDE. That is the folder where callers expect
                                // VsixInstaller.exe.
                                EnvironmentPath = EnvironmentPath.Replace("@", "").Replace("\"", "");
                                int commaIndex = EnvironmentPath.IndexOf(",");
                                if (commaIndex != -1)
                                {
                                    EnvironmentPath = EnvironmentPath.Substring(0, commaIndex);
                                }

                                return Path.GetDirectoryName(EnvironmentPath);
                            }
                        }
                    }
                }

                // Both failure paths throw instead of returning null, so callers learn through the
                // exception that Visual Studio is absent.
                Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
                throw new HedgehogLicenseException("EnvironmentPath not found");
            }

            Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
            throw new HedgehogLicenseException("EnvironmentPath not found");
        }

        /// <summary>
        /// Prefers the shell command registered for opening .vsix files. If there is no such
        /// command, or the process does not start, it falls back to VsixInstaller.exe in the Visual
        /// Studio folder.
        /// </summary>
        private void InstallTDSVSIX()
        {
            var vsIdeLauncherCommand = this.GetLauncherCommand();
            if (!string.IsNullOrEmpty(vsIdeLauncherCommand))
            {
                Trace.WriteLine("CustomAction::Install:: Found VSLauncher " + vsIdeLauncherCommand);
                // The .vsix is named relative to the working directory, so it must sit next to
                // this assembly.
                Process loaderProcess = null;
                try
                {
                    loaderProcess = Process.Start(new ProcessStartInfo
                    {
                        Arguments = "SollaRo.SitecoreProject.VSIP.vsix",
                        FileName = vsIdeLauncherCommand
                        , WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                    });
                }
                catch (Win32Exception x)
                {
                    Trace.WriteLine("Custom Action::Install:: VSLauncher did not start: " + x.Message);
                }

                // Process.Start can return null when no new process is started; in that case
                // execution falls through to the VsixInstaller route.
                if (loaderProcess != null)
                {
                    loaderProcess.WaitForExit();
                    return;
                }

                Trace.WriteLine("Custom Action::Install:: Can't install VSIX.");
            }

            var visualStudioDir = this.FindVisualStudioDir();
            if (!string.IsNullOrEmpty(visualStudioDir))
            {
                Trace.WriteLine("CustomAction::Install:: Found VSRoot " + visualStudioDir);
                var loaderProcess = Process.Start(new ProcessStartInfo
                {
                    Arguments = "SollaRo.SitecoreProject.VSIP.vsix",
                    FileName = Path.Combine(visualStudioDir, "VsixInstaller.exe")
                    , WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                });

                if (loaderProcess != null)
                {
                    loaderProcess.WaitForExit();
                    return;
                }

                Trace.WriteLine("Custom Action::Install:: Can't start visual studio.");
                // This exception reaches the catch in Install, which shows the warning that Visual
                // Studio integration is disabled.
                throw new HedgehogLicenseException("Can't start visual studio");
            }
        }

        /// <summary>
        /// Reads the default value of the .vsix open command. For example, "X\VSLauncher.exe" "%1"
        /// becomes "X\VSLauncher.exe", with its quotes left in place. Only the exact text space,
        /// quote, %1, quote is removed.
        /// </summary>
        private string GetLauncherCommand()
        {
            var launcherCommandKey = Registry.ClassesRoot
                .OpenSubKey("VisualStudio.Launcher.Vsix\\Shell\\Open\\Command");
            if (launcherCommandKey == null)
                return null;

            var launcherCommand = launcherCommandKey.GetValue("") as string;
            launcherCommandKey.Close();
            if (string.IsNullOrEmpty(launcherCommand))
                return null;

            return launcherCommand.Replace(" \"%1\"", "");
        }

        /// <summary>
        /// Releases the component container as well as the base installer's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
