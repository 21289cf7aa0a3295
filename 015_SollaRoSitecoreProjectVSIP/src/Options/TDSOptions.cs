/*
 * Options page shown as a property grid. Each public bool property passes straight through to a
 * flag in UserSettings.Default, and its attributes give the label, help text and group (TDS or
 * Code Generation). Reads and writes go to the in-memory settings object at once. Nothing reaches
 * storage until SaveSettingsToStorage runs, which calls the base save and then
 * UserSettings.Default.Save.
 */
namespace SollaRo.SitecoreProject.VSIP.Options
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;

    [Guid("DCB94B6D-CB6E-48a8-A444-C3E0E1E3FA40")]
    public class TDSOptions : DialogPage
    {
        #region Properties
        /// <summary>
        /// Like the properties below, the getter reads the live setting, so the grid shows whatever
        /// UserSettings holds when it is drawn.
        /// </summary>
        [DisplayName("Check for Updates")]
        [Description("Automatically check for updates at TDS startup.")]
        [Category("TDS")]
        public bool CheckForUpdates
        {
            get
            {
                return UserSettings.Default.CheckForUpdates;
            }
            set
            {
                UserSettings.Default.CheckForUpdates = value;
            }
        }

        /// <summary>
        /// The setter changes only the in-memory setting; the flag is written out when the page
        /// saves.
        /// </summary>
        [DisplayName("Autosave project file")]
        [Description("Automatically save project file after items are added/removed.")]
        [Category("TDS")]
        public bool AutosaveProjectFile
        {
            get
            {
                return UserSettings.Default.AutosaveProjectFile;
            }
            set
            {
                UserSettings.Default.AutosaveProjectFile = value;
            }
        }
        
        /// <summary>
        /// Backed by the BackgroundCacheLoading flag, with no check or side effect beyond storing
        /// the value.
        /// </summary>
        [DisplayName("Background Cache Loading")]
        [Description("Load internal .item cache in background.")]
        [Category("TDS")]
        public bool BackgroundCacheLoading
        {
            get
            {
                return UserSettings.Default.BackgroundCacheLoading;
            }
            set
            {
                UserSettings.Default.BackgroundCacheLoading = value;
            }
        }

        [DisplayName("Content File Sync")]
        [Description("Automatically copy changed content files from the source web project.")]
        [Category("TDS")]
        public bool ContentFileSync
        {
            get
            {
                return UserSettings.Default.ContentFileSync;
            }
            set
            {
                // Unlike the other setters, this one assigns only when the value differs, so
                // setting the current value leaves UserSettings untouched.
                if (UserSettings.Default.ContentFileSync != value)
                {
                    UserSettings.Default.ContentFileSync = value;
                }
            }
        }

        /// <summary>
        /// First of the two properties grouped under Code Generation; its flag is separate from
        /// RunCodeGenerationAfterChange, so the two can be set independently.
        /// </summary>
        [DisplayName("Autorun Code Generation")]
        [Description("Automatically re-generate code for changed items at project load.")]
        [Category("Code Generation")]
        public bool AutoRunCodeGeneration
        {
            get
            {
                return UserSettings.Default.AutoRunCodeGeneration;
            }
            set
            {
                UserSettings.Default.AutoRunCodeGeneration = value;
            }
        }

        /// <summary>
        /// Reads and writes RunCodeGenerationAfterChange directly, with no link to the
        /// AutoRunCodeGeneration flag above.
        /// </summary>
        [DisplayName("Run Code Generation for changes")]
        [Description("Automatically re-generate code when project items changes.")]
        [Category("Code Generation")]
        public bool RunCodeGenerationAfterChange
        {
            get
            {
                return UserSettings.Default.RunCodeGenerationAfterChange;
            }
            set
            {
                UserSettings.Default.RunCodeGenerationAfterChange = value;
            }
        }

        /// <summary>
        /// The property name differs from the UseOldDPM setting it reads and writes; the grid shows
        /// the DisplayName, not either name.
        /// </summary>
        [DisplayName("Old Deployment Property Manager")]
        [Description("Uses the old Deployment Property Manager. You must restart Visual Studio for this option to take effect.")]
        [Category("TDS")]
        public bool UseOldDMP
        {
            get
            {
                return UserSettings.Default.UseOldDPM;
            }
            set
            {
                UserSettings.Default.UseOldDPM = value;
            }
        }

        /// <summary>
        /// Maps one-to-one to AutoSyncEnabled in UserSettings.
        /// </summary>
        [DisplayName("AutoSync changes in Sitecore")]
        [Description("Automatically sync changes to Sitecore into TDS project.")]
        [Category("TDS")]
        public bool AutoSyncEnabled
        {
            get
            {
                return UserSettings.Default.AutoSyncEnabled;
            }
            set
            {
                UserSettings.Default.AutoSyncEnabled = value;
            }
        }

        /// <summary>
        /// Maps one-to-one to DisableGitWarnings; true turns the warnings off.
        /// </summary>
        [DisplayName("Disable Git warnings")]
        [Description("Stops TDS from warning about GIT Merge setup")]
        [Category("TDS")]
        public bool DisableGitWarnings
        {
            get
            {
                return UserSettings.Default.DisableGitWarnings;
            }
            set
            {
                UserSettings.Default.DisableGitWarnings = value;
            }
        }

        /// <summary>
        /// Stored as-is in LightningSyncMode; the setter does no validation.
        /// </summary>
        [DisplayName("Lightning Sync Mode")]
        [Description("Speed up sync window by only checking for differences in the Sitecore Revision id")]
        [Category("TDS")]
        public bool LightningSyncMode
        {
            get
            {
                return UserSettings.Default.LightningSyncMode;
            }
            set
            {
                UserSettings.Default.LightningSyncMode = value;
            }
        }

        /// <summary>
        /// Maps one-to-one to CollectUsageData, like the other flags on this page.
        /// </summary>
        [DisplayName("Collect Usage Data")]
		[Description("Allow TDS to collect and anonymously report on feature usage")]
		[Category("TDS")]
        public bool CollectUsageData
        {
            get
            {
                return UserSettings.Default.CollectUsageData;
            }
            set
            {
                UserSettings.Default.CollectUsageData = value;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The base call persists the page's property values through the DialogPage mechanism.
        /// Since every property is backed by UserSettings.Default, saving it afterwards stores the
        /// same flags in the settings object's own storage.
        /// </summary>
        public override void SaveSettingsToStorage()
        {
            base.SaveSettingsToStorage();
            
            UserSettings.Default.Save();
        }
        #endregion
    }
}
