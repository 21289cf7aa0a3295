using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LicenseInstaller;
using Tests.Support;
using Xunit;

namespace LicenseInstaller.Tests
{
    public class InstallLicenseTests
    {
        static readonly string ConfigPath = typeof(InstallLicense).Assembly.Location + ".cfg";

        /// <summary>
        /// Runs the form's message loop on an STA thread and calls <paramref name="act"/> once the
        /// form has been shown, then closes it.
        /// </summary>
        static void WithShownForm(Action<InstallLicense> act)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var form = new InstallLicense())
                    {
                        form.Shown += (s, e) => form.BeginInvoke(new MethodInvoker(() =>
                        {
                            try { act(form); }
                            catch (Exception x) { error = x; }
                            form.Close();
                        }));
                        Application.Run(form);
                    }
                }
                catch (Exception x)
                {
                    error = x;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "form did not close");
            if (error != null)
                throw new Exception("form failed", error);
        }

        [Theory]
        [InlineData("abcd-efgh-1234-pq", "Invalid License Key")]
        [InlineData("abcd-efgh", "Invalid user key.")]
        public void InstallRefusesKey(string key, string message)
        {
            using (var boxes = new MessageBoxCloser())
            {
                WithShownForm(form =>
                {
                    form.Controls["ProductOwner"].Text = "Some Owner";
                    form.Controls["LicenseKey"].Text = key;
                    ((Button)form.Controls["installKey"]).PerformClick();
                });
                Assert.Equal(new[] { message }, boxes.Texts);
            }
        }

        static void LoadKeyFile(InstallLicense form, string xml)
        {
            MethodInfo load = typeof(InstallLicense).GetMethod("LoadKeyFile", BindingFlags.NonPublic | BindingFlags.Instance);
            load.Invoke(form, new object[] { new MemoryStream(Encoding.UTF8.GetBytes(xml)) });
        }

        [Fact]
        public void LoadKeyFileFillsTheBoxes()
        {
            using (var boxes = new MessageBoxCloser())
            {
                string owner = null, key = null;
                WithShownForm(form =>
                {
                    LoadKeyFile(form, "<Key><ProductOwner>Some Owner</ProductOwner><LicenseKey>abcd-efgh-1234-pq</LicenseKey></Key>");
                    owner = form.Controls["ProductOwner"].Text;
                    key = form.Controls["LicenseKey"].Text;
                });
                Assert.Equal("Some Owner", owner);
                Assert.Equal("abcd-efgh-1234-pq", key);
                Assert.Empty(boxes.Texts);
            }
        }

        [Fact]
        public void KeyFileWithoutKeyIsReported()
        {
            using (var boxes = new MessageBoxCloser())
            {
                WithShownForm(form => LoadKeyFile(form, "<Key><ProductOwner>Some Owner</ProductOwner></Key>"));
                Assert.Equal(new[] { "Invalid key file" }, boxes.Texts);
            }
        }

        [Theory]
        [InlineData(null, "<Config />")]
        [InlineData("<Config><LastKeyFile>a.hhkey</LastKeyFile></Config>", "<Config><LastKeyFile>a.hhkey</LastKeyFile></Config>")]
        public void SettingsAreReadOnLoadAndWrittenOnClose(string before, string after)
        {
            try
            {
                File.Delete(ConfigPath);
                if (before != null)
                    File.WriteAllText(ConfigPath, before);
                WithShownForm(form => { });
                var saved = new System.Xml.XmlDocument();
                saved.Load(ConfigPath);
                Assert.Equal(after, saved.DocumentElement.OuterXml);
            }
            finally
            {
                File.Delete(ConfigPath);
            }
        }
    }
}
