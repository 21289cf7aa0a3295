using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using SollaRo.SitecoreProject.SetupCustomActionsVS2019;
using SyreVan.Library.LicenseManager;
using Tests.Support;
using Xunit;

namespace SetupCustomActions.Tests
{
    /// <summary>
    /// Program Files is "" under Mono, so the package builder goes to the relative folder
    /// MSBuild\SollaRo\SitecoreProject\v9.0 (one folder name on Linux): each test runs in a fresh
    /// temp directory holding that folder, as the setup would have laid it. MONO_IOMAP is cleared
    /// for this project (SetupCustomActions.runsettings). The registry lives in a temp folder too
    /// and holds no Visual Studio.
    /// </summary>
    public class InstallTDSTests : IDisposable
    {
        const string PackageBuilderResource = "SollaRo.SitecoreProject.SetupCustomActionsVS2019.Resources.SollaRo.SitecoreProject.PackageBuilder.exe";
        static readonly string PackageBuilder = Path.Combine(@"MSBuild\SollaRo\SitecoreProject\v9.0", "SollaRo.SitecoreProject.PackageBuilder.exe");

        readonly string _previousDirectory = Directory.GetCurrentDirectory();
        readonly string _dir = Path.Combine(Path.GetTempPath(), "sca-" + Guid.NewGuid().ToString("N"));

        static InstallTDSTests()
        {
            string registry = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Registry.LocalMachine.CreateSubKey("SOFTWARE").Close();
        }

        public InstallTDSTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, Path.GetDirectoryName(PackageBuilder)));
            Directory.SetCurrentDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousDirectory);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Sets the parameters as the setup passes them (Mono's command-line parsing keeps the
        /// leading '/' in the names, so they are set directly).
        /// </summary>
        static InstallTDS Installer(string productOwner = null, string licenseKey = null)
        {
            var context = new InstallContext();
            if (productOwner != null)
                context.Parameters["productowner"] = productOwner;
            if (licenseKey != null)
                context.Parameters["licensekey"] = licenseKey;
            return new InstallTDS { Context = context };
        }

        /// <summary>
        /// Mono's base Installer.Uninstall raises no events, so this calls OnAfterUninstall after it,
        /// as Mono's installutil does.
        /// </summary>
        static void Uninstall(InstallTDS installer, IDictionary savedState)
        {
            installer.Uninstall(savedState);
            typeof(Installer).GetMethod("OnAfterUninstall", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { savedState });
        }

        [Theory]
        [InlineData("abcd-efgh-1234-pq", "Invalid user key")]
        [InlineData("abcd\u2013efgh\u2013 1234\u2013pq ", "Invalid user key")]
        [InlineData("abcd-efgh", "Invalid user key.")]
        public void InstallRefusesKey(string key, string message)
        {
            using (var boxes = new MessageBoxCloser())
            using (InstallTDS installer = Installer("Some Owner", key))
            {
                var ex = Assert.Throws<HedgehogLicenseException>(() => installer.Install(new Hashtable()));
                Assert.Equal(message, ex.Message);
                Assert.Empty(boxes.Texts);
                Assert.False(File.Exists(PackageBuilder));
                Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SollaRo"));
            }
        }

        [Fact]
        public void InstallWithoutKeyCopiesPackageBuilderAndReportsMissingVisualStudio()
        {
            using (var boxes = new MessageBoxCloser())
            using (InstallTDS installer = Installer("Some Owner"))
            {
                if (typeof(InstallTDS).Assembly.GetManifestResourceNames().Contains(PackageBuilderResource))
                {
                    installer.Install(new Hashtable());
                    Assert.True(File.Exists(PackageBuilder));
                    Assert.Equal(new[] { "Could not locate Visual Studio. TDS Visual Studio integration will be disabled.\nTDS Build functions will still be available." }, boxes.Texts);
                }
                else
                {
                    // Until the package builder project builds, its exe is not embedded.
                    var ex = Assert.Throws<NullReferenceException>(() => installer.Install(new Hashtable()));
                    Assert.Equal(new[] { "Package builder install failed with " + ex.Message }, boxes.Texts);
                }
                Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SollaRo"));
            }
        }

        /// <summary>
        /// The .vsix launcher is registered but its program is gone: the extension is installed
        /// with the VsixInstaller of the Visual Studio found in the registry (here a script that
        /// logs its arguments).
        /// </summary>
        [Fact]
        public void InstallUsesVsixInstallerWhenTheLauncherDoesNotStart()
        {
            string ide = Path.Combine(_dir, "IDE");
            string log = Path.Combine(_dir, "vsixinstaller.log");
            Directory.CreateDirectory(ide);
            File.WriteAllText(Path.Combine(ide, "VsixInstaller.exe"), "#!/bin/sh\necho \"$*\" >> '" + log + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x '" + Path.Combine(ide, "VsixInstaller.exe") + "'").WaitForExit();
            using (var launcher = Registry.ClassesRoot.CreateSubKey(@"VisualStudio.Launcher.Vsix\Shell\Open\Command"))
                launcher.SetValue("", "\"" + Path.Combine(_dir, "VSLauncher.exe") + "\" \"%1\"");
            using (var capabilities = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio_16.0_1a2b3c4d\Capabilities"))
            {
                capabilities.SetValue("ApplicationName", "Microsoft Visual Studio 2019");
                capabilities.SetValue("ApplicationDescription", "@" + Path.Combine(ide, "devenv.exe") + ",-1004");
            }
            // Mono stores key names lower-cased and lists the folders it finds: this one lists the
            // name as Windows does (its subkeys are still opened through the lower-cased folder).
            string listedName = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine/software/microsoft/VisualStudio_16.0_1a2b3c4d");
            Directory.CreateDirectory(listedName);
            try
            {
                using (var boxes = new MessageBoxCloser())
                using (InstallTDS installer = Installer())
                {
                    installer.Install(new Hashtable());
                    Assert.Empty(boxes.Texts);
                    Assert.Equal("SollaRo.SitecoreProject.VSIP.vsix", File.ReadAllLines(log).Last());
                }
            }
            finally
            {
                Directory.Delete(listedName);
                Registry.ClassesRoot.DeleteSubKeyTree("VisualStudio.Launcher.Vsix");
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft");
            }
        }

        [Fact]
        public void UninstallRemovesPackageBuilder()
        {
            File.WriteAllText(PackageBuilder, "");
            using (var boxes = new MessageBoxCloser())
            using (InstallTDS installer = Installer())
            {
                Uninstall(installer, new Hashtable());
                Assert.False(File.Exists(PackageBuilder));
                Assert.Empty(boxes.Texts);
            }
        }
    }
}
