using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Build.Evaluation;
using Microsoft.Win32;

using Sitecore.Update;
using Sitecore.Update.Commands;
using Sitecore.Update.Data.Items;
using Sitecore.Update.Engine;
using Sitecore.Update.Interfaces;
using Sitecore.Update.Utils;

using SollaRo.SitecoreCommon.Data;

namespace SollaRo.SitecoreProject.PackageBuilder
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml.Linq;

	using Microsoft.Build.Evaluation;

	using global::Sitecore.Update;
	using global::Sitecore.Update.Commands;
	using global::Sitecore.Update.Data.Items;
	using global::Sitecore.Update.Engine;

	using SollaRo.SitecoreCommon.Data;
	using SollaRo.SitecoreCommon.Data.Items;

	using SyreVan.Library.LicenseManager;
	using SollaRo.SitecoreCommon.Data.Fields;

	[System.ComponentModel.LicenseProvider(typeof(SyreVanLicenseProvider))]
	public class PackageBuilder : ILicenseKeyProvider
	{
		private class SitecoreItemInfo
		{
			public string ItemRelativePath { get; set; }

			public ChildItemSynchronizationOptions ChildItemSynchronization { get; set; }

			public ItemDeploymentOptions ItemDeployment { get; set; }

			public HashSet<string> ExcludeItemFrom { get; set; }

			public IList<string> DeployAlwaysFields { get; set; }
		}

		internal class BundledProjectInfo
		{
			public string ProjectFolder { get; set; }

			public string ProjectPath { get; set; }

			public Project ProjectItems { get; set; }
		}

		internal const string SOLLARO_KEY_NAME = "SollaRo";

		/// <summary>
		/// 32-bit registry key path ("SOFTWARE\\SollaRo")
		/// 64-bit OS returns "SOFTWARE\\WOW6432node\\SollaRo"
		/// </summary>
		internal const string SOLLARO_KEY_NAME_64 = "Wow6432Node\\SollaRo";

		internal const string SOFTWARE_KEY_NAME = "SOFTWARE";

		internal const string OWNER_VALUE_NAME = "Owner";

		internal const string KEY_VALUE_NAME = "Key";

		internal const string OWNER_ENVIRONMENT_VARIABLE = "TDS_Owner";

		internal const string KEY_ENVIRONMENT_VARIABLE = "TDS_Key";

		private const string POST_PROCESSOR_DLL = "SollaRo.SitecoreProject.PackageInstallPostProcessor.dll";

		private static List<string> _tempFoldersToRemove = new List<string>();

		private static HashSet<string> _knownPackageFilePaths = new HashSet<string>();


		#region Enums
		/// <summary>
		/// What synchronization should be done on child items when both the source and target exist 
		/// </summary>
		public enum ChildItemSynchronizationOptions
		{
			/// <summary>
			/// Do not synchronize children.
			/// </summary>
			NoChildSynchronization = 0, 

			/// <summary>
			/// Keep all children synchronized (at any depth).
			/// </summary>
			KeepAllChildrenSynchronized = 1, 

			/// <summary>
			/// Keep only the direct children synchronized. This will keep only direct children synchronized 
			/// but will not touch children of those children
			/// </summary>
			KeepDirectDescendantsSynchronized = 2,
		}

		/// <summary>
		/// Options to control deployment of items
		/// </summary>
		public enum ItemDeploymentOptions
		{
			/// <summary>
			/// Always copy the item to the target regardless of if it already exists or not
			/// </summary>
			AlwaysUpdate = 0, 

			/// <summary>
			/// Deploy once means only copy the item to the target if the item doesn't exist already
			/// </summary>
			DeployOnce = 1, 

			/// <summary>
			/// Never deploy will exclude the item from deployment (same as excluding the configuration)
			/// </summary>
			NeverDeploy = 2,
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// This method is called from the TDS controller to start the build process
		/// </summary>
		/// <param name="ctx"></param>
		internal static void BuildPackage(BuildContext ctx)
		{
			try
			{
				System.ComponentModel.LicenseManager.Validate(typeof(PackageBuilder), new PackageBuilder());
			}
			catch (System.ComponentModel.LicenseException ex)
			{
				Console.WriteLine("Sitecore Visual Studio Integration license error: {0}", ex.Message);
				return;
			}

			if (!string.IsNullOrEmpty(ctx.CullItemClass))
			{
				Type cullItemType;

				if (string.IsNullOrEmpty(ctx.CullItemsAssemblyPath))
				{
					cullItemType = Type.GetType(ctx.CullItemClass);
				}
				else
				{
					cullItemType = Assembly.LoadFrom(ctx.CullItemsAssemblyPath).GetType(ctx.CullItemClass);
				}

				if (cullItemType == null)
				{
					Console.WriteLine("Can not instantiate class '{0}' to cull items from project", ctx.CullItemClass);
					return;
				}

				ctx.CanIncludeItem = Activator.CreateInstance(cullItemType) as SollaRo.SitecoreProject.Tasks.Extensibility.ICanIncludeItem;

				if (ctx.CanIncludeItem == null)
				{
					Console.WriteLine("Class '{0}' doesn't implement type ICanIncludeItem", ctx.CullItemClass);
					return;					
				}
			}

			_knownPackageFilePaths.Clear();
			_tempFoldersToRemove.Clear();
			var diffCmds = new List<ICommand>();
			var includedItems = new HashSet<string>();

			// Start building the list of items that need to be deployed 
			ctx.DeployedItemList = new XElement("DeployedItems");
			
			// first build the source files from this project
			GetSitecoreItemCommands(diffCmds, ctx, ctx.ProjectFileFolder, ctx.TdsProject, includedItems);
			AddRolesToPackage(ctx, ctx.ProjectFileFolder, ctx.TdsProject);
			AddPostDeployActions(ctx, ctx.TdsProject);

			// now deal with any bundles
			foreach (var item in ctx.BundledProjects)
			{
				Console.WriteLine(" \nBundling items from project '{0}' into package", Path.GetFullPath(item.ProjectPath));
				GetSitecoreItemCommands(diffCmds, ctx, item.ProjectFolder, item.ProjectItems, includedItems);
				AddRolesToPackage(ctx, item.ProjectFolder, item.ProjectItems);
				AddPostDeployActions(ctx, item.ProjectItems);
			}

			ctx.DeployedItemList.Add(new XAttribute("RecursiveDeployAction", ctx.RecursiveDeployAction.ToString()));

			if (ctx.AddDateTimeToPackageName)
			{
				ctx.PackageName = string.Format("{0}_{1:" + ctx.PackageDateTimeFormat + "}", ctx.PackageName, DateTime.Now);
			}

			
			// If we are building a separate items and files update, we'll build the items first 
			if (ctx.SeperateFilesAndItems)
			{
				BuildPostDeploymentStep(diffCmds, ctx);

				// Get a list of commands that are distinct to generate the update
				diffCmds = GetDistinctCommands(diffCmds);

				// Build the update items from the list of commands
				var di = CreateDiffInfo(ctx, diffCmds, true);
				var packageFile = Path.Combine(ctx.PackageOutputDirectory, ctx.PackageName + ".scitems.update");
				Console.WriteLine("Building {0}", packageFile);
				PackageGenerator.GeneratePackage(di, packageFile);
				Console.WriteLine("Package {0} complete", packageFile);

				// Now clear the commands and build the files portion
				diffCmds.Clear();
			}

			// gather files 
			if (!string.IsNullOrEmpty(ctx.CompiledFiles) && !ctx.ExcludeCode)
			{
				GetPackageFiles(diffCmds, ctx);
			}

			// always include files from the referenced web.  at this point we only need to do it for the items bundle although in 
			// the future we may want to exclude it
			if (!ctx.SeperateFilesAndItems)
			{
				// only build the post deploy step if we don't have separate files and items.  if we do have separate
				// files and items the post deploy step is built for the items bundle
				BuildPostDeploymentStep(diffCmds, ctx);
			}

			if (!ctx.ExcludeCode)
			{
				foreach (var item in ctx.BundledProjects)
				{
					Console.WriteLine(" \nBundling files from project '{0}' into package", Path.GetFullPath(item.ProjectPath));
					AddContentFilesFromReferencedSourceWebProjects(ctx, diffCmds, item.ProjectItems);
				}
			}

			// In spite of the fact that we will still include items through this call, we can't guarantee 
			// distinct item/path combinations because the files we include might have files in it that could 
			// collide.  
			diffCmds = GetDistinctCommands(diffCmds);

			if (ctx.SeperateFilesAndItems)
			{
				FilterPostStepItemCommands(ctx);
				BuildPostDeploymentStep(diffCmds, ctx);
				
				if (!ctx.ExcludeCode)
				{
					// Build the items first then the files so that the custom install package install code works
					var di = CreateDiffInfo(ctx, diffCmds, true);
					var ip = Path.Combine(ctx.PackageOutputDirectory, ctx.PackageName + ".files.update");
					Console.WriteLine("Building {0}", ip);
					PackageGenerator.GeneratePackage(di, ip);
					Console.WriteLine("Package {0} complete", ip);

					diffCmds.Clear();
				}
			}
			else
			{
				var di = CreateDiffInfo(ctx, diffCmds, true);
				var packageFile = Path.Combine(ctx.PackageOutputDirectory, ctx.PackageName + ".update");
                Console.WriteLine("Building {0}", packageFile);
				PackageGenerator.GeneratePackage(di, packageFile);
				Console.WriteLine("Package {0} complete", packageFile);
			}

			// Cleanup commands =================================================================================
			foreach (var cmd in diffCmds)
			{
				if (cmd is IDisposable)
				{
					((IDisposable)cmd).Dispose();
				}
			}

			diffCmds.Clear();
			
			// Force garbage collection to kill off any running AddFileCommands that we used that have references to 
			// the temp files we added to the package.  This way we can remove the temp files.
			GC.Collect();
			GC.WaitForPendingFinalizers();

			// Cleanup temp folders
			try
			{
				Directory.Delete(ctx.PackageBuildTempFolder, true);

				foreach (var folder in _tempFoldersToRemove)
				{
					Directory.Delete(folder, true);
				}
			}
			catch (Exception)
			{
				Console.WriteLine("Warning: Failed to delete " + ctx.PackageBuildTempFolder);
			}
		}

		private static List<ICommand> GetDistinctCommands(List<ICommand> cmds)
		{
			var newlist = new List<ICommand>();

			foreach (var group in cmds.GroupBy(cmd => cmd.EntityID + cmd.EntityPath))
			{
				newlist.Add(group.First());

				foreach (var item in group.Skip(1))
				{
					// dispose of this command since we are not using it anymore 
					if (item is IDisposable)
					{
						((IDisposable)item).Dispose();
					}
				}
			}

			return newlist;
		}

		private static void FilterPostStepItemCommands(BuildContext ctx)
		{
			// removing all the child elements from the DeployedItemList that is used for post deployment actions
			ctx.DeployedItemList.Elements().Where(e => e.Name == "Role" || e.Name == "DeployTemplate"
				|| e.Name == "DeployedItem" || e.Name == "DeployField" || e.Name == "StandardValuesItem")
				.ToList().ForEach(e => e.Remove());
			var recursiveDeployAttribute = ctx.DeployedItemList.Attribute("RecursiveDeployAction");

			if (recursiveDeployAttribute != null)
			{
				recursiveDeployAttribute.Remove();
			}
		}

		/// <summary>
		/// Figure out what path we should pick up the files and gather items from
		/// </summary>
		/// <param name="cmds"></param>
		/// <param name="ctx"></param>
		/// <param name="sourceTDSProject"></param>
		private static void AddContentFilesFromReferencedSourceWebProjects(BuildContext ctx, List<ICommand> cmds, Project sourceTDSProject)
		{
			if (!string.IsNullOrEmpty(sourceTDSProject.GetPropertyValue("SourceWebProject"))
				|| sourceTDSProject.GetItems("SourceWebProjects").Any())
			{
				string sourceRootFolder;
				
				// we are using _PublishedWebsites for building files
				if (ctx.CompiledFiles.Contains("_PublishedWebsites"))
				{
					// In this case we are building into a _PublishedWebsites folder so we need to figure out the root folder of the project from the name
					var projectName = sourceTDSProject.GetPropertyValue("Name");
					var publishedWebsiteFolder = string.IsNullOrEmpty(projectName) ? Path.GetFileNameWithoutExtension(sourceTDSProject.FullPath) : projectName;
					sourceRootFolder = Path.Combine(Path.GetDirectoryName(ctx.CompiledFiles), publishedWebsiteFolder);
				}
				else 
				{
					// figure out the output path from the build
					var outputPath = sourceTDSProject.AllEvaluatedProperties.Where(pp => pp.Name == "OutputPath").Select(pp => pp.EvaluatedValue).FirstOrDefault();

					// if the output path doesn't exist, use the original assembly name to try and find the folder
					outputPath = outputPath ?? Path.GetFileNameWithoutExtension(sourceTDSProject.FullPath);

					// combine the full path so that it includes the root project folder
					sourceRootFolder = Path.Combine(Path.GetDirectoryName(sourceTDSProject.FullPath), outputPath);
				}

				if (string.IsNullOrEmpty(sourceRootFolder))
				{
					// we won't include any files from the project with files.  Items and other deploy settings will still be included
					return;
				}

				if (!Directory.Exists(sourceRootFolder))
				{
					throw new Exception(
						string.Format(
							"Could not find folder {0}. Please make sure the project {1} is build before building {2}", sourceRootFolder, 
							sourceTDSProject.FullPath, ctx.ProjectFilePath));
				}

				AddDirectoryToPackage(ctx, cmds, sourceRootFolder, "");
			}
			else
			{
				Console.WriteLine("Project {0} doesn't have a source web project. No files will be added for this project", sourceTDSProject.FullPath);
			}
		}

		private static void AddBinFiles(BuildContext ctx, List<ICommand> cmds, Project csProject, string tempFolder)
		{
			// try to find DLL from the properties
			var assemblyName = GetProjectProperty(csProject, "AssemblyName");

			if (string.IsNullOrEmpty(assemblyName))
			{
				// skip this project
				return;
			}

			assemblyName += ".dll";

			// checks for precompile outputs (sgen etc)
			var binaryOutputPath = GetProjectProperty(csProject, "OutputPath");

			if (string.IsNullOrEmpty(binaryOutputPath))
			{
				binaryOutputPath = string.Empty;
			}

			binaryOutputPath = Path.Combine(Path.GetDirectoryName(csProject.FullPath), binaryOutputPath);

			// create the bin folder in the temp direcotry 
			var targetFileName = Path.Combine(tempFolder, "bin");

			if (!Directory.Exists(targetFileName))
			{
				Directory.CreateDirectory(targetFileName);
			}

			targetFileName = Path.Combine(targetFileName, assemblyName);



			// look in known places for the DLL 
			var dllFile = Path.Combine(binaryOutputPath, assemblyName);

			if (File.Exists(dllFile))
			{
				Console.WriteLine("Found assembly {0}", dllFile);

				if (File.Exists(targetFileName))
				{
					Console.WriteLine("Warning: Assembly {0} is added from multiple projects. Please verify if this is correct.", dllFile);
				}

				File.Copy(dllFile, targetFileName, true);
			}

			// Cound be either GAC or "SourceAssemblies" property or some other place
			dllFile = Path.GetDirectoryName(Path.GetDirectoryName(ctx.CompiledFiles));
			dllFile = Directory.EnumerateFiles(dllFile, assemblyName, SearchOption.AllDirectories).FirstOrDefault();

			if (!string.IsNullOrEmpty(dllFile))
			{
				Console.WriteLine("Found assembly {0}", dllFile);

				if (File.Exists(targetFileName))
				{
					Console.WriteLine("Warning: Assembly {0} is added from multiple projects. Please verify if this is correct.", dllFile);
				}

				File.Copy(dllFile, targetFileName, true);
			}
		}

		private static string GetProjectProperty(Project csProject, string property)
		{
			return csProject.AllEvaluatedProperties.Where(p => p.Name == property).Select(p => p.EvaluatedValue).FirstOrDefault();
		}

		private static void AddPostDeployActions(BuildContext ctx, Project sourceTDSProject)
		{
			var postDeployActions = sourceTDSProject.GetItems("PostDeployAction")
				.Select(cs => new { TypeName = cs.EvaluatedInclude, Parameter = cs.GetMetadataValue("Parameter"), Order = cs.GetMetadataValue("Order") });

			foreach (var postDeployAction in postDeployActions)
			{
				Console.WriteLine("Adding post deploy action {0} to package", postDeployAction.TypeName);

				var actionElement = new XElement("PostDeployAction", new XAttribute("TypeName", postDeployAction.TypeName));

				if (postDeployAction.Parameter != null)
				{
					actionElement.Add(new XAttribute("Parameter", postDeployAction.Parameter));
				}
				actionElement.Add(new XAttribute("Order", string.IsNullOrEmpty(postDeployAction.Order) ? "999" : postDeployAction.Order));
				ctx.DeployedItemList.Add(actionElement);
			}
		}

		private static void AddRolesToPackage(BuildContext ctx, string projectFileFolder, Project sourceTDSProject)
		{
			var sitecoreRoles = sourceTDSProject.GetItems("SitecoreRole").Select(si => si.EvaluatedInclude);

			foreach (var sr in sitecoreRoles)
			{
				var itemText = File.ReadAllText(Path.Combine(projectFileFolder, sr));

				var role = SollaRo.SitecoreCommon.Data.Factory.GetRole(itemText);

				if (ctx.Verbose)
				{
					Console.WriteLine("Adding role {0}", role.RoleName);
				}

				var roleElement = new XElement("Role", new XAttribute("Name", role.RoleName), 
					new XCData(Convert.ToBase64String(Encoding.UTF8.GetBytes(itemText))));

				ctx.DeployedItemList.Add(roleElement);
			}
		}

		private static void GetPackageFiles(List<ICommand> cmds, BuildContext ctx)
		{
			var source = new DirectoryInfo(ctx.CompiledFiles);
			AddDirectoryToPackage(ctx, cmds, source.FullName, "");
		}

		private static void AddDirectoryToPackage(BuildContext ctx, List<ICommand> cmds, string rootPath, string relatedPath)
		{
			var sourcePath = Path.Combine(rootPath, relatedPath);

			if (!Directory.Exists(sourcePath))
			{
				Console.WriteLine(string.Format("Can not find directory {0}", sourcePath));

				return;
			}

			foreach (var sourceFilePath in Directory.GetFiles(sourcePath))
			{
				var fileName = Path.GetFileName(sourceFilePath);

				if (fileName.ToLower() != POST_PROCESSOR_DLL.ToLower())
				{
					var packageFilePath = Path.Combine(relatedPath, fileName).ToLower();

					if (_knownPackageFilePaths.Contains(packageFilePath))
					{
						Console.WriteLine("Skipping file {0}\\{1} since it is already in the package.", relatedPath, fileName);

						continue;
					}

					_knownPackageFilePaths.Add(packageFilePath);

					cmds.Add(BuildAddFileCommand(ctx, rootPath, relatedPath, fileName));
				}

				if (fileName.ToLower().EndsWith(".config"))
				{
					// this is a configuration file and we need to make sure it gets deployed even if it already exists
					var deployedItem = new XElement("ConfigFile");
					deployedItem.Add(new XAttribute("Path", Path.Combine(relatedPath, fileName)));
					ctx.DeployedItemList.Add(deployedItem);
				}
			}

			foreach (var sourceFolderPath in Directory.GetDirectories(sourcePath))
			{
				var folderName = Path.GetFileName(sourceFolderPath);
				AddDirectoryToPackage(ctx, cmds, rootPath, Path.Combine(relatedPath, folderName));
			}
		}

		private static AddFileCommand BuildAddFileCommand(BuildContext ctx, string rootPath, string relatedPath, string name)
		{
			if (ctx.Verbose)
			{
				Console.WriteLine("Adding file {0}\\{1}", relatedPath, name);
			}

			var afc = new AddFileCommand(new FileSystemDataItem(rootPath, relatedPath, name));
			afc.CollisionBehavior = CollisionBehavior.AlwaysOverwrite;
			return afc;
		}

		private static void BuildPostDeploymentStep(List<ICommand> cmds, BuildContext ctx)
		{
			var tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(tempPath);

			Directory.CreateDirectory(Path.Combine(tempPath, "bin"));
			Directory.CreateDirectory(Path.Combine(tempPath, "_DEV"));
			File.Copy(
				Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), 
					POST_PROCESSOR_DLL), 
				Path.Combine(tempPath, "bin\\SollaRo.SitecoreProject.PackageInstallPostProcessor.dll"));


			// closest thing that we have to a manifest right now
			ctx.DeployedItemList.Save(Path.Combine(tempPath, "_DEV\\DeployedItems.xml"));


			var diffCommand = new AddFileCommand(new FileSystemDataItem(tempPath, "bin", POST_PROCESSOR_DLL));
			diffCommand.CollisionBehavior = CollisionBehavior.AlwaysOverwrite;
			cmds.Add(diffCommand);

			diffCommand = new AddFileCommand(new FileSystemDataItem(tempPath, "_DEV", "DeployedItems.xml"));
			diffCommand.CollisionBehavior = CollisionBehavior.AlwaysOverwrite;
			cmds.Add(diffCommand);

			if (!string.IsNullOrEmpty(ctx.PackageBuildTempFolder))
			{
				_tempFoldersToRemove.Add(ctx.PackageBuildTempFolder);
			}

			ctx.PackageBuildTempFolder = tempPath;
		}

		private static DiffInfo CreateDiffInfo(BuildContext ctx, List<ICommand> cmds, bool includePostStep)
		{
			var diffInfo = new DiffInfo(cmds);
			diffInfo.PostStep = string.Empty;
			diffInfo.Title = ctx.PackageName;
			diffInfo.SetInstallMode(InstallMode.Install);
			diffInfo.Author = ctx.Author;
			diffInfo.Publisher = ctx.Publisher;
			diffInfo.Version = ctx.Version;

			if (includePostStep)
			{
				diffInfo.PostStep = "SollaRo.SitecoreProject.PackageInstallPostProcessor.DoPostDeployActions,SollaRo.SitecoreProject.PackageInstallPostProcessor.dll";
			}

			diffInfo.Readme = ctx.Readme;

			return diffInfo;
		}

		/// <summary>
		/// Get a list of commands needed to make the package 
		/// </summary>
		/// <param name="cmds">List of commands</param>
		/// <param name="ctx">Build context</param>
		/// <param name="projectFileFolder">Folder of the project holding the item files</param>
		/// <param name="sourceTDSProject">TDS project info</param>
		/// <param name="includedItems">Items already included from any project</param>
		private static void GetSitecoreItemCommands(
			List<ICommand> cmds, 
			BuildContext ctx, 
			string projectFileFolder, 
			Project sourceTDSProject, 
			HashSet<string> includedItems)
		{
			var sitecoreItems = sourceTDSProject.GetItems("SitecoreItem")
				.Select(si => new SitecoreItemInfo
				{ 
					ItemRelativePath = si.EvaluatedInclude,
					ItemDeployment =(ItemDeploymentOptions)ParseEnum(typeof(ItemDeploymentOptions), si.GetMetadataValue("ItemDeployment")),
					ExcludeItemFrom = GetExcludeItemFrom(si.GetMetadataValue("ExcludeItemFrom")),
					ChildItemSynchronization = (ChildItemSynchronizationOptions)ParseEnum(typeof(ChildItemSynchronizationOptions), si.GetMetadataValue("ChildItemSynchronization")), 
					DeployAlwaysFields = GetDeployAlwaysFields(si.GetMetadataValue("DeployAlwaysFields"))
				});

			var parents = new HashSet<string>();

			foreach (var sii in sitecoreItems)
			{
				if (sii.ExcludeItemFrom.Contains(ctx.ConfigurationToBuild))
				{
					// add item to our list of items we are excluding so that we can identify child items that
					// need to be removed as well
					parents.Add(Path.Combine(Path.GetDirectoryName(sii.ItemRelativePath), Path.GetFileNameWithoutExtension(sii.ItemRelativePath)));

					if (ctx.Verbose)
					{
						Console.WriteLine("Excluding item {0} from package", sii.ItemRelativePath);
					}

					continue;
				}

				var skipItem = false;

				// Make sure that we exclude a child item of a parent that is excluded
				foreach (var parent in GetParentPaths(sii.ItemRelativePath))
				{
					if (parents.Contains(parent))
					{
						Console.WriteLine("Excluding item {0} because the parent item was excluded", sii.ItemRelativePath);
						skipItem = true;
						break;
					}
				}

				if (skipItem)
				{
					continue;
				}

				sii.ItemRelativePath = sii.ItemRelativePath.Replace("%25", "%");

				var content = new ContentDataItem(projectFileFolder, Path.GetDirectoryName(sii.ItemRelativePath), Path.GetFileName(sii.ItemRelativePath));
				var id = content.DatabaseName + sii.ItemRelativePath;

				if (includedItems.Contains(id))
				{
					Console.WriteLine("Excluding item '{0}' because it is already included from another project.", sii.ItemRelativePath);
					continue;
				}

				var itemPath = Path.Combine(projectFileFolder, sii.ItemRelativePath);
				var parsedItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(File.ReadAllText(itemPath));

				if (ctx.CanIncludeItem != null && !ctx.CanIncludeItem.IncludeItemInBuild(ctx.CullItemParameters, parsedItem, itemPath))
				{
					var deployedItem = new XElement("DeployedItem",
						new XAttribute("Id", content.ItemID),
						new XAttribute("Name", content.Name), new XAttribute("Parent", content.ParentID),
						new XAttribute("Database", content.DatabaseName));
					deployedItem.Add(new XAttribute("ItemIneligible", "true"));

					if (sii.ChildItemSynchronization != ChildItemSynchronizationOptions.NoChildSynchronization)
					{
						deployedItem.Add(new XAttribute("KeepChildrenInSync", "true"));
					}

					ctx.DeployedItemList.Add(deployedItem);

					Console.WriteLine("Excluding item '{0}' because it isn't eligible for deployment", sii.ItemRelativePath);

					continue;
				}

				if (ctx.Verbose)
				{
					if (sii.ItemDeployment != ItemDeploymentOptions.NeverDeploy)
					{
						Console.WriteLine("Adding item {0} to package", sii.ItemRelativePath);
					}
					else
					{
						Console.WriteLine("Skipping item {0} because it is set to Never Deploy", sii.ItemRelativePath);
					}
				}

				if (sii.ItemDeployment != ItemDeploymentOptions.NeverDeploy)
				{
					includedItems.Add(id);
					var afic = new AddItemCommand(content);


					if (sii.ItemDeployment == ItemDeploymentOptions.DeployOnce)
					{
						afic.CollisionBehavior = CollisionBehavior.Skip;
					}
					else
					{
						afic.CollisionBehavior = CollisionBehavior.AlwaysOverwrite;
					}



					cmds.Add(afic);

					ProcessDeployAlwaysFields(ctx, sii, content, parsedItem);

					if (parsedItem.Name.ToLower() == "__standard values")
					{
						ProcessStandardValues(ctx, sii, content, parsedItem);
					}


					// make sure that the deploy always fields don't get copied into any XML output file
					parsedItem.RemoveLargeData();

					var deployedItem = new XElement("DeployedItem");
					deployedItem.Add(new XAttribute("Id", content.ItemID));
					deployedItem.Add(new XAttribute("Name", content.Name));
					deployedItem.Add(new XAttribute("Parent", content.ParentID));
					deployedItem.Add(new XAttribute("Database", content.DatabaseName));

					if (sii.ChildItemSynchronization != ChildItemSynchronizationOptions.NoChildSynchronization)
					{
						deployedItem.Add(new XAttribute("KeepChildrenInSync", "true"));
					}

					ctx.DeployedItemList.Add(deployedItem);
				}
			}
		}

		private static void ProcessStandardValues(BuildContext ctx, SitecoreItemInfo sii, ContentDataItem content, IItem parsedItem)
		{
			// We need to check the fields in the item.  If any are empty we have to set a flag 
			// so that we can set the zero length fields when we deploy the item.  This is due to 
			// reparsing the item from disk when we are running updates
			var deployedItem = new XElement("StandardValuesItem");
			deployedItem.Add(new XAttribute("Id", parsedItem.ID));
			deployedItem.Add(new XAttribute("Database", content.DatabaseName));

			foreach (var field in parsedItem.Fields)
			{
				var deployedField = new XElement("Field");
				deployedField.Add(new XAttribute("Id", field.ID));
				if (field.Version.HasValue)
				{
					deployedField.Add(new XAttribute("Version", field.Version));
				}
				if (!string.IsNullOrEmpty(field.Language))
				{
					deployedField.Add(new XAttribute("Language", field.Language));
				}

				if (field.Value == string.Empty)
				{
					deployedField.Add(new XAttribute("ZeroLengthField", "true"));
				}

				deployedItem.Add(deployedField);
			}

			ctx.DeployedItemList.Add(deployedItem);
		}

		private static void ProcessDeployAlwaysFields(BuildContext ctx, SitecoreItemInfo sii, ContentDataItem content, IItem parsedItem)
		{
			if (sii.DeployAlwaysFields.Any())
			{
				var fieldsByNameAndLanguage = GetFieldsByNameAndLanguage(parsedItem);

				foreach (var deployAlwaysField in sii.DeployAlwaysFields)
				{
					if (deployAlwaysField == "!ITEM_TEMPLATE!")
					{
						// we need to store the template ID and change it after we restore the default 
						// data from the serialized item otherwise the item will have an unknown Template and we will get errors
						// when restoring those items
						Console.WriteLine("Adding deploy template '{0}' for item {1}", parsedItem.TemplateName, sii.ItemRelativePath);

						var df = new XElement("DeployTemplate");
						df.Add(new XAttribute("ItemId", content.ItemID));
						df.Add(new XAttribute("TemplateId", parsedItem.Properties["template"]));
						df.Add(new XAttribute("Database", content.DatabaseName));
						ctx.DeployedItemList.Add(df);

						continue;
					}

					if (fieldsByNameAndLanguage.ContainsKey(deployAlwaysField))
					{
						Console.WriteLine("Adding deploy always field '{0}' for item {1}", deployAlwaysField, sii.ItemRelativePath);

						var field = fieldsByNameAndLanguage[deployAlwaysField];

						var deployedField = new XElement("DeployField");
						deployedField.Add(new XAttribute("ItemId", content.ItemID));
						deployedField.Add(new XAttribute("FieldName", field.Name));
						if (field.Language != null)
						{
							deployedField.Add(new XAttribute("FieldLanguage", field.Language));
						}
						deployedField.Add(new XAttribute("Database", content.DatabaseName));
						deployedField.Value = field.Value;
						ctx.DeployedItemList.Add(deployedField);
					}
				}
			}
		}

		private static string FixFileName(string fileName)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				// Fix how the path gets encoded for some reason, Visual Studio or Sitecore encode + and % in their paths.%28 == ( and %29 = )
				return fileName.Replace("%28", "(").Replace("%29", ")");
			}
			return "";
		}

		private static IEnumerable<string> GetParentPaths(string currentPath)
		{
			while (!string.IsNullOrEmpty((currentPath = Path.GetDirectoryName(currentPath))))
			{
				yield return currentPath;
			}
		}

		private static void SetReflectedProperty(Type fieldInfoType, object fieldInfo, string fieldName, object value)
		{
			var propertyInfo = fieldInfoType.GetProperty(fieldName);
			propertyInfo.SetValue(fieldInfo, value, null);
		}

		/// <summary>
		/// Create a dictionary of fields with name.language as the key
		/// </summary>
		/// <param name="parsedItem"></param>
		private static Dictionary<string, Field> GetFieldsByNameAndLanguage(IItem parsedItem)
		{
			var itemDictionary = new Dictionary<string, Field>();

			foreach (var field in parsedItem.Fields)
			{
				string key;

				if (string.IsNullOrEmpty(field.Language))
				{
					key = field.Name;
				}
				else
				{
					key = field.Name + "." + field.Language;
				}

				if (itemDictionary.ContainsKey(key))
				{
					if (itemDictionary[key].Version != null &&
						(field.Version != null && itemDictionary[key].Version < field.Version))
					{
						itemDictionary[key] = field;
					}
				}
				else
				{
					itemDictionary.Add(key, field);
				}
			}

			return itemDictionary;
		}

		private static IList<string> GetDeployAlwaysFields(string deployAlwaysFieldString)
		{
			return new List<string>(deployAlwaysFieldString.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries));
		}

		private static HashSet<string> GetExcludeItemFrom(string excludeItemFromString)
		{
			var configurations = excludeItemFromString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

			return new HashSet<string>(configurations);
		}

		private static object ParseEnum(Type enumType, string value)
		{
			try
			{
				return Enum.Parse(enumType, value);
			}
			catch (ArgumentException)
			{
				return Enum.Parse(enumType, Enum.GetName(enumType, 0));
			}
		}
	#endregion

		/// <summary>
		/// This method returns the license information and is defined by the ILicenseKeyProvider interface.  It gets called by the custom LicenseProvider 
		/// attribute we created.  In turn, the LicenseProvider attribute gets used by the System.ComponentModel.LicenseManager system by using 
		/// the LicenseProviderAttribute attribute above class PackageBuilder.  The attribute tells the LicenseManager which class is used to provide the 
		/// logic for finding the license keys.  All of this gets kicked off in the BuildPackage method where we call 
		/// System.ComponentModel.LicenseManager.Validate, passing in the type of the class.
		/// </summary>
		/// <returns></returns>
		public LicenseKeyInfo GetLicenseKeyInfo()
		{
			// This is defined in the HedgehogCommon assembly as an attribute on the assembly.  We are not using Key or Owner from this attribute, but we are using ProductName.
			var productFinderAtt = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false)[0] as SyreVanProductAttribute;

			if (productFinderAtt != null)
			{
				// We'll use ProductName to find our key, so use what is defined in the attribute on the executing assembly.
				var productName = productFinderAtt.ProductName;

				LicenseKeyInfo info = null;

				// Look in HKEY_LOCAL_MACHINE... SOFTWARE\SollaRo\{0}  {0}=productName, it will look in the WOW6432Node if necessary
				var productKey = OpenProductKey(productName, false);

				if (productKey != null)
				{
					using (productKey)
					{
						// Create a new LicenseKeyInfo and set the Key and Owner from the values in the LOCAL_MACHINE registry key.
						info = new LicenseKeyInfo();
						info.Key = (string)productKey.GetValue(KEY_VALUE_NAME);
						info.Owner = (string)productKey.GetValue(OWNER_VALUE_NAME);
					}
				}


				// If we didn't find the key in LOCAL_MACHINE, look in the executing directory for a file named TdsLicense.config.  
				// This file will look like this:
				/*
					<?xml version="1.0" encoding="utf-8" ?>
					<license owner="{OWNER}" key="{KEY}"/>

					{OWNER} and {KEY} are the registered owner and the key to use for gated features in the vsix, which includes all of the Visual Studio features.
				*/
				if (null == info)
				{
					try
					{
						// Get the directory of the executing code.
						var fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
						var execDir = fi.Directory.FullName;

						// Look for the license file, set the values from the file.
						var licenseFile = execDir + "\\TdsLicence.config";

						if (!File.Exists(licenseFile))
						{
							licenseFile = execDir + "\\TdsLicense.config";
						}

						if (File.Exists(licenseFile))
						{
							var doc = XDocument.Load(licenseFile);
							var owner = doc.Root.Attribute(OWNER_VALUE_NAME);
							var key = doc.Root.Attribute(KEY_VALUE_NAME);

							if (owner != null && key != null)
							{
								info = new LicenseKeyInfo();
								info.Owner = owner.Value;
								info.Key = key.Value;
							}
						}
						else
						{
							// get info from environment variables
							info = new LicenseKeyInfo();
							info.Owner = Environment.GetEnvironmentVariable(OWNER_ENVIRONMENT_VARIABLE) ?? Environment.GetEnvironmentVariable(OWNER_ENVIRONMENT_VARIABLE.ToUpper());
							info.Key = Environment.GetEnvironmentVariable(KEY_ENVIRONMENT_VARIABLE) ?? Environment.GetEnvironmentVariable(KEY_ENVIRONMENT_VARIABLE.ToUpper());

							if (string.IsNullOrEmpty(info.Key) || string.IsNullOrEmpty(info.Owner))
							{
								info = null;
							}
						}
					}
					catch (Exception)
					{
						// If something fails, just set info to null
						info = null;
					}
				}

				// If we can't find the Owner and Key, we didn't find license info, raise an exception, this should just be its own type of exception.
				if (null == info)
				{
					throw new HedgehogLicenseException("Can't find product key");
				}

				return info;
			}

			// The GetCustomAttributes statement above will throw an exception if the product attribute isn't found.
			return new LicenseKeyInfo();
		}

		/// <summary>
		/// Opens the current user's subkey for the specified product name path
		/// </summary>
		/// <param name="productName"></param>
		/// <param name="writable"></param>
		/// <returns></returns>
		private static RegistryKey OpenUserProductKey(string productName, bool writable)
		{
			try
			{
				RegistryKey result = null;

				using (var softwareKey = Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY_NAME, writable))
				{
					var hedgehogKey = softwareKey.OpenSubKey(SOLLARO_KEY_NAME, writable);

					if (hedgehogKey == null)
					{
						// Create so we don't get a null in the path and we don't get an error
						hedgehogKey = softwareKey.CreateSubKey(SOLLARO_KEY_NAME);
					}

					using (hedgehogKey)
					{
						var productKey = hedgehogKey.OpenSubKey(productName, writable);

						if (productKey == null && writable) // only create when writing
						{
							// Create so we don't get a null in the path and we don't get an error.
							productKey = hedgehogKey.CreateSubKey(productName);
						}

						result = productKey;
					}
				}

				if (result != null)
				{
					return result;
				}

				throw new HedgehogLicenseException("Can't find product key");
			}
			catch (Exception ex)
			{
				throw new HedgehogLicenseException("Can't find product key", ex);
			}
		}

		private static RegistryKey OpenProductKey(string productName, bool writable)
		{
			try
			{
				RegistryKey result = null;

				using (var softwareKey = Registry.LocalMachine.OpenSubKey(SOFTWARE_KEY_NAME))
				{
					var sollaRoKeyName = SOLLARO_KEY_NAME;

					// IntPtr.Size is 4 bytes (32-bit), 8 bytes 64-bit
					if (IntPtr.Size == 8)
					{
						sollaRoKeyName = SOLLARO_KEY_NAME_64;
					}

					var hedgehogKey = softwareKey.OpenSubKey(sollaRoKeyName);
					if (hedgehogKey == null)
					{
						// Create so we don't get a null in the path and we don't get an error
						hedgehogKey = softwareKey.CreateSubKey(sollaRoKeyName);
					}

					using (hedgehogKey)
					{
						var productKey = hedgehogKey.OpenSubKey(productName, writable);

						if (productKey == null && writable) // only create when writing
						{
							// Create so we don't get a null in the path and we don't get an error.
							productKey = hedgehogKey.CreateSubKey(productName);
						}

						result = productKey;
					}
				}

				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
