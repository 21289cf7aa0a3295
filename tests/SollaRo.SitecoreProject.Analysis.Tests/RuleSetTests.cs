using System;
using System.IO;
using System.Linq;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;
using Xunit;

namespace SollaRo.SitecoreProject.Analysis.Tests
{
	public class RuleSetTests
	{
		// /sitecore/content is not deployed once (TDSA002) and Home names another parent (TDSA004).
		static TestProject BrokenProject()
		{
			return new TestProject().Item("/sitecore/content").Item("/sitecore/content/Home", parent: Guid.NewGuid());
		}

		static RuleSet TwoRules()
		{
			var validators = TestProject.UsePlugIn();
			var ruleSet = new RuleSet();
			ruleSet.Rules.Add(TestProject.RuleFor(validators.Single(v => v.ValidatorType == typeof(ShouldBeDeployOnce)), Status.Warning));
			ruleSet.Rules.Add(TestProject.RuleFor(validators.Single(v => v.ValidatorType == typeof(EnsureParent)), Status.Error));
			return ruleSet;
		}

		[Fact]
		public void RuleSetFileLoadsBuildsAndRuns()
		{
			var project = BrokenProject();
			var ruleSet = TwoRules();

			var loaded = RuleSetLoader.Load(project.SaveRuleSet(ruleSet));
			Assert.Equal(new[] { typeof(ShouldBeDeployOnce), typeof(EnsureParent) }, loaded.Rules.Select(r => r.Validator).ToArray());
			Assert.Equal(new[] { Status.Warning, Status.Error }, loaded.Rules.Select(r => r.Severity).ToArray());
			Assert.Equal(ruleSet.Rules[0].Settings.Properties, loaded.Rules[0].Settings.Properties);

			var engine = project.Run(ruleSet);
			Assert.False(engine.Result);
			var warning = Assert.Single(engine.Warnings);
			Assert.Equal("TDSA002", warning.Code);
			Assert.Equal(project.ProjectFile, warning.File);
			Assert.Equal(project.LineOf("/sitecore/content"), warning.LineNumber);
			var error = Assert.Single(engine.Errors);
			Assert.Equal("TDSA004", error.Code);
			Assert.Equal(Path.Combine(project.ProjectFolder, TestProject.File("/sitecore/content/Home")), error.File);
			Assert.Equal(6, error.LineNumber);
		}

		[Fact]
		public void ValidatorDisabledInTheRuleSetReportsNothing()
		{
			var ruleSet = TwoRules();
			// unchecking a validator on the property page removes its rule
			ruleSet.Rules.Remove(ruleSet.Rules.First(r => r.Validator == typeof(ShouldBeDeployOnce)));

			var engine = BrokenProject().Run(ruleSet);
			Assert.Empty(engine.Warnings);
			Assert.Equal(new[] { "TDSA004" }, engine.Errors.Select(e => e.Code).ToArray());
		}

		[Fact]
		public void UnreadableSettingIsReportedAgainstTheProject()
		{
			var rule = TestProject.RuleFor(TestProject.UsePlugIn().Single(v => v.ValidatorType == typeof(PreventIllegalCharacters)), Status.Error);
			rule.Settings.Properties.Add("0xZZ");
			var ruleSet = new RuleSet();
			ruleSet.Rules.Add(rule);
			var project = new TestProject().Item("/sitecore/content");

			var error = Assert.Single(project.Run(ruleSet).Errors);
			Assert.Equal(project.ProjectFile, error.File);
			Assert.Contains("0xZZ", error.Message);
		}
	}
}
