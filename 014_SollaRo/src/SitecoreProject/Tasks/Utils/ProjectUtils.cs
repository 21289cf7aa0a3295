/*
 * Lets MSBuild evaluation items be read through ITaskItem, and finds a bundled project through the
 * solution configuration XML. FindBundledProject finds the ProjectConfiguration element whose
 * Project attribute equals the reference's ProjectId metadata. It passes back that element's text
 * as the configuration and platform, and resolves its AbsolutePath to a project. That project is
 * reused from the global project collection or loaded into it. The wrapper only supports reading
 * ItemSpec and GetMetadata; its other members throw NotImplementedException.
 */
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;

namespace SollaRo.SitecoreProject.Tasks.Utils
{
    internal class ProjectItemToTaskWrapper : ITaskItem
    {
        ProjectItem _projectItem;

        public ProjectItemToTaskWrapper(ProjectItem projectItem)
        {
            _projectItem = projectItem;
        }

        public System.Collections.IDictionary CloneCustomMetadata()
        {
            throw new NotImplementedException();
        }

        public void CopyMetadataTo(ITaskItem destinationItem)
        {
            throw new NotImplementedException();
        }

        public string GetMetadata(string metadataName)
        {
            return _projectItem.GetMetadataValue(metadataName);
        }

        public string ItemSpec
        {
            get
            {
                // The evaluated Include is returned, so properties and wildcards are already
                // expanded.
                return _projectItem.EvaluatedInclude;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public int MetadataCount
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public System.Collections.ICollection MetadataNames
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public void RemoveMetadata(string metadataName)
        {
            throw new NotImplementedException();
        }

        public void SetMetadata(string metadataName, string metadataValue)
        {
            throw new NotImplementedException();
        }
    }

    internal static class ProjectUtils
    {

        // This function returns the bundled TDS project and outputs its associated ConfigurationAndPlatform 
        //  from the solution configuration
        internal static Microsoft.Build.Evaluation.Project FindBundledProject(XDocument parsedSolutionConfig, ITaskItem bundledProjectReference, out String configurationAndPlatform, TaskLoggingHelper log)
        {
            String packageProjectName = bundledProjectReference.ItemSpec;
            String packageProjectId = bundledProjectReference.GetMetadata("ProjectId");
            // The id is inserted into the XPath string as given, so the attribute must match
            // exactly, case included; a lowercase id misses an uppercase attribute until the retry
            // below.
            XElement projectConfigElement = parsedSolutionConfig.XPathSelectElement(string.Format("/SolutionConfiguration/ProjectConfiguration[@Project='{0}']", packageProjectId));
            if (projectConfigElement == null)
            {
                // Try to fallback on capitalized GUID. Ideally we would perform a case-insensitive comparison for guids, but .net xPathSelectElements does not support this.
                projectConfigElement = parsedSolutionConfig.XPathSelectElement(string.Format("/SolutionConfiguration/ProjectConfiguration[@Project='{0}']", packageProjectId.ToUpper()));
            }
            // If neither lookup matches, an exception is thrown instead of returning null.
            if (projectConfigElement == null)
            {
                throw new ApplicationException(String.Format("Can't find bundled project {0} in solution configuration.",
                    packageProjectName));
            }
            // Attribute returns null when AbsolutePath is absent, so such an element causes a
            // NullReferenceException here.
            String bundledTDSProjectPath = projectConfigElement.Attribute("AbsolutePath").Value;

            // The element's text, such as "Debug|AnyCPU", goes back to the caller through the out
            // parameter.
            configurationAndPlatform = projectConfigElement.Value;
            // Normalising to a full path makes it comparable with the FullPath of the loaded
            // projects.
            bundledTDSProjectPath = Path.GetFullPath(bundledTDSProjectPath);

            // Both sides are lowercased, so paths differing only in case count as the same
            // project.
            var matches = from p in ProjectCollection.GlobalProjectCollection.LoadedProjects
                          where ((p.FullPath.ToLower() == bundledTDSProjectPath.ToLower()))
                          select p;


            if (!matches.Any())
            {
                // We need to load the project by ourselves. 
                log.LogMessage(MessageImportance.Low, "Loading project {0}", bundledTDSProjectPath);
                // LoadProject adds the project to the global collection, so a later call with the
                // same path takes the reuse branch.
                var newlyLoadedProject = ProjectCollection.GlobalProjectCollection.LoadProject(bundledTDSProjectPath);
                if (newlyLoadedProject != null)
                {
                    return newlyLoadedProject;
                }
                else
                {
                    throw new ApplicationException(String.Format("Can't find bundled project {0}", bundledTDSProjectPath));
                }
                

            }
            else
            {
                // We found the bundled project in the already loaded projects
                if (matches.Count() != 1)
                {
                    log.LogWarning("Multiple projects match path {0}", bundledTDSProjectPath);
                }
                return matches.First();
            }
        }

    }
}
