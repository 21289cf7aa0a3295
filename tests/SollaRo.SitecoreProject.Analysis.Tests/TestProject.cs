using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Build.Framework;
using SollaRo.SitecoreProject.Analysis;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;
using Xunit;

namespace SollaRo.SitecoreProject.Analysis.Tests
{
	// A project folder with .item files under sitecore/ and a .scproj listing them; Run collects
	// the items with the build tasks and runs the RunValidators task with a rule set file.
	internal class TestProject
	{
		public const string Folder = "{A87A00B1-E6DB-45AB-8B54-636FEC3B5523}";
		public const string Template = "{AB86861A-6030-46C5-B394-E8F99E8B87DB}";
		public const string Section = "{E269FBB5-3750-427A-9149-7AA950B49301}";
		public const string TemplateField = "{455A3E98-A627-4B40-8035-E683A0331AC7}";

		public readonly string ProjectFolder = Path.Combine(Path.GetTempPath(), "scproj-" + Guid.NewGuid().ToString("N"));
		public string DebugProperties = "";
		readonly Dictionary<string, Guid> ids = new Dictionary<string, Guid>();
		readonly List<KeyValuePair<string, Dictionary<string, string>>> items = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public string ProjectFile { get { return Path.Combine(ProjectFolder, "Test.scproj"); } }

		public Guid Id(string path)
		{
			if (!ids.ContainsKey(path))
				ids[path] = Guid.NewGuid();
			return ids[path];
		}

		public static string File(string sitecorePath)
		{
			return sitecorePath.Substring(1) + ".item";
		}

		public static string Field(string id, string name, string value)
		{
			return "----field----\r\nfield: " + id + "\r\nname: " + name + "\r\nkey: " + name.ToLower() + "\r\ncontent-length: " + value.Length + "\r\n\r\n" + value + "\r\n";
		}

		// Writes the item file; unless listed is false, the item is also in the project.
		public TestProject Item(string path, string templateKey = "Folder", string template = Folder, string meta = "", Guid? parent = null, bool listed = true, params string[] fields)
		{
			string parentPath = path.Substring(0, path.LastIndexOf('/'));
			string text = "----item----\r\nversion: 1\r\nid: " + Id(path).ToString("B").ToUpper() + "\r\ndatabase: master\r\npath: " + path +
				"\r\nparent: " + (parent ?? Id(parentPath)).ToString("B").ToUpper() + "\r\nname: " + path.Substring(parentPath.Length + 1) +
				"\r\nmaster: {00000000-0000-0000-0000-000000000000}\r\ntemplate: " + template + "\r\ntemplatekey: " + templateKey + "\r\n\r\n" + string.Concat(fields);
			string file = Path.Combine(ProjectFolder, File(path));
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			System.IO.File.WriteAllText(file, text);
			if (listed)
				items.Add(new KeyValuePair<string, Dictionary<string, string>>(File(path),
					meta.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Split('=')).ToDictionary(m => m[0], m => m[1])));
			return this;
		}

		public int LineOf(string sitecorePath)
		{
			var lines = System.IO.File.ReadAllLines(ProjectFile);
			return Array.FindIndex(lines, l => l.Contains("Include=\"" + File(sitecorePath) + "\"")) + 1;
		}

		public string SaveRuleSet(RuleSet ruleSet)
		{
			Directory.CreateDirectory(ProjectFolder);
			string path = Path.Combine(ProjectFolder, "Test_Debug.xml");
			RuleSetBuilder.CreateRuleSet(ruleSet).Save(path);
			return path;
		}

