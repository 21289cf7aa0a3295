using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace SetFileVersionNumber.Tests
{
    public class SetFileVersionNumberTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "sfv-" + Guid.NewGuid().ToString("N"));

        public SetFileVersionNumberTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void WritesOwnFileVersionIntoTargetsAndManifest()
        {
            XNamespace msbuild = "http://schemas.microsoft.com/developer/msbuild/2003";
            XNamespace vsx = "http://schemas.microsoft.com/developer/vsx-schema/2011";
            string targets = Path.Combine(_dir, "SollaRo.SitecoreProject.targets");
            string manifest = Path.Combine(_dir, "source.extension.vsixmanifest");
            new XElement(msbuild + "Project",
                new XElement(msbuild + "PropertyGroup", new XElement(msbuild + "TDSTargetVersionNumber", "0.0.0.0"))).Save(targets);
            new XElement(vsx + "PackageManifest", new XAttribute("Version", "2.0.0"),
                new XElement(vsx + "Metadata", new XElement(vsx + "Identity", new XAttribute("Id", "SollaRo.SitecoreProject"), new XAttribute("Version", "0.0.0.0")))).Save(manifest);

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SetFileVersionNumber.exe");
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + targets + "\" \"" + manifest + "\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }

            string version = FileVersionInfo.GetVersionInfo(exe).FileVersion;
            Assert.Equal("1.0.0.0", version);
            Assert.Equal(version, XDocument.Load(targets).Root.Element(msbuild + "PropertyGroup").Element(msbuild + "TDSTargetVersionNumber").Value);
            Assert.Equal(version, XDocument.Load(manifest).Root.Element(vsx + "Metadata").Element(vsx + "Identity").Attribute("Version").Value);
        }
    }
}
