/*
 * Prefixes OutputPath onto a target path that starts with "..\" and leaves every other path
 * unchanged.
 */
#region Using directives

using System;

using System.Security.Cryptography;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;


#endregion


namespace SollaRo.SitecoreProject.Tasks
{
    public class BuildReplacementTargetPath : Task
    {
        [Required]
        public String TargetPath { get; set; }

        [Required]
        public String OutputPath { get; set; }

        [Output]
        public String BuiltTargetPath { get; set; }

        #region Task Methods

        public override bool Execute()
        {
            BuiltTargetPath = TargetPath;
            // For example, OutputPath "bin" with "..\lib\x.dll" gives "bin\..\lib\x.dll", while
            // "lib\x.dll" is returned unchanged.
            if (TargetPath.StartsWith(@"..\"))
            {
                BuiltTargetPath = this.OutputPath + @"\" + TargetPath;
            }

            return true;
        }

        #endregion
    }
}