		public TestEngine Run(RuleSet ruleSet)
		{
			SaveRuleSet(ruleSet);
			WriteProjectFile();

			var engine = new TestEngine();
			Assert.True(new ResetSitecoreItemCollection { BuildEngine = engine }.Execute());
			foreach (var item in items)
			{
				string value;
				var collect = new CollectSitecoreItems
				{
					BuildEngine = engine,
					ItemPath = item.Key,
					ProjectFolder = ProjectFolder,
					CurrentConfig = "Debug",
					ItemDeployment = item.Value.TryGetValue("ItemDeployment", out value) ? value : null,
					ChildNodeSynchronization = item.Value.TryGetValue("ChildItemSynchronization", out value) ? value : null,
					CodeGenTemplate = item.Value.TryGetValue("CodeGenTemplate", out value) ? value : null,
				};
				Assert.True(collect.Execute(), string.Join("\n", engine.Errors.Select(e => e.Message)));
			}

			engine.Result = new RunValidators
			{
				BuildEngine = engine,
				ProjectFile = ProjectFile,
				ValidationSettingsFilePath = "Test_Debug.xml",
				Configuration = "Debug"
			}.Execute();
			return engine;
		}

		void WriteProjectFile()
		{
			var text = new StringBuilder();
			text.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			text.AppendLine("<Project ToolsVersion=\"4.0\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">");
			text.AppendLine("  <PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \">");
			text.AppendLine("    <OutputPath>.\\bin\\Debug\\</OutputPath>" + DebugProperties);
			text.AppendLine("  </PropertyGroup>");
			text.AppendLine("  <ItemGroup>");
			foreach (var item in items)
			{
				text.AppendLine("    <SitecoreItem Include=\"" + item.Key + "\">");
				foreach (var meta in item.Value)
					text.AppendLine("      <" + meta.Key + ">" + meta.Value + "</" + meta.Key + ">");
				text.AppendLine("    </SitecoreItem>");
			}
			text.AppendLine("  </ItemGroup>");
			text.AppendLine("</Project>");
			System.IO.File.WriteAllText(ProjectFile, text.ToString());
		}

		// The discoverer finds plug-ins by a file pattern kept as a hidden string; this does its
		// work for the plug-in assembly: a ValidatorInfo for each exported validator type.
		public static List<ValidatorInfo> UsePlugIn()
		{
			var assembly = typeof(TemplateStructure).Assembly;
			Assert.True(assembly.IsDefined(typeof(ContainsValidatorsAttribute), false));

			var createInfo = typeof(ValidatorDiscoverer).GetMethod("CreateValidatorInfo", BindingFlags.NonPublic | BindingFlags.Static);
			var validators = assembly.GetExportedTypes()
				.Where(t => typeof(Validator).IsAssignableFrom(t))
				.Select(t => (ValidatorInfo)createInfo.Invoke(null, new object[] { t }))
				.Where(info => info != null)
				.ToList();
			typeof(ValidatorDiscoverer).GetField("CachedValidators", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, validators);
			return validators;
		}

		// A rule as the validations property page makes it when a validator is checked.
		public static Rule RuleFor(ValidatorInfo validator, Status severity)
		{
			ValidatorSettings settings = null;
			if (validator.DefaultSettings != null)
			{
				settings = new ValidatorSettings();
				settings.Properties = new List<string>(validator.DefaultSettings.Properties);
				settings.Settings = new Dictionary<string, string>(validator.DefaultSettings.Settings);
			}
			return new Rule(validator.ValidatorType, severity, settings);
		}
	}

	internal class TestEngine : IBuildEngine
	{
		public readonly List<BuildErrorEventArgs> Errors = new List<BuildErrorEventArgs>();
		public readonly List<BuildWarningEventArgs> Warnings = new List<BuildWarningEventArgs>();
		public bool Result;

		public bool ContinueOnError { get { return false; } }
		public int LineNumberOfTaskNode { get { return 0; } }
		public int ColumnNumberOfTaskNode { get { return 0; } }
		public string ProjectFileOfTaskNode { get { return ""; } }

		public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e); }
		public void LogWarningEvent(BuildWarningEventArgs e) { Warnings.Add(e); }
		public void LogMessageEvent(BuildMessageEventArgs e) { }
		public void LogCustomEvent(CustomBuildEventArgs e) { }

		public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs)
		{
			throw new NotSupportedException();
		}
	}
}
