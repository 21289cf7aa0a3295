using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	/// <summary>
	/// Performs the analysis.
	/// </summary>
	class ProjectAnalyzer
	{
		static ProjectAnalyzer()
		{
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(FindAssembly);
		}

		public ProjectAnalyzer(RuleSet ruleSet)
		{
			this.Rules = ruleSet;
		}

		ValidatorFactory Factory = new ValidatorFactory();

		/// <summary>
		/// Event handler to help resolve assemblies that are referenced by assemblies
		/// within this assembly. By default, MSBuild only probes the folder containing
		/// MSBuild.exe, and our validators are located in a different folder.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		private static Assembly FindAssembly(object sender, ResolveEventArgs args)
		{
			string[] parts = args.Name.Split(',');

			var info = new FileInfo(Assembly.GetExecutingAssembly().Location);

			string file = Path.Combine(info.DirectoryName, parts[0] + ".dll");
			if (File.Exists(file))
			{
				return Assembly.LoadFile(file);
			}

			return null;
		}

		public List<ValidationResult> RunValidators(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
			var validatorResults = new List<ValidationResult>();

			foreach (Rule rule in this.Rules.Rules)
			{
				Validator validator = Factory.CreateValidator(rule);

				if (validator != null)
				{
					var result = new ValidationResult(validator.ValidatorInfo);

					var executionTime = ActionTimer.Measure(delegate
					{
						result.Problems = validator.Validate(projectItems, scprojDocument).ToList();
					});

					result.ElapsedTime = executionTime;
					validatorResults.Add(result);
				}
			}

			return validatorResults;
		}

		RuleSet Rules;
	}
}
