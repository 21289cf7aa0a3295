using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;
using Xunit;

namespace SollaRo.SitecoreProject.Analysis.Tests
{
	public class ValidatorTests
	{
		const string FinalRenderings = "{04BF00DB-F5FB-41F7-8AB7-22408372A981}";
		const string Title = "{75577384-3C97-45DA-A847-81B00500E250}";
		const string DatasourceTemplate = "{1A7C85E5-DC0B-490D-9187-BB1DBCB4C72F}";
		const string TypeField = "{AB162CC0-DC80-4ABF-8871-998EE5D7BA32}";

		// Each case writes a project that breaks the rule (bad) or keeps it, and may adjust the
		// rule's settings.
		static readonly Dictionary<string, Action<TestProject, bool, ValidatorSettings>> Cases = new Dictionary<string, Action<TestProject, bool, ValidatorSettings>>
		{
			{ "TDSA001", (p, bad, s) => {
				p.Item("/sitecore/templates/Page", "Template", TestProject.Template)
					.Item("/sitecore/templates/Page/Data", "Template section", TestProject.Section)
					.Item("/sitecore/templates/Page/Data/Title", "Template field", TestProject.TemplateField)
					.Item("/sitecore/templates/Page/__Standard Values", "Page", p.Id("/sitecore/templates/Page").ToString("B"));
				if (bad) p.Item("/sitecore/templates/Page/Notes"); } },
			{ "TDSA002", (p, bad, s) => p.Item("/sitecore/content", meta: bad ? "ItemDeployment=AlwaysUpdate" : "ItemDeployment=DeployOnce") },
			{ "TDSA003", (p, bad, s) => p.Item("/sitecore/system", meta: bad ? "ChildItemSynchronization=KeepAllChildrenSynchronized" : "") },
			{ "TDSA004", (p, bad, s) => p.Item("/sitecore/content").Item("/sitecore/content/Home", parent: bad ? Guid.NewGuid() : (Guid?)null) },
			{ "TDSA005", (p, bad, s) => { p.Item("/sitecore/content"); p.DebugProperties = bad ? "<SitecoreWebUrl>http://localhost/</SitecoreWebUrl>" : ""; } },
			{ "TDSA006", (p, bad, s) => { s.Properties.Add("/sitecore/content/Legacy"); p.Item(bad ? "/sitecore/content/Legacy" : "/sitecore/content/Home"); } },
			{ "TDSA007", (p, bad, s) => {
				p.Item("/sitecore/content").Item("/sitecore/content/Home", listed: !bad).Item("/sitecore/content/Home/Page"); } },
			{ "TDSA008", (p, bad, s) => p.Item("/sitecore/content/Home", meta: bad ? "" : "ItemDeployment=DeployOnce") },
			{ "TDSA009", (p, bad, s) => { s.Properties.Add("/sitecore/layout/Layouts/Main"); p.Item("/sitecore/layout/Layouts/Main", meta: bad ? "ItemDeployment=DeployOnce" : ""); } },
			{ "TDSA010", (p, bad, s) => p.Item("/sitecore/templates/Page", "Template", TestProject.Template, meta: bad ? "" : "ItemDeployment=AlwaysUpdateWithChildren") },
			{ "TDSA011", (p, bad, s) => p.Item("/sitecore/templates/Page", "Template", TestProject.Template, meta: bad ? "CodeGenTemplate=Model.tt" : "") },
			{ "TDSA012", (p, bad, s) => p.Item("/sitecore/content/Home", fields: TestProject.Field(Title, "Title", bad ? "Hello\u0003" : "Hello")) },
			{ "TDSA013", (p, bad, s) => p.Item("/sitecore/templates/Page/__Standard Values", "Page", Guid.NewGuid().ToString("B"), meta: bad ? "ItemDeployment=DeployOnce" : "ItemDeployment=AlwaysUpdate") },
			{ "TDSA014", (p, bad, s) => p.Item("/sitecore/content/Home", fields: TestProject.Field(FinalRenderings, "__Final Renderings", bad ? "" : "<r />")) },
			{ "TDSA015", (p, bad, s) => Helix(p, bad, "Feature", "Feature") },
			{ "TDSA016", (p, bad, s) => Helix(p, bad, "Project", "Project") },
			{ "TDSA017", (p, bad, s) => Helix(p, bad, "Foundation", "Feature") },
			{ "TDSA018", (p, bad, s) => Helix(p, bad, "Feature", "Project") },
			{ "TDSA019", (p, bad, s) => Helix(p, bad, "Foundation", "Project") },
			{ "TDSA020", (p, bad, s) => TypedField(p, "Tristate", bad ? "yes" : "0") },
			{ "TDSA021", (p, bad, s) => TypedField(p, "Checkbox", bad ? "true" : "1") },
			{ "TDSA022", (p, bad, s) => p.Item("/sitecore/content").Item("/sitecore/content/Home", listed: !bad) },
			{ "TDSA023", (p, bad, s) => p.Item("/sitecore/system", meta: bad ? "" : "ItemDeployment=NeverDeploy") },
		};

