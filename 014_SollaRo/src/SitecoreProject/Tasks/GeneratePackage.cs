/*
 * Holds the MSBuild inputs for building a deployment package, along with two helpers. One sets or
 * adds a child element directly under an XML document's root. The other finds the package
 * specification file that ships beside the task assembly.
 */
namespace SollaRo.SitecoreProject.Tasks
{
    #region

    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;

    using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
    using SollaRo.SitecoreProject.VSIP.Utils;

    using ICSharpCode.SharpZipLib.Tar;

    using Microsoft.Build.Evaluation;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;

    #endregion

    public partial class GeneratePackage : Task
    {
        /// <summary>
        /// The file name GetPackageSpecPath looks for next to the task assembly.
        /// </summary>
        internal const String PackageSpecFileName = "GeneratePackage.upspec";

        /// <summary>
        /// MSBuild reports an error and does not run the task when a Required property is not set.
        /// </summary>
        [Required]
        public String ProjectFilePath { get; set; }

        [Required]
        public String PackageOutputDirectory { get; set; }

        [Required]
        public String ConfigurationToBuild { get; set; }

        public String CompiledFiles { get; set; }

        public String PackageName { get; set; }

        public String Author { get; set; }

        public String Publisher { get; set; }

        public String Version { get; set; }

        public String SolutionDir { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Verbose.
        /// </summary>
        public bool Verbose { get; set; }

        public bool SeperateFilesAndItems { get; set; }

        public bool ExcludeCode { get; set; }

        public bool AddDateTimeToPackageName { get; set; }

        public String PackageDateTimeFormat { get; set; }

        public String RecursiveDeployAction { get; set; }

        public String SitecoreAssemblyPath { get; set; }

        public String PackageReadme { get; set; }

        public String CullItemClass { get; set; }

        public String CullItemParameters { get; set; }

        public String SerializationFormat { get; set; }

        // Update values in xml with given value and name
        private void AddOrUpdateElement(XDocument doc, string elementValue, string elementName)
        {
            // Only direct children of the root are searched; when several share the name, the
            // first one is updated.
            XElement element = doc.Root.Element(elementName);
            if (element == null)
            {
                // A new element holding a null value is created empty, the same result the update
                // branch gives for null.
                doc.Root.Add(new XElement(elementName, elementValue));
            }
            else
            {
                element.Value = elementValue ?? string.Empty;
            }
        }

        private string GetPackageSpecPath()
        {
            // Tries the directory of the loaded assembly's Location first.
            string specPath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GeneratePackage.PackageSpecFileName);
            if (!File.Exists(specPath))
            {
                // Falls back to the directory of CodeBase, which is a URI. The "file:\" prefix is
                // cut off so the rest reads as a local path. This fallback path is returned
                // without checking that it exists.
                specPath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase), GeneratePackage.PackageSpecFileName);
                const string prefix = "file:\\";
                if (specPath.StartsWith(prefix))
                {
                    specPath = specPath.Substring(prefix.Length);
                }
            }

            return specPath;
        }
    }
}
