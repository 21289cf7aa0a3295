/*
 * Answers the code generator's questions about Visual Studio projects, Sitecore items, T4
 * templates and MSBuild properties. It uses three sources: the DTE automation object, the shared
 * SitecoreCache and the Sitecore project node. Name lookups for projects, items and T4 templates
 * throw InvalidOperationException when nothing matches. Two of the project lookups run on the UI
 * thread through Support.DispatchToUIThread, and their results are read after the dispatch
 * returns.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.Hierarchy;
using SollaRo.SitecoreProject.VSIP.Utils;
using Project = EnvDTE.Project;
using ProjectItem = EnvDTE.ProjectItem;
using Solution = SollaRo.SitecoreProject.VSIP.Utils.Solution;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	class VisualStudioProjectResourceProvider : IProjectResourceProvider
	{
		private SitecoreCache _cache;
		private SitecoreProjectNode _sitecoreProject;
		private DTE2 _dte;

		/// <summary>
		/// The references are stored as given; the cache is shared with its owner rather than
		/// copied.
		/// </summary>
		public VisualStudioProjectResourceProvider(DTE2 dte, SitecoreCache cache, SitecoreProjectNode sitecoreProject)
		{
			_dte = dte;
			_cache = cache;
			_sitecoreProject = sitecoreProject;
		}

		public string GetProjectDefaultNamespace(string projectName)
		{
			Project project = null;
			// The lambda assigns the captured local, so the project is available here once the
			// dispatch has run.
			Support.DispatchToUIThread(() => project = Solution.GetProject(projectName));
			if (project == null)
			{
				throw new InvalidOperationException(string.Format(Resources.ExceptionTargetProjectNotFound, projectName));
			}
			return project.Properties.Item("DefaultNamespace").Value as string;
		}

		public string GetProjectFileName(string projectName)
		{
			Project project = null;
			Support.DispatchToUIThread(() => project = Solution.GetProject(projectName));
			if(project == null)
			{
				throw new InvalidOperationException(string.Format(Resources.ExceptionTargetProjectNotFound, projectName));
			}
			return project.FileName;
		}

		public Guid GetRevisionIdForSitecoreItem(Guid itemId)
		{
			SitecoreItemNode itemNode = _cache.GetItemNode(itemId);
			if (itemNode == null)
			{
				throw new InvalidOperationException(string.Format(Resources.ExceptionCanNotFindSitecoreItemInCache,itemId));
			}
			SitecoreCache.CacheEntry cacheEntry = _cache.GetCacheEntry(itemNode);
			// RevisionId is Guid.Empty when no revision Guid was parsed from the item file.
			return cacheEntry.RevisionId;
		}

		public string GetT4TemplatePath(string t4TemplateName)
		{
			t4TemplateName = t4TemplateName.ToLower();
			// Captions are compared case-insensitively against direct children of the
			// code-generation folder; a match of another node type becomes null through 'as'.
			CodeGenerationTemplateNode node = _sitecoreProject.CodeGenTemplateFolder.GetChildNodes()
				.Where(hi => hi.Caption.ToLower() == t4TemplateName)
				.FirstOrDefault() as CodeGenerationTemplateNode;
			if (node == null)
			{
				throw new InvalidOperationException("Can not find T4 template named " + t4TemplateName);
			}
			// Returns the MSBuild include of the template as evaluated, which is relative to the
			// project rather than resolved to a full path.
			return node.ItemNode.Item.EvaluatedInclude;
		}

		public void AddItemtoProjectFromFile(string projectName, string file)
		{
			// Unlike the two lookups above, this call is not dispatched to the UI thread.
			Project project = Solution.GetProject(projectName);
			if (project == null)
			{
				throw new InvalidOperationException(string.Format(Resources.ExceptionTargetProjectNotFound, projectName));
			}

			project.ProjectItems.AddFromFile(file);
		}

		public bool IsFileInSolution(string fileName)
		{
			return (_dte.Solution.FindProjectItem(fileName) != null);
		}

		public void CheckoutFileFromSourceControl(string fileName)
		{
			ProjectItem projectItem = _dte.Solution.FindProjectItem(fileName);
			if (projectItem != null)
			{
				FileInfo smallestFileInfoPossible = new FileInfo(fileName);
				// Only read-only files are touched; writable files, and files not in the solution,
				// are left as they are.
				bool readOnly = ((smallestFileInfoPossible.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
				if (readOnly)
				{
					//open the item in the IDE if not already open
					bool wasAlreadyOpen = projectItem.get_IsOpen(Constants.vsViewKindPrimary);
					Window window = projectItem.Open(Constants.vsViewKindPrimary);
					//save it so that source control will check it out for us
					window.Document.Save();
					if (!wasAlreadyOpen)
					{
						// Closing saves the document, and only a window this method opened is
						// closed.
						window.Close(vsSaveChanges.vsSaveChangesYes);
					}
				}
			}
		}

		public Dictionary<string, string> GetAdditionalProperties()
		{
			if (_sitecoreProject == null || _sitecoreProject.BuildProject == null)
			{
				return new Dictionary<string, string> { };
			}
			// Reads "CodeGenAdditionalProperties" items, keeping the first of each duplicated
			// include with its "Value" metadata; for example, includes "Ns" = A and "Ns" = B give
			// {"Ns": "A"}.
			return _sitecoreProject.BuildProject.GetItems("CodeGenAdditionalProperties")
														 .GroupBy(i => i.EvaluatedInclude)
														 .Select(uniqueItems => uniqueItems.FirstOrDefault())
														 .Select(firstItem => { return new { PropName = firstItem.EvaluatedInclude, PropValue = firstItem.GetMetadataValue("Value") }; })
														 .ToDictionary(k => k.PropName, v => v.PropValue);
		}
	}
}