		// An item of the lower layer refers, in a field, to an item of another module (bad) or to
		// one of its own module.
		static void Helix(TestProject p, bool bad, string lower, string upper)
		{
			p.Item("/sitecore/templates/" + upper + "/Search/Box")
				.Item("/sitecore/templates/" + lower + "/Navigation/Link");
			string target = bad ? "/sitecore/templates/" + upper + "/Search/Box" : "/sitecore/templates/" + lower + "/Navigation/Link";
			p.Item("/sitecore/templates/" + lower + "/Navigation/Menu", fields: TestProject.Field(DatasourceTemplate, "Datasource Template", p.Id(target).ToString("B").ToUpper()));
		}

		// A field definition of the given type, and an item with a value for that field.
		static void TypedField(TestProject p, string type, string value)
		{
			p.Item("/sitecore/templates/Page/Data/Flag", "Template field", TestProject.TemplateField, fields: TestProject.Field(TypeField, "Type", type))
				.Item("/sitecore/content/Home", fields: TestProject.Field(p.Id("/sitecore/templates/Page/Data/Flag").ToString("B"), "Flag", value));
		}

		static TestEngine Run(string code, bool bad)
		{
			var validator = TestProject.UsePlugIn().Single(v => v.ValidatorCode == code);
			var rule = TestProject.RuleFor(validator, Status.Error);
			if (rule.Settings == null)
				rule.Settings = new ValidatorSettings();

			var project = new TestProject();
			Cases[code](project, bad, rule.Settings);
			var ruleSet = new RuleSet();
			ruleSet.Rules.Add(rule);
			return project.Run(ruleSet);
		}

		[Theory]
		[InlineData("TDSA001")] [InlineData("TDSA002")] [InlineData("TDSA003")] [InlineData("TDSA004")]
		[InlineData("TDSA005")] [InlineData("TDSA006")] [InlineData("TDSA007")] [InlineData("TDSA008")]
		[InlineData("TDSA009")] [InlineData("TDSA010")] [InlineData("TDSA011")] [InlineData("TDSA012")]
		[InlineData("TDSA013")] [InlineData("TDSA014")] [InlineData("TDSA015")] [InlineData("TDSA016")]
		[InlineData("TDSA017")] [InlineData("TDSA018")] [InlineData("TDSA019")] [InlineData("TDSA020")]
		[InlineData("TDSA021")] [InlineData("TDSA022")] [InlineData("TDSA023")]
		public void ValidatorFindsItsProblemAndPassesACleanProject(string code)
		{
			var bad = Run(code, true);
			Assert.False(bad.Result);
			Assert.NotEmpty(bad.Errors);
			Assert.All(bad.Errors, e => Assert.Equal(code, e.Code));
			Assert.All(bad.Errors, e => Assert.False(string.IsNullOrEmpty(e.File)));
			Assert.All(bad.Errors, e => Assert.False(string.IsNullOrEmpty(e.Message)));

			var clean = Run(code, false);
			Assert.True(clean.Result);
			Assert.Empty(clean.Errors);
			Assert.Empty(clean.Warnings);
		}

		[Fact]
		public void DeploySettingsOfAnotherConfigurationAreNotTakenForDebugOnes()
		{
			var ruleSet = new RuleSet();
			ruleSet.Rules.Add(TestProject.RuleFor(TestProject.UsePlugIn().Single(v => v.ValidatorCode == "TDSA005"), Status.Error));
			var project = new TestProject();
			project.Item("/sitecore/content");
			// closes the Debug group and sets the web address in a Release group
			project.DebugProperties = "</PropertyGroup><PropertyGroup Condition=\" '$(Configuration)' == 'Release' \"><SitecoreWebUrl>http://localhost/</SitecoreWebUrl>";

			var result = project.Run(ruleSet);
			Assert.True(result.Result);
			Assert.Empty(result.Errors);
		}
	}
}
