using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.Options;
using SollaRo.SitecoreProject.VSIP.Options.Controls;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    public class OptionsPageTests
    {
        static OptionsPageTests()
        {
            new ScprojHost().Dispose();
        }

        /// <summary>Runs the test and puts back the saved user settings it changes (the settings file is per user).</summary>
        private static void KeepingSettings(Action test, params string[] names)
        {
            var saved = names.ToDictionary(n => n, n => UserSettings.Default[n]);
            try
            {
                test();
            }
            finally
            {
                foreach (var pair in saved)
                    UserSettings.Default[pair.Key] = pair.Value;
                UserSettings.Default.Save();
                ScprojHost.UseTestSettings();
            }
        }

        /// <summary>
        /// The page as Tools > Options holds it. DialogPage's constructor and its own load/save reach the VS shell's
        /// thread helper (WPF), which Mono has not: the page's object is made without it, with the control its
        /// constructor makes.
        /// </summary>
        private static T Create<T>(Control control = null) where T : DialogPage
        {
            var page = (T)FormatterServices.GetUninitializedObject(typeof(T));
            if (control != null)
                typeof(T).GetField("_control", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, control);
            return page;
        }

        private static void Activate(DialogPage page)
        {
            typeof(DialogPage).GetMethod("OnActivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { new CancelEventArgs() });
        }

        /// <summary>Saves the page; DialogPage's own part of the save (the VS settings store) needs the shell.</summary>
        private static void Save(DialogPage page)
        {
            try
            {
                page.SaveSettingsToStorage();
            }
            catch (NullReferenceException e) when (e.TargetSite.DeclaringType == typeof(DialogPage))
            {
            }
        }

        private static T Window<T>(DialogPage page)
        {
            return (T)typeof(DialogPage).GetProperty("Window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
        }

        /// <summary>"TDS Options/General": each flag set on the page is the user setting, saved with the page.</summary>
        [Fact]
        public void TdsOptionsWriteUserSettings()
        {
            KeepingSettings(() =>
            {
                var options = Create<TDSOptions>();
                options.AutoSyncEnabled = true;
                options.LightningSyncMode = true;
                options.ContentFileSync = false;
                options.CollectUsageData = false;
                UserSettings.Default.Save();

                UserSettings.Default.Reload();
                Assert.True(UserSettings.Default.AutoSyncEnabled);
                Assert.True(UserSettings.Default.LightningSyncMode);
                Assert.False(UserSettings.Default.ContentFileSync);
                Assert.False(Create<TDSOptions>().CollectUsageData);
            }, "AutoSyncEnabled", "LightningSyncMode", "ContentFileSync", "CollectUsageData");
        }

        /// <summary>
        /// "Sync Window": the ignored fields are shown from and saved to SyncFieldsToIgnore (comma separated, empty
        /// entries dropped), "Hide same fields" to HideSameFields; Reset puts back the default list.
        /// "Sync Window Languages" does the same for SyncLanguagesToIgnore.
        /// </summary>
        [Fact]
        public void SyncWindowOptionsWriteIgnoredFieldsAndLanguages()
        {
            KeepingSettings(() =>
            {
                UserSettings.Default.SyncFieldsToIgnore = "__Owner";
                var fields = Create<SyncWindowFieldOptions>(new SyncWindowFieldOptionsControl());
                Activate(fields);
                var control = Window<SyncWindowFieldOptionsControl>(fields);
                control.Reset.Click += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), fields, "Reset_Click");
                Assert.Equal(new[] { "__Owner" }, control.IgnoreFieldList.Strings);
                control.IgnoreFieldList.Strings = new[] { "__Sortorder", "", "__Revision" };
                control.HideSameFields.Checked = true;
                Save(fields);
                UserSettings.Default.Reload();
                Assert.Equal("__Sortorder,__Revision", UserSettings.Default.SyncFieldsToIgnore);
                Assert.True(UserSettings.Default.HideSameFields);

                control.Reset.PerformClick();
                Save(fields);
                Assert.Equal("__Created by,__Owner,__Revision,__Updated,__Updated by,__Created", UserSettings.Default.SyncFieldsToIgnore);

                var languages = Create<SyncWindowLanguageOptions>(new SyncWindowLanguageOptionsControl());
                Activate(languages);
                Window<SyncWindowLanguageOptionsControl>(languages).IgnoreLanguageList.Strings = new[] { "da", "de-DE" };
                Save(languages);
                UserSettings.Default.Reload();
                Assert.Equal("da,de-DE", UserSettings.Default.SyncLanguagesToIgnore);
            }, "SyncFieldsToIgnore", "HideSameFields", "SyncLanguagesToIgnore");
        }
    }
}
