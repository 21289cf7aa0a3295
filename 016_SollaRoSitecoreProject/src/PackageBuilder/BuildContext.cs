using SollaRo.SitecoreProject.Tasks.Extensibility;
using Microsoft.Build.Evaluation;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.PackageBuilder
{
    class BuildContext
    {
        public string ProjectFilePath { get; set; }
        public string PackageOutputDirectory { get; set; }
        public string ConfigurationToBuild { get; set; }
        public string CompiledFiles { get; set; }

        public string ProjectFileFolder { get; set; }
        /// <summary>
        /// If True, .item files and content files aren't copied to the package. All included items are placed in the items.xml file
        /// </summary>
        public bool SeperateFilesAndItems { get; set; }
        public bool ExcludeCode { get; set; }
        public RecursiveDeployActions RecursiveDeployAction { get; set; }
        public Project TdsProject { get; set; }
        public string SitecoreAssemblyPath { get; set; }
        public bool Verbose { get; set; }
        /// <summary>
        /// XML or YML
        /// </summary>
        public string SerializationFormat { get; set; }
        /// <summary>
        /// Name for the package
        /// </summary>
        public string PackageName { get; set; }
        /// <summary>
        /// The author of the package 
        /// </summary>
        public string Author { get; set; }
        /// <summary>
        /// The publisher of the package 
        /// </summary>
        public string Publisher { get; set; }
        /// <summary>
        /// Version number of the package
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// An XML containing all of the items that were found to include in this build
        /// </summary>
        public XElement DeployedItemList { get; set; }
        /// <summary>
        /// The path to the temporary build folder
        /// </summary>
        public string PackageBuildTempFolder { get; set; }
        /// <summary>
        /// Content of an optional custom readme.txt file to include in the package
        /// </summary>
        public string Readme { get; set; }
        public bool AddDateTimeToPackageName { get; set; }
        public string PackageDateTimeFormat { get; set; }
        /// <summary>
        /// Other Tds projects that are included in the package
        /// </summary>
        public List<PackageBuilder.BundledProjectInfo> BundledProjects { get; set; }
        /// <summary>
        /// The solution directory, if any
        /// </summary>
        public string SolutionDir { get; set; }
        public string CullItemClass { get; set; }
        public string CullItemParameters { get; set; }
        public string CullItemsAssemblyPath { get; set; }
        public ICanIncludeItem CanIncludeItem { get; set; }
    }
}
