/*
 * Declares the contract a package writer fulfils: add one parsed item along with its path, its
 * deployment option text and its always-deploy fields, then add the files found under a folder.
 */
using System.Collections.Generic;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Data.Serialization;

namespace SollaRo.SitecoreProject.Tasks.PackageWriting {
	internal interface PackageWriterBase {
		void WriteItemToPackage(IItem parsedItem, string pathToItem, string deploymentOptionString, Dictionary<NameAndLanguage, string> deployAlwaysFieldDictionary);
		void WriteFilesToPackage(string pathToFolder);
	}
}
