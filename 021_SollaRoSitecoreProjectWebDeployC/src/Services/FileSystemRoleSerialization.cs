/*
 * Loads a serialized role by writing its text to the Sitecore file path for a role reference named
 * "role", creating the folder if missing, and then loading that file. Every call reuses the same
 * file.
 */
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using System.IO;
using Sitecore.Data.Serialization;
using Sitecore.Security.Serialization;

namespace SollaRo.SitecoreProject.WebDeployClient.Services
{
    internal class FileSystemRoleSerialization : IRoleSerialization
    {
        public void LoadRole(string roleText)
        {
            var path = PathUtils.GetFilePath(new RoleReference("role"));
            var folder = Path.GetDirectoryName(path);
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, roleText);

            Manager.LoadRole(path);
        }
        
    }
}
