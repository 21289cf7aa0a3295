/*
 * Runs as a custom action during product setup to register a license, place a package-building
 * executable and refresh the code editor. Install works in a fixed order: it stores the license,
 * extracts the executable from this assembly's embedded resources into a versioned folder under
 * Program Files, then runs the editor with its setup switch. Failures in the first two steps
 * propagate and abort the install. Editor failures are only reported. Uninstall deletes the
 * extracted executable from the same folder.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using SyreVan.Library.LicenseManager;
using Microsoft.Win32;

namespace SollaRo.SitecoreProject.SetupCustomActionsVS2012
{
    /// <summary>
    /// The RunInstaller attribute lets the install framework find and run this class as a custom
    /// action.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class InstallTDS : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components;

        public InstallTDS()
            : base()
        {
            InitializeComponent();
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // Base install runs first so the framework records its state before the custom steps
            // start.
            base.Install(stateSaver);
            this.InstallLicense();
            this.InstallPackageBuilder();
            // Only the editor step is guarded, so a missing editor still leaves a completed
            // install with build support.
            try
            {
                this.DevEnvSetup();
            }
            catch (Exception)
            {
                MessageBox.Show("Could not locate Visual Studo. TDS Visual Studio integration will be disabled.\nTDS Build functions will still be available.");
            }
        }
        protected override void OnAfterUninstall(IDictionary savedState)
        {
            this.UninstallPackageBuilder();
        }

        private void UninstallPackageBuilder()
        {
            try
            {
                // remove our files from the target directory.
                string targetDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"MSBuild\SollaRo\SitecoreProject\v9.0");
                // This path must match the one built in InstallPackageBuilder, or uninstall would
                // leave the copied executable behind.
                string targetFileName = Path.Combine(targetDir, @"SollaRo.SitecoreProject.PackageBuilder.exe");
                // A file that is absent or locked is ignored, so uninstall never fails on this
                // step.
                if (File.Exists(targetFileName))
                {
                    File.Delete(targetFileName);
                }
            }
            catch (Exception)
            {
                //Exception caught, since we cannot gurantee that the file exists, is in use or something like that.
            }
        }

        private void InstallPackageBuilder()
        {
            // copy the package builder.
            try
            {
                string targetDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"MSBuild\SollaRo\SitecoreProject\v9.0");
                string targetFileName = Path.Combine(targetDir, @"SollaRo.SitecoreProject.PackageBuilder.exe");
                // Any earlier copy is removed before the new one is written, so a reinstall
                // replaces it.
                if (File.Exists(targetFileName))
                {
                    File.Delete(targetFileName);
                }

                // The resource name must match the embedded resource exactly; if no match is
                // found, no stream is returned and CopyTo throws, which the catch below reports.
                using (Stream packageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"SollaRo.SitecoreProject.SetupCustomActionsVS2010.Resources.SollaRo.SitecoreProject.PackageBuilder.exe"))
                {
                    // The target folder is not created here; if it is missing, File.Create throws
                    // and the install stops.
                    using (FileStream targetFile = File.Create(targetFileName))
                    {
                        packageStream.CopyTo(targetFile);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Package builder install failed with {0}", e.Message), "TDS Installer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Rethrowing after the message makes the whole install fail rather than continue
                // without the builder.
                throw;
            }
        }

        private void InstallLicense()
        {
            // get property values
            string license = Context.Parameters["licensekey"];
            // Both values come from the installer context's parameters; if either is missing or
            // empty, no license is checked or stored and the install continues.
            string userName = Context.Parameters["productowner"];

            const string appId = "Sitecore Visual Studio Integration 2.0";

            // We will accept both a long and a hyphen both, just to be safe.
            if (license != null)
            {
                // An en dash typed or pasted into the key is changed to a plain hyphen and
                // surrounding spaces are trimmed before validation.
                license = license.Replace('–', '-').Trim();
            }

            // install license
            // validate license is good.
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(license))
            {
                SyreVanLicense hedgehogLicense = new SyreVanLicense(userName, license);
                // An invalid key throws, which stops Install before the package builder is copied.
                if (!Validator.IsValid(hedgehogLicense, appId))
                {
                    throw new HedgehogLicenseException("Invalid user key");
                }

                // The key is stored under the same application id it was validated against.
                SyreVanLicenseProvider.AddLicense(userName, license, appId);
            }
        }

        /// <summary>
        /// Every failure here throws, and Install turns it into a message instead of an aborted
        /// install.
        /// </summary>
        private void DevEnvSetup()
        {
            // set up visual studio.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\Setup\VS");
            if (key == null)
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\VisualStudio\\12.0\\Setup\\VS");

            if (key != null)
            {
                Trace.WriteLine("Custom Action::Install:: Found Key.");
                string exePath = key.GetValue("EnvironmentPath") as string;
                key.Close();
                if (!string.IsNullOrEmpty(exePath))
                {
                    // Process.Start can return null when no new process is started; that case is
                    // treated as a failure.
                    Process p = System.Diagnostics.Process.Start(exePath, "/setup");
                    if (p != null)
                    {
                        p.WaitForExit();
                    }
                    else
                    {
                        Trace.WriteLine("Custom Action::Install:: Can't start visual studio.");
                        throw new HedgehogLicenseException("Can't start visual studio");
                    }
                }
                else
                {
                    Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
                    throw new HedgehogLicenseException("EnvironmentPath not found");
                }
            }
            else
            {
                Trace.WriteLine("Custom Action::Install:: Registry Key Not Found.");
                throw new HedgehogLicenseException("Registry Key not found");

            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is always set by InitializeComponent in the constructor, and the null
            // check covers disposal before that has run.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for the designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
