/*
 * Contract for writing parsed items and files into a package folder.
 */
using SollaRo.SitecoreCommon.Data.Items;
using System.Collections.Generic;
namespace SollaRo.SitecoreProject.Tasks.Contracts
{
    interface IPackageFolderBuilder
    {
        /// <summary>
        /// Takes the deployment option as a string, alongside a dictionary keyed by
        /// NameAndLanguage.
        /// </summary>
        void WriteItemToPackage(IItem parsedItem, string pathToItem, string deploymentOptionString, Dictionary<NameAndLanguage, string> deployAlwaysFieldDictionary);
        void WriteFilesToPackage(string pathToFolder);
    }
}
