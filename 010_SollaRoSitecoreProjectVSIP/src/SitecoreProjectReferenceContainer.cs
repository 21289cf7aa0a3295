/*
 * Builds build dependencies for a Sitecore project node from its MSBuild data and exposes no
 * reference nodes. Project GUIDs come from the SourceWebProject property and from the
 * SourceWebProjects and BundledProject items, and each one is registered on the node.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP {
	public class SitecoreProjectReferenceContainer : IReferenceContainer {
		private SitecoreProjectNode _project;

		public SitecoreProjectReferenceContainer(SitecoreProjectNode project) {
			_project = project;
		}

		/// <summary>
		/// Always returns a new empty list.
		/// </summary>
		public IList<ReferenceNode> EnumReferences() {
			return new List<ReferenceNode>();
		}

		public void LoadReferencesFromBuildProject(Project buildProject) {
			var sourceWebProject = _project.GetProjectProperty("SourceWebProject", true);

			if (!string.IsNullOrEmpty(sourceWebProject)) {
				// The property holds a GUID followed by "|"; only the text before the first "|" is
				// parsed. With no "|", nothing is added, and a malformed prefix makes the Guid
				// constructor throw.
				var index = sourceWebProject.IndexOf("|");
				if (index != -1) {
					var id = new Guid(sourceWebProject.Substring(0, index));
					var dependency = new BuildDependency(_project, id);
					_project.AddBuildDependency(dependency);
				}
			}

			// Items are read from the node's BuildProject, not from the buildProject argument.
			foreach (ProjectItem projectItem in _project.BuildProject.GetItems("SourceWebProjects")) {
				Guid id;
				// Items whose metadata does not parse as a GUID are skipped without error.
				if (Guid.TryParse(projectItem.GetMetadata("SourceWebProjectId").EvaluatedValue, out id)) {
					var dependency = new BuildDependency(_project, id);
					_project.AddBuildDependency(dependency);
				}
			}

			// Bundled projects follow the same pattern, reading the ProjectId metadata.
			foreach (var projectItem in _project.BuildProject.GetItems("BundledProject")) {
				Guid id;
				if (Guid.TryParse(projectItem.GetMetadata("ProjectId").EvaluatedValue, out id)) {
					var dependency = new BuildDependency(_project, id);
					_project.AddBuildDependency(dependency);
				}
			}
		}

	}
}
