/*
 * Reports no references, refuses additions from the selector, and on load turns the
 * SourceWebProject property into a build dependency on the project whose GUID comes before the
 * pipe.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.BuildEngine;

namespace SollaRo.SitecoreProject.VSIP
{
	public class SitecoreProjectReferenceContainer : IReferenceContainer
	{
		private SitecoreProjectNode _project;

		public SitecoreProjectReferenceContainer(SitecoreProjectNode project)
		{
			_project = project;
		}
		
		#region IReferenceContainer Members

		public IList<ReferenceNode> EnumReferences()
		{
			IList<ReferenceNode> result = new List<ReferenceNode>();
			// Returns a fresh empty list on each call.
			return result;
		}

		public ReferenceNode AddReferenceFromSelectorData(VSCOMPONENTSELECTORDATA selectorData)
		{
			throw new NotSupportedException();
		}
		
		public void LoadReferencesFromBuildProject(MSBuild.Project buildProject)
		{
			string source = _project.GetProjectProperty("SourceWebProject", true);
			if (string.IsNullOrEmpty(source)) 
				return;

			// Only the text before the first pipe is used. With no pipe, nothing is added, and a
			// prefix that is not a GUID makes new Guid throw FormatException.
			int pipeLocation = source.IndexOf("|");
			if (pipeLocation != -1)
			{
				Guid projectGuid = new Guid(source.Substring(0, pipeLocation));
				Microsoft.VisualStudio.Package.BuildDependency dependency = new Microsoft.VisualStudio.Package.BuildDependency(_project, projectGuid);
				_project.AddBuildDependency(dependency);
			}
		}
		#endregion
	}
}
