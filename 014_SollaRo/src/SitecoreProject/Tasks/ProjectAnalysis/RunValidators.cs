/*
 * Runs the rules of the project's validation settings file over the items CollectSitecoreItems
 * gathered, and logs each problem at its location: an error, a warning or a message after the
 * severity of its rule. A problem without a file is logged against the project file.
 */
using System.IO;
using System.Xml.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;

namespace SollaRo.SitecoreProject.Tasks
{
	public class RunValidators : Task
	{
		[Required]
		public string ProjectFile { get; set; }

		[Required]
		public string ValidationSettingsFilePath { get; set; }

		public string Configuration { get; set; }

		public override bool Execute()
		{
			string projectFolder = Path.GetDirectoryName(Path.GetFullPath(ProjectFile));
			RuleSet ruleSet = RuleSetLoader.Load(Path.Combine(projectFolder, ValidationSettingsFilePath));

			var scprojDocument = XDocument.Load(ProjectFile, LoadOptions.SetLineInfo);
			scprojDocument.AddAnnotation(new LoadedProjectInfo
			{
				ProjectFolder = projectFolder,
				ProjectFileName = ProjectFile,
				BuildConfiguration = Configuration,
				ExcludedItemPaths = CollectSitecoreItems.ExcludedPaths
			});

			var analyzer = new ProjectAnalyzer(ruleSet);
			foreach (var result in analyzer.RunValidators(CollectSitecoreItems.DeployInfoById, scprojDocument))
			{
				Log.LogMessage(MessageImportance.Low, "{0}: {1} problem(s) in {2}", result.Validator.ValidatorCode, result.Problems.Count, result.ElapsedTime);

				foreach (var problem in result.Problems)
				{
					var position = problem.Position ?? new ProblemLocation();
					string file = string.IsNullOrEmpty(position.File) ? ProjectFile : Path.Combine(projectFolder, position.File);

					switch (problem.Status)
					{
						case Status.Info:
							Log.LogMessage(null, problem.ValidatorCode, problem.HelpKeyword, file, position.LineNumber, position.ColumnNumber,
								position.EndLine, position.EndColumn, MessageImportance.High, problem.Message);
							break;
						case Status.Warn:
						case Status.Warning:
							Log.LogWarning(null, problem.ValidatorCode, problem.HelpKeyword, file, position.LineNumber, position.ColumnNumber,
								position.EndLine, position.EndColumn, problem.Message);
							break;
						default:
							Log.LogError(null, problem.ValidatorCode, problem.HelpKeyword, file, position.LineNumber, position.ColumnNumber,
								position.EndLine, position.EndColumn, problem.Message);
							break;
					}
				}
			}

			return !Log.HasLoggedErrors;
		}
	}
}
