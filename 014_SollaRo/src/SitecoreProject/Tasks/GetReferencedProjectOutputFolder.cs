/*
 * MSBuild task that works out the output folder of a referenced web project and returns it in
 * ProjectOutputFolder. When solution configuration XML is supplied, it finds the Project element
 * whose Path matches the project path taken from SourceWebProject and returns that element's
 * OutDir attribute. Otherwise the project file at WebProjectRoot plus WebProject must already be
 * loaded in MSBuild's global project collection. In that case the project's OutputPath property is
 * resolved against the project folder, falling back to a bin folder when OutputPath is empty.
 */
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks
{
	public class GetReferencedProjectOutputFolder : Task
	{
		public string SolutionConfig { get; set; }

		[Required]
		public string Configuration { get; set; }

		[Required]
		public string WebProjectRoot { get; set; }

		[Required]
		public string WebProject { get; set; }

		[Required]
		public string SourceWebProject { get; set; }

		[Output]
		public string ProjectOutputFolder
		{
			get;
			set;
		}

		public override bool Execute()
		{
			/* SourceWebProject looks like "e:\\Dev\\Source\\System\\Foundation\\SitecoreExtensions\\Website\\Website.csproj | {GUID}" */
			string fullPath = SourceWebProject.Split(new[] { '|' })[0];

			string path;
			if (string.IsNullOrEmpty(SolutionConfig))
			{
				Log.LogMessage(MessageImportance.High, "No SolutionConfig, using MSBuild.exe conventions for Configuration = '{0}'", Configuration);

				// WebProjectRoot and WebProject are joined with no separator, so the root must end
				// in one: C:\Src\ plus Web\Web.csproj gives C:\Src\Web\Web.csproj.
				// SourceWebProject plays no part on this path.
				path = string.Concat(WebProjectRoot, WebProject);
			}
			else
			{
				var solutionDocument = XDocument.Parse(SolutionConfig);
				XElement solutionProject = null;

				/* The loop should find the right Project based on the Path */
				foreach (XElement element in solutionDocument.Element("Solution").Elements("Project"))
				{
					// The match ignores case and compares against everything before the first bar
					// in SourceWebProject; the first matching element wins, and every Project
					// element is expected to carry a Path attribute.
					if (string.Compare(element.Attribute("Path").Value, fullPath, true) == 0)
					{
						solutionProject = element;
						break;
					}
				}

				if (solutionProject == null)
				{
					Log.LogError("We didn't find a corresponding Project element with Path");
					return false;
				}

				XAttribute outdirAttribute = solutionProject.Attribute("OutDir");
				if (outdirAttribute == null)
				{
					Log.LogWarning("Didn't find an OutDir attribute");
					// Without OutDir the task still reports success but leaves ProjectOutputFolder
					// unset.
					return true;
				}

				// OutDir is returned exactly as written in the solution configuration, not
				// resolved against any folder.
				ProjectOutputFolder = outdirAttribute.Value;
				return true;
			}

			if (!File.Exists(path))
			{
				Log.LogError("We didn't find the project file: {0}", path);
				return false;
			}

			// Made absolute so it can be compared with the FullPath of loaded projects.
			path = Path.GetFullPath(path);

			// The query is deferred and is evaluated again by each of Any, Count and First below;
			// both sides are lowercased so a path that differs only in case still matches.
			var loadedProjects =
				from p in Microsoft.Build.Evaluation.ProjectCollection.GlobalProjectCollection.LoadedProjects
				where p.FullPath.ToLower() == path.ToLower()
				select p;

			// A project is found only if this build has already loaded it, for example by building
			// that project first.
			if (!loadedProjects.Any())
			{
				Log.LogError("Couldn't find any loaded projects for the project file {0}. " +
					"Did you try compiling that project before compiling this docproj?", path);
				return false;
			}

			if (loadedProjects.Count() != 1)
			{
				Log.LogWarning("Found more than one loaded project to be compiled " +
					"from the project file {0}", path);
			}

			var foundProject = loadedProjects.First();
			if (string.IsNullOrEmpty(foundProject.GetPropertyValue("OutputPath")))
			{
				Log.LogWarning("Was unable to find an output path for project '{0}', guessing at project folder \\bin", foundProject.FullPath, Path.GetDirectoryName(path));
				ProjectOutputFolder = Path.Combine(Path.GetDirectoryName(path), "bin");
			}
			else
			{
				// A relative OutputPath such as bin\Debug\ with project folder C:\Src\Web gives
				// C:\Src\Web\bin\Debug\; an absolute OutputPath replaces the folder, as
				// Path.Combine does.
				ProjectOutputFolder = Path.Combine(Path.GetDirectoryName(path), foundProject.GetPropertyValue("OutputPath"));
			}
			return true;
		}
	}
}
