/*
 * Generates a NuGet .nuspec file and a companion package.xsml item manifest from MSBuild inputs.
 * Execute writes the metadata block first and returns false before anything is saved if the
 * dependency list is malformed. It then fills a single files element: BuildFileList creates it,
 * and the two later steps append to it, so that call order must hold. BuildFileList also builds
 * the manifest in memory, and BuildCustomSystemFiles saves it beside the nuspec and lists it as a
 * package file. Items excluded for the active configuration appear in neither output.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Utils;

#endregion


namespace SollaRo.SitecoreProject.Tasks
{
    public class BuildNuSpecFile : Task
    {
        /// <summary>
        /// Every nuspec element is qualified with this namespace, while the manifest elements
        /// written to package.xsml stay unqualified.
        /// </summary>
        internal static XNamespace NuSpecNamespace = "http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd";

        #region Public Properties

        /// <summary>
        /// Path where the nuspec is saved; its directory also receives package.xsml.
        /// </summary>
        [Required]
        public String NuSpecFile { get; set; }

        [Required]
        public String ConfigurationToBuild { get; set; }

        [Required]
        public String Title { get; set; }

        [Required]
        public String Version { get; set; }

        [Required]
        public String Authors { get; set; }

        [Required]
        public String Description { get; set; }

        public String Summary { get; set; }

        public String PackageId { get; set; }

        public String Owners { get; set; }

        public String Copyright { get; set; }

        public String LicenseUrl { get; set; }

        public String IconUrl { get; set; }

        public String ProjectUrl { get; set; }

        public String Tags { get; set; }

        public String ReleaseNotes { get; set; }

        public String Language { get; set; }

        public Boolean RequireLicenseAcceptance { get; set; }

        /// <summary>
        /// Pipe-separated entries of the form id,version; for example "A,1.0|B,2.0" yields two
        /// dependency elements, and empty entries between pipes are skipped.
        /// </summary>
        public String Dependencies { get; set; }

        /// <summary>
        /// These items are filtered by their Configurations metadata, retargeted by ChangeName, and
        /// recorded both in the files list and in package.xsml.
        /// </summary>
        [Required]
        public ITaskItem[] Items { get; set; }

        /// <summary>
        /// Roles are copied under content\ as they are, with no filtering, no renaming and no
        /// manifest entry.
        /// </summary>
        [Required]
        public ITaskItem[] Roles { get; set; }

        [Required]
        public String ProjectPath { get; set; }

        #endregion

        public override bool Execute()
        {
            XDocument doc = CreateDocument();
            // Holds the item manifest, which BuildFileList fills and BuildCustomSystemFiles saves.
            XDocument libDoc = new XDocument();
            XElement root = doc.Elements().First();

            // The only false result comes from a malformed Dependencies entry, and no file has
            // been written at that point.
            if (!BuildMetaData(root))
            {
                return false;
            }
            BuildFileList(root, libDoc);
            BuildStandardSystemFiles(root);
            BuildCustomSystemFiles(root, libDoc);

            // By this point package.xsml is already on disk, so the file entry that refers to it
            // resolves.
            doc.Save(NuSpecFile);
            return true;
        }

        private void BuildStandardSystemFiles(XElement root)
        {
            // BuildFileList always adds the files element before this runs, so the fallback only
            // takes effect if the call order changes.
            XElement elemRoot = root.Element(NuSpecNamespace + "files");
            if (elemRoot == null)
            {
                elemRoot = new XElement(NuSpecNamespace + "files");
                root.Add(elemRoot);
            }

            foreach (ITaskItem item in this.Roles)
            {
                XElement elemFile = new XElement(NuSpecNamespace + "file");
                // The source is an absolute path under ProjectPath, and the target mirrors the
                // item spec below content\.
                elemFile.Add(new XAttribute("src", Path.Combine(this.ProjectPath, item.ItemSpec)));
                elemFile.Add(new XAttribute("target", @"content\" + item.ItemSpec));

                elemRoot.Add(elemFile);
            }
        }

        private bool CreateDependencies(XElement root)
        {
            if (!String.IsNullOrEmpty(Dependencies))
            {
                XElement metadataNode = new XElement(NuSpecNamespace + "dependencies");
                root.Add(metadataNode);

                string[] dependencies = Dependencies.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String dependency in dependencies)
                {
                    // Each entry must contain exactly one comma; any other count logs an error and
                    // fails the whole task.
                    string[] detail = dependency.Split(new Char[] { ',' });
                    if (detail.Length != 2)
                    {
                        this.Log.LogError("Wrong dependency format.");
                        return false;
                    }

                    XElement node = new XElement(NuSpecNamespace + "dependency");
                    node.Add(new XAttribute("id", detail[0]));
                    node.Add(new XAttribute("version", detail[1]));
                    metadataNode.Add(node);
                }
            }
            return true;
        }

        private void BuildCustomSystemFiles(XElement root, XDocument doc)
        {
            // Saved next to the nuspec, because the src "package.xsml" below is resolved relative
            // to the nuspec's folder when it is packed.
            doc.Save(Path.Combine(Path.GetDirectoryName(this.NuSpecFile), "package.xsml"));

            XElement elemFile = new XElement(NuSpecNamespace + "file");
            elemFile.Add(new XAttribute("src", "package.xsml"));
            elemFile.Add(new XAttribute("target", @"sitecore\package.xsml"));

            // Appended after the Roles entries, inside the files element that BuildFileList
            // created.
            root.Element(NuSpecNamespace + "files").Add(elemFile);
        }

        private void BuildFileList(XElement root, XDocument doc)
        {
            var packageDoc = new XElement("packageFile");
            doc.Add(packageDoc);

            var xefileChild = new XElement(NuSpecNamespace + "files");
            root.Add(xefileChild);

            // Stack of (original folder prefix, renamed folder prefix) pairs, pushed by items that
            // carry ChangeName, so that paths beneath them follow the rename.
            var folders = new Stack<Tuple<string, string>>();

            // Sorting puts a renamed item before the paths under its folder, for example
            // "a\b.item" before "a\b\d.item", and the prefix stack depends on that order.
            var sorted = this.Items.OrderBy(o=>o.ItemSpec);

            foreach (var item in sorted)
            {
                var depOptions = new ItemDeploymentOptions();
                Enum.TryParse<ItemDeploymentOptions>(item.GetMetadata("DeploymentOptions"), out depOptions);

                // Configurations lists the configurations to exclude. With "Debug|Release" and
                // ConfigurationToBuild "Release" the item is skipped, while a missing value (an
                // empty string) includes it.
                var tags = item.GetMetadata(PackageMetadataNames.Configurations);
                if (tags == null ||                     
                    !tags.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Contains(this.ConfigurationToBuild))
                {

                    var xefileItem = new XElement(NuSpecNamespace + "file");

                    var targetFolder = item.ItemSpec;

                    // Pops prefixes until one matches, and because the input is sorted a popped
                    // subtree never returns. With the pair ("a\b\", "a\c\") on top, "a\b\d.item"
                    // becomes "a\c\d.item".
                    while (folders.Any())
                    {
                        var lookup = folders.Peek().Item1;
                        if (targetFolder.StartsWith(lookup))
                        {
                            targetFolder = folders.Peek().Item2 + targetFolder.Substring(lookup.Length);
                            break;
                        }
                        folders.Pop();
                    }

                    var changeName = item.GetMetadata("ChangeName");
                    // For "a\b.item" with ChangeName "c": dir is "a", filename is "b" and ext is
                    // ".item". The pair ("a\b\", "a\c\") is pushed and the target becomes
                    // "a\c.item". The directory comes from the already remapped target, while the
                    // pushed original prefix comes from the item's own spec.
                    if (!String.IsNullOrEmpty(changeName))
                    {
                        var ext = Path.GetExtension(targetFolder);
                        var dir = Path.GetDirectoryName(targetFolder);
                        var filename = Path.GetFileNameWithoutExtension(targetFolder);

                        targetFolder = Path.Combine(dir, changeName);

                        folders.Push(new Tuple<string, string>(Path.Combine(Path.GetDirectoryName(item.ItemSpec), filename) + "\\", targetFolder + "\\"));

                        targetFolder += ext;
                    }
                    // Only the target uses the renamed path; the source always points at the
                    // original item spec.
                    xefileItem.Add(new XAttribute("src", Path.Combine(this.ProjectPath, item.ItemSpec)));
                    xefileItem.Add(new XAttribute("target", @"content\" + targetFolder));
                    xefileChild.Add(xefileItem);

                    // Each manifest entry keeps the original item spec and copies its metadata
                    // verbatim, so missing metadata produces empty attributes.
                    var elemData = new XElement("item", item.ItemSpec);
                    elemData.Add(new XAttribute("DeploymentOptions", item.GetMetadata("DeploymentOptions")));
                    elemData.Add(new XAttribute("OmitChildren", item.GetMetadata("OmitChildren")));
                    elemData.Add(new XAttribute("IncludeDependencies", item.GetMetadata("IncludeDependencies")));
                    elemData.Add(new XAttribute("PreAction", item.GetMetadata("PreAction")));
                    elemData.Add(new XAttribute("PostAction", item.GetMetadata("PostAction")));
                    elemData.Add(new XAttribute("AdditionalGuidsToCache", item.GetMetadata("AdditionalGuidsToCache")));
                    packageDoc.Add(elemData);
                }
                else
                {
                    Log.LogMessage("Skipping File - NOT part of Configuration:{0}", item.ItemSpec);
                }
            }
        }

        /// <summary>
        /// Create an XML document.
        /// </summary>
        private XDocument CreateDocument()
        {
            var doc = new XDocument();
            XElement root = new XElement(NuSpecNamespace + "package");

            doc.Add(root);

            return doc;
        }

        private bool BuildMetaData(XElement root)
        {
            var metadataNode = new XElement(NuSpecNamespace + "metadata");
            root.Add(metadataNode);

            CreateMetadataNode(metadataNode, NuSpecNamespace + "id", PackageId);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "version", this.Version);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "title", this.Title);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "authors", this.Authors);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "owners", this.Owners);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "description", this.Description);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "releaseNotes", this.ReleaseNotes);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "summary", this.Summary);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "language", this.Language);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "projectUrl", this.ProjectUrl);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "iconUrl", this.IconUrl);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "licenseUrl", this.LicenseUrl);
            CreateMetadataNode(metadataNode, NuSpecNamespace + "copyright", this.Copyright);
            // Always emitted, because the lowered text "true" or "false" is never empty;
            // Boolean.ToString gives "True" or "False".
            CreateMetadataNode(metadataNode, NuSpecNamespace + "requireLicenseAcceptance", this.RequireLicenseAcceptance.ToString().ToLower());
            // Dependencies are placed inside metadata, and the format check's result flows back to
            // Execute.
            return CreateDependencies(metadataNode);
        }

        /// <summary>
        /// Skips null or empty values, so optional properties left unset produce no empty tags.
        /// </summary>
        private void CreateMetadataNode(XElement root, XName elementName, String value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                root.Add(new XElement(elementName, value));
            }
        }
    }
}
