using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EnvDTE;
using EnvDTE80;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using System.IO;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	class SingleFileCodeGenService : ICodeGenerationService
	{
		#region private vars
		private DTE2 _dte;
		private ILogger _logger;
		private IModelBuilder _modelBuilder;
		private ICodeGenerationEngine _engine;
		private ICodeWriter _writer;

		private GlobalSettings _settings;
		private ICodeGenStatus _status;
		private IProjectResourceProvider _resourceProvider;

		// these two values cannot be computed except through visual studio
		private string _defaultNamespace;
		private string _targetFile;
		private Project _targetProject;

		#endregion

		public SingleFileCodeGenService(ILogger logger, GlobalSettings globalSettings,
			ICodeGenStatus status, IProjectResourceProvider resourceProvider)
		{
			_dte = (DTE2)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE));
			_logger = logger;
			_status = status;
			_resourceProvider = resourceProvider;
			_modelBuilder = new ModelBuilder(resourceProvider.GetAdditionalProperties(), globalSettings);
			_engine = new CodeGenerationEngine(_logger, resourceProvider);

			_writer = new CodeWriter(_dte, _logger);
			_settings = globalSettings;

			// now pull out the default namespace
			_targetProject = VSIP.Solution.GetProject(_settings.TargetProjectName);
			if (_targetProject == null)
				throw new InvalidOperationException(string.Format(Resources.ExceptionTargetProjectNotFound, _settings.TargetProjectName));

			_defaultNamespace = resourceProvider.GetProjectDefaultNamespace(_settings.TargetProjectName);

			// and get the target file
			string targetProjectPath = Path.GetDirectoryName(_settings.TargetProjectPath);
			_targetFile = Path.Combine(targetProjectPath, globalSettings.TargetFileName);
		}

		public bool Generate(CodeGenDataSource datasource)
		{
			// we need to keep track of all the data for all items so we can store
			// it in one single resource file
			_engine.StartCodeGen();

			ClearOldCachedFiles(datasource.DeletedItems);
			var changed = GetItemsToRegenerate(datasource).ToList();

			const int errorLimit = 25;
			bool showedManyCodeGenErrorMessage = false;
			foreach (var itemId in changed)
			{
				var item = datasource.GetReferencedItem(itemId);

				if (item == null)
					continue;

				SitecoreItem model;

				if (item is TemplateItem)
					model = _modelBuilder.BuildTemplate(item as TemplateItem, datasource,
						_settings.FieldsForCodeGen);
				else
					model = _modelBuilder.BuildItem(item, datasource,
						_settings.FieldsForCodeGen);

				var metaData = datasource.Metadata[item.ID];
				var t4File = GetT4File(metaData);

				var cgDefinition = new CodeGenerationArgs()
				{
					T4TemplateFullFileName = t4File,
					DefaultNamespace = _defaultNamespace
				};

				string code = _engine.Create(model, cgDefinition);

				CacheFile(itemId, code);

				if (!showedManyCodeGenErrorMessage &&
					_engine.Errors.Count > errorLimit)
				{
					if (!_logger.ContinueWithExcessiveCodeGenErrors())
						break;

					showedManyCodeGenErrorMessage = true;
				}
			}

			var sparseCachedResults = new StringBuilder();

			if (_settings.HasGlobalTemplate)
			{
				// the global transformation is always applied last
				var globalTfm = _engine.ApplyGlobalTransformation(_settings,
					_defaultNamespace);

				// the actual T4 file could have no output, in which case don't inject
				// whitespace into the file and potentialy break the csproj file
				if (!string.IsNullOrEmpty(globalTfm))
					sparseCachedResults.Append(globalTfm);
			}

			// Actually joining all the files from the generation cache is
			// where the fun takes place.  A new value is checked into the cache
			// every time an item in the treeview changes.  StringBuilder is used
			// because we can't hash out the whole generated file in memory when
			// it could be hundreds of megabytes. (not as big of a deal now that
			// file level code gen is not the norm)
			foreach (var itemId in
				datasource.ItemIds.OrderBy
					(ti => ti)) //just order the items for more consistent output during multiple runs)
			{
				if (File.Exists(GetCachedFilePath(itemId)))
					sparseCachedResults.Append(ReadCache(itemId));
			}

			// initialize the challenge of writing the complete output file
			var outputTarget = new CodeOutputTarget()
			{
				Project = _targetProject,
				GeneratedFileName = _targetFile
			};

			_writer.WriteCode(sparseCachedResults.ToString(), outputTarget);

			_engine.CompleteCodeGen();

			return !_engine.Errors.Any();
		}

		/// <summary>
		/// The project's item nodes that get code generated (a code generation template set on them or
		/// above them, or the project's base transform file) whose generated code is not in the render
		/// cache, or is older than the item file.
		/// </summary>
		public IEnumerable<SitecoreItemNode> FindAllChangedCodeGenFiles(SitecoreProjectNode project)
		{
			var changed = new List<SitecoreItemNode>();
			foreach (var node in project.Cache.SitecoreCache.GetItemNodes())
			{
				var templateNode = node.CalculatedCodeGenTemplateNode;
				if (templateNode == null ? string.IsNullOrEmpty(project.BaseTransformFile) : templateNode.CodeGenTemplate == "<None>")
					continue;

				var entry = project.Cache.SitecoreCache.GetCacheEntry(node);
				if (entry == null)
					continue;

				var cacheFile = GetCachedFilePath(entry.Id);
				if (!File.Exists(cacheFile) || File.GetLastWriteTimeUtc(cacheFile) < File.GetLastWriteTimeUtc(node.ItemFilePath))
					changed.Add(node);
			}
			return changed;
		}

		/// <summary>
		/// Writes the models of the data source's templates to a file other projects can reference for
		/// their code generation (CodeGenReferenceFile).
		/// </summary>
		public bool ExportCodeGenFile(CodeGenDataSource datasource, string fileName)
		{
			var templates = new List<SitecoreTemplate>();
			foreach (var itemId in datasource.ItemIds)
			{
				var template = datasource.GetReferencedItem(itemId) as TemplateItem;
				if (template == null)
					continue;

				_status.SetProgress(template.Path, datasource.ItemIds.Count(), templates.Count);
				templates.Add(_modelBuilder.BuildTemplate(template, datasource, _settings.FieldsForCodeGen));
			}
			_status.ClearProgress();

			using (var stream = new FileStream(fileName, FileMode.Create))
			{
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, templates.ToArray());
			}

			_logger.Write("Exported {0} templates to {1}", templates.Count, fileName);
			return !_engine.Errors.Any();
		}

		private string GetT4File(ActionableNode node)
		{
			try
			{
				if (string.IsNullOrEmpty(node.CodeGenTemplate))
					throw new InvalidOperationException(string.Format(
						Resources.ExceptionNoT4Template, node.SitecoreItemFilePath));

				string t4File = System.IO.Path.Combine(_settings.ProjectFolder,
					_resourceProvider.GetT4TemplatePath(node.CodeGenTemplate));

				if (!System.IO.File.Exists(t4File))
					throw new InvalidOperationException(string.Format(
						Resources.ExceptionT4TemplateNotFound, t4File,
						node.SitecoreItemFilePath, node.TemplateSourcePath));

				return t4File;
			}
			catch (InvalidOperationException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(string.Format(
					Resources.ErrorOpeningTemplate, node.CodeGenTemplate,
					node.SitecoreItemFilePath, node.TemplateSourcePath, ex.Message), ex);
			}
		}

		private IEnumerable<Guid> GetItemsToRegenerate(CodeGenDataSource datasource)
		{
			// Contains the item ids of content items that need to be generated.  As
			// long as all items were correctly cached during the code gen process to
			// the file system, then each and every item will be represented by a
			// cached generated code file
			var changes = new HashSet<Guid>();

			// first we check for people who don't even have a cache entry
			// in the file system
			foreach (var itemId in datasource.ItemIds)
			{
				var cacheFile = GetCachedFilePath(itemId);

				if (!File.Exists(cacheFile))
					changes.Add(itemId);
			}
			
			// then we mark all marked as 'saved' items as needing to be re-gen'x
			foreach (var itemId in datasource.ModifiedItems)
			{
				changes.Add(itemId);
			}

			return changes;
		}

		// removes the cached generated code of items that no longer exist
		private void ClearOldCachedFiles(IEnumerable<Guid> itemIds)
		{
			foreach (var itemId in itemIds)
			{
				var cacheFile = GetCachedFilePath(itemId);

				if (File.Exists(cacheFile))
					File.Delete(cacheFile);
			}
		}

		private void CacheFile(Guid itemId, string content)
		{
			if (!Directory.Exists(_settings.CacheDir))
				Directory.CreateDirectory(_settings.CacheDir);

			File.WriteAllText(GetCachedFilePath(itemId), content);
		}

		private string ReadCache(Guid itemId)
		{
			return File.ReadAllText(GetCachedFilePath(itemId));
		}

		private string GetCachedFilePath(Guid id)
		{
			return Path.Combine(_settings.CacheDir, GetCachedFileName(id));
		}

		private string GetCachedFileName(Guid id)
		{
			return id.ToString("N") + ".txt";
		}
	}
}
