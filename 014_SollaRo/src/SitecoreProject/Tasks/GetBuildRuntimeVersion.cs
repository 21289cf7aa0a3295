/*
 * Reports two MSBuild output strings from one Execute call: the running common language runtime
 * version with its first character removed, and a four-part file version taken from
 * TdsClientFactory.GetExecutingVersionInfo; Execute always returns true.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;    //for RuntimeEnvironment
using Microsoft.Build.Utilities;		//for task
using Microsoft.Build.Framework;    //for ITaskItem

namespace SollaRo.SitecoreProject.Tasks
{
    public class GetBuildRuntimeVersion : Task
    {
        #region Properties
        private string frameworkVersion;
        private string tdsVersion;

        [Output]
        public string FrameworkVersion
        {
            get { return frameworkVersion; }
            set { frameworkVersion = value; }
        }
        [Output]
        public string TDSVersion
        {
            get { return tdsVersion; }
            set { tdsVersion = value; }
        }
        #endregion Properties

        public override bool Execute()
        {
            String clrVersionString = RuntimeEnvironment.GetSystemVersion();
            // The search is case-sensitive, so the lowercase 'v' in a value like "v4.0.30319"
            // gives -1; a miss, or a match at index 0, falls back to the full length.
            int endPosition = clrVersionString.IndexOf("V");
            if (endPosition < 1) endPosition = clrVersionString.Length;
            // For "v4.0.30319", endPosition is 10, so Substring(1, 9) yields "4.0.30319".
            frameworkVersion = clrVersionString.Substring(1, endPosition-1);
            FileVersionInfo tdsVersionInfo = TdsClientFactory.GetExecutingVersionInfo();
            // Joins major, minor, build and private parts with dots, e.g. 1.2.3.4.
            tdsVersion = string.Format("{0}.{1}.{2}.{3}",tdsVersionInfo.FileMajorPart, tdsVersionInfo.FileMinorPart, tdsVersionInfo.FileBuildPart, tdsVersionInfo.FilePrivatePart); 

            return true;
        }
    }
}
