/*
 * Swaps in freshly written config files that sit beside deployed ones. For each ConfigFile
 * element, the Path attribute is resolved against the site root. If that file exists, it looks for
 * a sibling named after it with an extra extension, not a backup and not ending in .config, and
 * written in the last 15 minutes. When one is found, the current file is moved to a timestamped
 * backup and the candidate is moved into its place. All files are handled inside one ShutdownGuard
 * scope.
 */
using System;
using System.ComponentModel;
using System.IO;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts;
using Sitecore.IO;
using Sitecore.Update.Installer.Installer.Utils;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn
{
    [Description("Replaces configuration files included in the package at deployment time. This changes the behavior of the Update Installation Wizard.\nA backup of the old configuration files is created if they are overwritten.")]
    public class ReplaceConfigFiles : IPostDeployAction
    {
        #region "IPostDeployAction Members"

        public void RunPostDeployAction(XDocument deployedItems, IPostDeployActionHost host, string parameter)
        {
            var configfiles = deployedItems.XPathSelectElements("/DeployedItems/ConfigFile");
            using (var guard = new ShutdownGuard())
            {
                foreach (var configFile in configfiles)
                {
                    this.CheckForUpdatedConfigFile(host, configFile.Attribute("Path").Value);
                }
            }
        }

        #endregion

        void CheckForUpdatedConfigFile(IPostDeployActionHost host, string path)
        {
            var configFileBasePath = Path.Combine(FileUtil.MapPath("~/"), path);
            if (File.Exists(configFileBasePath))
            {
                host.LogMessage("Found config file {0}", configFileBasePath);
                var updatedConfigFilePath = this.FindNewConfigFile(host, configFileBasePath);
                if (!string.IsNullOrEmpty(updatedConfigFilePath))
                {
                    // The suffix is ".backup" plus a local-time stamp of year through second, so
                    // two swaps within the same second reuse one name; deleting it first lets the
                    // move succeed.
                    var backupPath = configFileBasePath + string.Format(".backup{0:yyyyMMddHHmmss}", DateTime.Now);
                    if (File.Exists(backupPath))
                    {
                        File.Delete(backupPath);
                    }
                    host.LogMessage("Backing up config file {0} as {1}.", configFileBasePath, backupPath);
                    // The original must be moved away first, because File.Move fails when the
                    // destination already exists.
                    File.Move(configFileBasePath, backupPath);
                    host.LogMessage("Moving new config file {0} to {1}.", updatedConfigFilePath, configFileBasePath);
                    File.Move(updatedConfigFilePath, configFileBasePath);
                }
            }
        }

        private string FindNewConfigFile(IPostDeployActionHost host, string configFileBasePath)
        {
            // Lowercased, so earlier backups are excluded whatever their casing.
            var backupPrefix = Path.GetFileName(configFileBasePath).ToLower() + ".backup";
            var mostRecentDate = DateTime.MinValue;
            var bestFile = string.Empty;

            // The pattern is the config file's own name plus ".*". Candidates ending in .config
            // are skipped, which also keeps the live file itself out.
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(configFileBasePath), Path.GetFileName(configFileBasePath) + ".*"))
            {
                if (!Path.GetFileName(file).ToLower().StartsWith(backupPrefix) && !file.ToLower().EndsWith(".config"))
                {
                    var newDate = File.GetLastWriteTime(file);
                    // Only files written in the last 15 minutes count, and the newest wins; with
                    // none, the empty string makes the caller leave the file untouched.
                    if (newDate >= DateTime.Now.AddMinutes(-15) && newDate > mostRecentDate)
                    {
                        mostRecentDate = newDate;
                        bestFile = file;
                    }
                }
            }
            return bestFile;
        }
    }
}
