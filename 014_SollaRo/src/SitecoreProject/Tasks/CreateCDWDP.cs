/*
 * Removes .aspx and .ascx pages and every file under _options\ from an existing web-deploy zip. It
 * works in place and matches names case-insensitively. Directory entries are left in the archive.
 */
#region Using directives

using System;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using ICSharpCode.SharpZipLib.Zip;

#endregion

namespace SollaRo.SitecoreProject.Tasks
{
    public class CreateCDWDP : Task
    {
        [Required]
        public string WDPToUpdate { get; set; }

        #region Task Methods

        public override bool Execute()
        {
            using (ZipFile fileSource = new ZipFile(WDPToUpdate))
            {                
                fileSource.BeginUpdate();

                // Deletions are recorded in the open update session and applied at CommitUpdate,
                // so removing entries during this loop does not disturb the enumeration.
                foreach (ZipEntry entry in fileSource)
                {
                    string name = entry.Name;
                    if (name.EndsWith(".aspx", StringComparison.InvariantCultureIgnoreCase) ||
                        name.EndsWith(".ascx", StringComparison.InvariantCultureIgnoreCase) ||
                        name.StartsWith("_options\\", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A directory entry whose name matches is kept; only file entries are
                        // deleted.
                        if (entry.IsFile)
                        {
                            fileSource.Delete(entry);
                        }
                    }
                }
                
                fileSource.CommitUpdate();
            }

            return true;
        }

        #endregion
    }
}
