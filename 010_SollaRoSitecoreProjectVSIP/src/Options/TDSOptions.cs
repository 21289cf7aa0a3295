/*
 * Options page shown as a property grid of boolean settings. The Category attribute groups them
 * under "TDS" and "Code Generation", and DisplayName and Description label them. No property keeps
 * a field of its own: each getter and setter passes straight through to UserSettings.Default, so
 * the grid edits the live in-memory settings and other code reading UserSettings sees a change as
 * soon as it is set. SaveSettingsToStorage then writes them out.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Options
{
    [Guid("DCB94B6D-CB6E-48a8-A444-C3E0E1E3FA40")]
    public class TDSOptions : DialogPage
	{

	    [Category("TDS")]
	    [Description("Automatically check for updates at TDS startup.")]
	    [DisplayName("Check for Updates")]
		public bool CheckForUpdates
		{
			get { return UserSettings.Default.CheckForUpdates; }
			set { UserSettings.Default.CheckForUpdates = value; }
		}
		
		[Category("TDS")]
	    [Description("Automatically save project file after items are added/removed.")]
	    [DisplayName("Autosave project file")]
		public bool AutosaveProjectFile
		{
			get { return UserSettings.Default.AutosaveProjectFile; }
			set { UserSettings.Default.AutosaveProjectFile = value; }
		}

		[Category("TDS")]
		[Description("Load internal .item cache in background.")]
		[DisplayName("Background Cache Loading")]
		public bool BackgroundCacheLoading
		{
			get { return UserSettings.Default.BackgroundCacheLoading; }
			set { UserSettings.Default.BackgroundCacheLoading = value; }
		}

		[Category("TDS")]
		[Description("Automatically copy changed content files from the source web project.")]
		[DisplayName("Content File Sync")]
		public bool ContentFileSync
		{
			get { return UserSettings.Default.ContentFileSync; }
			set
			{
				// The setting is assigned only when the value differs, so an unchanged value never
				// reaches the UserSettings setter.
				if (UserSettings.Default.ContentFileSync != value)
				{
					UserSettings.Default.ContentFileSync = value;
				}
			}
		}

        [Category("Code Generation")]
        [Description("Automatically re-generate code for changed items at project load.")]
        [DisplayName("Autorun Code Generation")]
        public bool AutoRunCodeGeneration
        {
            get { return UserSettings.Default.AutoRunCodeGeneration; }
            set { UserSettings.Default.AutoRunCodeGeneration = value; }
        }

        [Category("Code Generation")]
        [Description("Automatically re-generate code when project items changes.")]
        [DisplayName("Run Code Generation for changes")]
        public bool RunCodeGenerationAfterChange
        {
            get { return UserSettings.Default.RunCodeGenerationAfterChange; }
            set { UserSettings.Default.RunCodeGenerationAfterChange = value; }
        }

	    /// <summary>
	    /// Backed by the UseOldDPM setting; this page only stores the value and applies nothing to
	    /// the running session.
	    /// </summary>
	    [Category("TDS")]
	    [Description("Uses the old Deployment Property Manager. You must restart Visual Studio for this option to take effect.")]
	    [DisplayName("Old Deployment Property Manager")]
	    public bool UseOldDMP
	    {
	        get { return UserSettings.Default.UseOldDPM; }
	        set { UserSettings.Default.UseOldDPM = value; }
	    }

        [Category("TDS")]
        [Description("Automatically sync changes to Sitecore into TDS project.")]
        [DisplayName("AutoSync changes in Sitecore")]
	    public bool AutoSyncEnabled
        {
            get { return UserSettings.Default.AutoSyncEnabled; }
            set { UserSettings.Default.AutoSyncEnabled = value; }
        }

	    [Category("TDS")]
	    [Description("Stops TDS from warning about GIT Merge setup")]
	    [DisplayName("Disable Git warnings")]
	    public bool DisableGitWarnings
	    {
	        get { return UserSettings.Default.DisableGitWarnings; }
	        set { UserSettings.Default.DisableGitWarnings = value; }
	    }

	    [Category("TDS")]
	    [Description("Speed up sync window by only checking for differences in the Sitecore Revision id")]
	    [DisplayName("Lightning Sync Mode")]
	    public bool LightningSyncMode
	    {
	        get { return UserSettings.Default.LightningSyncMode; }
	        set { UserSettings.Default.LightningSyncMode = value; }
	    }

	    [Category("TDS")]
	    [Description("Allow TDS to collect and anonymously report on feature usage")]
	    [DisplayName("Collect Usage Data")]
	    public bool CollectUsageData
	    {
	        get { return UserSettings.Default.CollectUsageData; }
	        set { UserSettings.Default.CollectUsageData = value; }
	    }


        /// <summary>
        /// Runs the base DialogPage save first and then UserSettings.Save, which writes out the
        /// values the property setters already changed in memory.
        /// </summary>
        public override void SaveSettingsToStorage()
		{
			base.SaveSettingsToStorage();
			UserSettings.Default.Save();
		}
	}
}
