using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Licensing;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Tests
{
    public class LicenseCheckTests
    {
        static LicenseCheckTests()
        {
            // Mono keeps the registry in files: use a fresh one, before anything reads the registry.
            var registry = Path.Combine(Path.GetTempPath(), "vsip-tests-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        /// <summary>
        /// The package's start runs TDSLicenseSupport.ValidateTDSLicense(this, this) before it registers
        /// anything. With a licence entry in the registry (as the licence installer leaves it; the entry is
        /// not a valid key) and no activation stored, it asks the licence server, which refuses; the
        /// package is told no and the user is shown why.
        /// </summary>
        [Fact]
        public void PackageLicenceCheckIsRefused()
        {
            using (var product = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SollaRo\Sitecore Visual Studio Integration 2.0"))
            {
                product.SetValue("Key", "AAAA-BBB-CCC-DDDD");
                product.SetValue("Owner", "Test");
            }
            UserSettings.Default.UpgradeSettings = false;
            UserSettings.Default.DisableTelemetryPopup = true;
            var package = new SitecoreProjectPackage();

            var shown = new List<string>();
            bool valid;
            using (var closer = new Timer { Interval = 200 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        shown.Add(string.Join(" ", AllText(form)));
                        form.DialogResult = DialogResult.OK;
                    }
                };
                closer.Start();
                valid = TDSLicenseSupport.ValidateTDSLicense(package, package);
            }

            Assert.False(valid);
            Assert.Contains(shown, text => text.Contains(Resources.License_NoLicenseInfo));
            Assert.Equal(Resources.License_NoLicenseInfo, TDSLicenseInfoStore.GetLicenseInfo().LastMessageShown);
        }

        private static IEnumerable<string> AllText(Control control)
        {
            yield return control.Text;
            foreach (Control child in control.Controls)
            {
                foreach (var text in AllText(child))
                {
                    yield return text;
                }
            }
        }
    }
}
