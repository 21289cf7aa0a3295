/*
 * Answers the project questions code generation asks of Visual Studio and the Sitecore project.
 * Target projects are looked up by name, on the UI thread for the namespace and file name lookups,
 * and a missing project throws InvalidOperationException. Item revision ids come from the
 * SitecoreCache. T4 template paths are found among the project's code-gen template folder
 * children. Extra template properties are read from the project's MSBuild items.
 */
namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using EnvDTE;
    using EnvDTE80;
    using SollaRo.SitecoreProject.VSIP.Caching;
    using SollaRo.SitecoreProject.VSIP.Hierarchy;
    using SollaRo.SitecoreProject.VSIP.Utils;
    using Microsoft.Build.Construction;
    using Microsoft.Build.Evaluation;
    using Microsoft.Win32;
    using Project = EnvDTE.Project;

    internal class VisualStudioProjectResourceProvider : IProjectResourceProvider
    {
        private SitecoreCache _cache;
        private SitecoreProjectNode _sitecoreProject;
        private DTE2 _dte;
        public VisualStudioProjectResourceProvider(DTE2 dte, SitecoreCache cache, SitecoreProjectNode sitecoreProject)
        {
            _dte = dte;
            _cache = cache;
            _sitecoreProject = sitecoreProject;
        }

        public string GetProjectDefaultNamespace(string projectName)
        {
            Project project = null;

            // The project lookup runs through DispatchToUIThread, and its result is read after the
            // call returns.
            Support.DispatchToUIThread(() =>
            {
                project = VSIP.Solution.GetProject(projectName);
            });

            if (project == null)
            {
                throw new InvalidOperationException(string.Format(Resources.ExceptionTargetProjectNotFound, projectName));
            }
            // Reads the project's DefaultNamespace property; a value that is not a string comes
            // back as null.
            return project.Properties.Item("DefaultNamespace").Value as string;
        }

        public string GetProjectFileName(string projectName)
        {
            Project project = null;

            Support.DispatchToUIThread(() =>
            {
                project = VSIP.Solution.GetProject(projectName);
            });

            if (project == null)
            {
                throw new InvalidOperationException(string.Format(Resources.ExceptionTargetProjectNotFound, projectName));
            }
            return project.FileName;
        }

        public Guid GetRevisionIdForSitecoreItem(Guid itemId)
        {
            var itemRef = _cache.GetItemNode(itemId);
            // An id unknown to the cache throws instead of returning an empty revision.
            if (itemRef == null)
            {
                throw new InvalidOperationException(string.Format(Resources.ExceptionCanNotFindSitecoreItemInCache, itemId));
            }

            return _cache.GetCacheEntry(itemRef).RevisionId;
        }

        public string GetT4TemplatePath(string t4TemplateName)
        {
            // Both the requested name and each child caption are lower-cased, so "Item.tt" and
            // "item.TT" match.
            t4TemplateName = t4TemplateName.ToLower();
            var t4Node = _sitecoreProject.CodeGenTemplateFolder.GetChildNodes()
                .Where(hi => hi.Caption.ToLower() == t4TemplateName)
                .FirstOrDefault() as CodeGenerationTemplateNode;

            if (t4Node == null)
            {
                throw new InvalidOperationException("Can not find T4 template named " + t4TemplateName);
            }

            // Returns the template item's evaluated Include value from the project file.
            return t4Node.ItemNode.Item.EvaluatedInclude;
        }

        public void AddItemtoProjectFromFile(string projectName, string file)
        {
            Project project = VSIP.Solution.GetProject(projectName);
            if (project == null)
            {
                throw new InvalidOperationException(string.Format(Resources.ExceptionTargetProjectNotFound, projectName));
            }
            project.ProjectItems.AddFromFile(file);
        }

        /// <summary>
        /// Determines whether the specified file name is in solution.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// 	<c>true</c> if the specified file name is in solution; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFileInSolution(string fileName)
        {
            return _dte.Solution.FindProjectItem(fileName) != null;
        }

        /// <summary>
        /// Checkouts the file if we're working with a read-only source control provider.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void CheckoutFileFromSourceControl(string fileName)
        {
            var item = _dte.Solution.FindProjectItem(fileName);
            // Only files that belong to a solution project and carry the read-only attribute are
            // touched; others are left alone.
            if (item != null)
            {
                FileInfo fileInfo = new FileInfo(fileName);
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Remembers whether an editor was already open, so only a window opened here
                    // is closed afterward.
                    bool isopen = item.IsOpen[EnvDTE.Constants.vsViewKindPrimary];
                    Window window = item.Open();
                    // Saving through the Visual Studio document, rather than writing the file, is
                    // what drives the checkout.
                    window.Document.Save(null);
                    if (!isopen)
                    {
                        window.Close(vsSaveChanges.vsSaveChangesYes);
                    }
                }
            }
        }


        public Dictionary<string, string> GetAdditionalProperties()
        {
            // This is how we handle properties that the NoGenerator used to intercept coming
            // out of the base template
            if (_sitecoreProject == null || _sitecoreProject.BuildProject == null)
                return new Dictionary<string, string>();

            // Each CodeGenAdditionalProperties item gives its Include as the name and its Value
            // metadata as the value. Duplicates are grouped first and only the first is kept, so
            // ToDictionary cannot hit a repeated key. For example, two items "Foo" with values "a"
            // and "b" give {Foo: a}.
            return _sitecoreProject.BuildProject.GetItems("CodeGenAdditionalProperties")
                .GroupBy(i => i.EvaluatedInclude)
                .Select(uniqueItems => uniqueItems.FirstOrDefault())
                .Select(item => new { PropName = item.EvaluatedInclude, PropValue = item.GetMetadataValue("Value") })
                .ToDictionary(k => k.PropName, v => v.PropValue);
        }
    }
}
