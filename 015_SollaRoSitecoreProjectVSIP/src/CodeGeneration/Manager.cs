/*
 * Collects changed Sitecore item nodes in one static table keyed by item path and turns them into
 * code generation runs, one generated file per project. Callers flag nodes through FlagChange,
 * then call ExecuteGeneration, which adds every cached item, builds a data source from the flags
 * and the templates of referenced projects, and passes it to the generation service. After a run
 * it may walk referencing projects, flag templates that inherit from changed ones, and run
 * generation for those projects too. A background thread can queue whole-project regeneration
 * until the solution has finished loading, handing each project to the UI thread.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using SollaRo.Controls;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

#endregion

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    internal static class Manager
    {
        /// <summary>
        /// Shared by all projects, keyed by SitecorePath. Entries are removed per project after
        /// ExecuteGeneration, or all at once by RegenerateAllChangedFiles and ClearAllChanges.
        /// </summary>
        private static Dictionary<string, ActionableNode> _nodes = new Dictionary<string, ActionableNode>();
        /// <summary>
        /// While true, ExecuteGeneration skips generation and the dependent walk and keeps its
        /// flags, so changes pile up until generation is resumed.
        /// </summary>
        private static bool _codeGenerationSuspended;
        /// <summary>
        /// Null when no worker is running. It is set by QueueRegenerateAllChangedFiles and reset by
        /// DeferRegenerateCode, both under _regenerateCodeLock.
        /// </summary>
        private static System.Threading.Thread _regenerateCodeThread;
        /// <summary>
        /// Passed into ExecuteGeneration so the "rebuild dependants" question is asked at most once
        /// for all calls that share the same context.
        /// </summary>
        internal class ExecuteCodeGenContext
        {
            /// <summary>
            /// Gets or sets a value indicating whether last Rebuild Dependent Responses
            /// </summary>
            public bool? LastRebuildDependentResponse { get; set; }
        }

        public static void SuspendCodeGeneration(bool suspend)
        {
            _codeGenerationSuspended = suspend;
        }

        /// <summary>
        /// Flags the newly modified item for code generation on SAVE event when the current 
        ///      module project has enableCodeGeneration attribute set to true.
        /// </summary>
        /// <param name="node">The SitecoreItemNode node to be flagged for code generation processing.
        /// </param>
        /// <param name="action">The Actions enumeration flag for action to take while processing code generation</param>
        ///
        public static void FlagChange(SitecoreItemNode node, Actions action)
        {
            // A node with no code generation template is dropped (Delete) when the project also
            // has no base transform file. A node whose template is set to "<None>" is always
            // dropped.
            var calculatedCodeGenTemplateNode = node.CalculatedCodeGenTemplateNode;
            if (calculatedCodeGenTemplateNode == null)
            {
                if (string.IsNullOrEmpty(((SitecoreProjectNode)node.ProjectMgr).BaseTransformFile))
                {
                    action = Actions.Delete;
                }
            }
            else if (calculatedCodeGenTemplateNode.CodeGenTemplate == "<None>")
            {
                action = Actions.Delete;
            }

            // A new path is tracked only if the project cache knows the node, so nodes without a
            // cache entry are silently ignored.
            if(!_nodes.ContainsKey(node.SitecorePath))
            {
                // only track nodes that have a cache entry.
                if (((SitecoreProjectNode)node.ProjectMgr).Cache.SitecoreCache.GetCacheEntry(node) != null)
                {
                    _nodes.Add(node.SitecorePath, new ActionableNode(node, action));
                }
            }
            else if(action != Actions.ReadFromCache)
            {
                var changedNode = _nodes[node.SitecorePath];
                if (changedNode.Action != Actions.Delete)
                {
                    changedNode.Action = action;
                }
            }
            
            // if we are trying to deal with a deleted item, we need to flag any dependent templates
            if (action == Actions.Delete || action == Actions.Create)
            {
                // Even a ReadFromCache call reaches here if the rules above turned it into Delete.
                // The node itself and its dependants are then added as Update only where no entry
                // exists yet.
                var dependentTemplates = GetDependentTemplates(node);

                foreach(var template in dependentTemplates)
                {
                    if(!_nodes.ContainsKey(template.SitecorePath))
                    {
                        _nodes.Add(template.SitecorePath, new ActionableNode(template, Actions.Update));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the node plus its cached child items (when it has a code generation template),
        /// the owning template when the node is an item field, and every template that inherits
        /// from any of these, directly or through a chain.
        /// </summary>
        private static IEnumerable<SitecoreItemNode> GetDependentTemplates(SitecoreItemNode node)
        {
            var cache = ((SitecoreProjectNode)node.ProjectMgr).Cache.SitecoreCache;
            // Keyed by cache ID, so each template is collected once even when it is reached by
            // several routes.
            var dependentTemplates = new Dictionary<Guid, SitecoreItemNode>();

            if (cache != null)
            {
                // need to add child items if we are dealing with a base template
                if(node.CalculatedCodeGenTemplateNode != null)
                {
                    // need to update child items
                    AddChildItems(cache, dependentTemplates, node);
                }

                // need to add the sitecore template as a dependent item if we are dealing with template field for item itself (i.e. in the case of Name, Avatar, etc.)
                if(node.IsItemField())
                {
                    // An item field sits two levels below its template (template, then section,
                    // then field), so the grandparent is checked.
                    var templateItem = node.Parent.Parent as SitecoreItemNode;
                    if(templateItem != null && ((SitecoreProjectNode)node.ProjectMgr).Cache.SitecoreCache.IsTemplate(templateItem))
                    {
                        var templateItemCacheEntry = cache.GetCacheEntry(templateItem);
                        dependentTemplates.Add(templateItemCacheEntry.Id, templateItem);
                    }
                }

                // Breadth-first walk. Each dequeued item adds the templates that list its ID among
                // their base templates. For example, if B derives from the node and C derives from
                // B, the queue goes [node] → [B] → [C], and all three are collected.
                List<SitecoreItemNode> itemsQueue = new List<SitecoreItemNode>();
                itemsQueue.Add(node);

                while(itemsQueue.Count != 0)
                {
                    var item = itemsQueue[0];
                    itemsQueue.RemoveAt(0);

                    var itemCache = cache.GetCacheEntry(item);
                    // Items already in the dictionary are not expanded again. This stops the walk
                    // on circular inheritance, but it also means children already added by
                    // AddChildItems are neither expanded nor added a second time.
                    if (itemCache != null && !dependentTemplates.ContainsKey(itemCache.Id))
                    {
                        itemsQueue.AddRange(cache.GetTemplateItemNodes().Where(t => t.GetBaseTemplateIds().Contains(itemCache.Id)));
                        dependentTemplates.Add(itemCache.Id, item);
                    }
                }
            }
            return dependentTemplates.Values.ToList();
        }

        /// <summary>
        /// Depth-first recursion over the whole subtree under the node, collecting every child that
        /// has a cache entry.
        /// </summary>
        private static void AddChildItems(SitecoreCache cache, Dictionary<Guid, SitecoreItemNode> dependentTemplates, SitecoreItemNode node)
        {
            // 1:M child item checking
            for(var child = node.FirstChild as SitecoreItemNode; child != null; child = child.NextSibling as SitecoreItemNode)
            {
                var cacheEntry = cache.GetCacheEntry(child);
                if(cacheEntry != null)
                {
                    // When two items share an ID, a warning naming both paths is written, and the
                    // second item and its subtree are skipped.
                    if(dependentTemplates.ContainsKey(cacheEntry.Id))
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCodeGenerationDuplicateIDs, dependentTemplates[cacheEntry.Id].SitecorePath, child.SitecorePath);
                    }
                    else
                    {
                        dependentTemplates.Add(cacheEntry.Id, child);
                        AddChildItems(cache, dependentTemplates, child);
                    }
                }
            }
        }

        /// <summary>
        /// Executes the generation of the currently registered and flagged  
        ///     code generation items for the current module project.
        /// </summary>
        /// <param name="project">
        /// A Sitecore project node
        /// </param>
        /// <param name="rebuildDependants">
        /// Automatically set to rebuild all dependents.
        /// </param>
        /// <param name="promptForDependentRebuild">
        /// Automatically prompt to ask to rebuild all dependents.
        /// </param>
        internal static void ExecuteGeneration(SitecoreProjectNode project, IEnumerable<KeyValuePair<string, ActionableNode>> baseTemplates = null, bool rebuildDependants = false, bool promptForDependentRebuild = true, ExecuteCodeGenContext context = null)
        {
            // All failures, including a missing target project in CreateCodeGenService, are
            // written to the output window and shown in a message box instead of being rethrown.
            try
            {
                if (project.EnableCodeGeneration && !_codeGenerationSuspended)
                {
                    if (CheckCodeGenParameters(project))
                    {
                        var codeGenService = CreateCodeGenService(project);

                        // Adds every cached item of the project so the data source sees the whole
                        // project. Entries already flagged keep their action (see FlagChange).
                        foreach (var item in project.Cache.SitecoreCache.GetItemNodes())
                        {
                            FlagChange(item, Actions.ReadFromCache);
                        }
                        
                        var dataSource = CreateDataSource(project, baseTemplates);
                        if (!codeGenService.Generate(dataSource))
                        {
                            Support.ShowMessage(Resources.WarningErrosDuringCodeGeneration, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }

                    // Runs even when CheckCodeGenParameters failed above. Dependent projects are
                    // still offered a rebuild.
                    var referencingProjects = GetReferencingProjects(project);
                    if (promptForDependentRebuild && referencingProjects.Any())
                    {
                        // rebuildDependants passed as true skips the question. Recursive calls
                        // pass it on, so nested runs do not ask again.
                        if (!rebuildDependants)
                        {
                            //// prompt user only once for currently cached reply
                            if (context != null && context.LastRebuildDependentResponse.HasValue)
                            {
                                rebuildDependants = context.LastRebuildDependentResponse.Value;
                            }
                            else
                            {
                                var result = Support.ShowQuestionMessage(Resources.MessageCodeGeneDependants, MessageBoxButtons.YesNo, 10019);
                                rebuildDependants = (result == DialogResult.Yes);
                                if (context != null)
                                {
                                    context.LastRebuildDependentResponse = rebuildDependants;
                                }
                            }
                        }

                        if (rebuildDependants)
                        {
                            // Collects this project's templates flagged Delete or Update, then
                            // adds the caller's baseTemplates. The list grows as it is passed down
                            // through the recursion.
                            List<KeyValuePair<string, ActionableNode>> deletedOrModifiedTemplates = _nodes.Where(x => x.Value.IsTemplate && x.Value.Node.ProjectMgr == project && (x.Value.Action == Actions.Delete || x.Value.Action == Actions.Update)).ToList();
                            if (baseTemplates != null)
                            {
                                deletedOrModifiedTemplates.AddRange(baseTemplates);
                            }

                            var templatesToExamineQueue = new Queue<Guid>();

                            foreach (var deletedOrModifiedTemplate in deletedOrModifiedTemplates)
                            {
                                // Entries are queued unless they are deletions of non-templates.
                                // Entries taken from _nodes are templates, so only baseTemplates
                                // entries can be filtered out here.
                                if (deletedOrModifiedTemplate.Value.Action != Actions.Delete || deletedOrModifiedTemplate.Value.IsTemplate)
                                {
                                    templatesToExamineQueue.Enqueue(deletedOrModifiedTemplate.Value.SitecoreID);
                                }
                            }

                            // Pool of every cached template in all referencing projects, paired
                            // with its node, searched below by base template ID.
                            var unprocessedTemplateInProject = new Dictionary<SitecoreCache.CacheEntry, SitecoreItemNode>();
                            foreach(var referencingProject in referencingProjects)
                            {
                                var cache = referencingProject.Cache.SitecoreCache;
                                var templateItemNodes = cache.GetTemplateItemNodes();
                                foreach(var templateItemNode in templateItemNodes)
                                {
                                    var cacheEntry = cache.GetCacheEntry(templateItemNode);
                                    if (cacheEntry != null)
                                    {
                                        unprocessedTemplateInProject.Add(cacheEntry, templateItemNode);
                                    }
                                }
                            }

                            var dependents = new List<KeyValuePair<SitecoreCache.CacheEntry, SitecoreItemNode>>();
                            // Breadth-first search for templates that inherit, at any depth, from
                            // a changed template. Each match is taken out of the pool, so a
                            // template is found at most once and circular inheritance cannot loop
                            // forever.
                            while (templatesToExamineQueue.Count > 0)
                            {
                                var template = templatesToExamineQueue.Dequeue();

                                var tempDependents = unprocessedTemplateInProject.Where(x => x.Key.BaseTemplateIds.Contains(template)).ToList();

                                foreach (var dependent in tempDependents)
                                {
                                    dependents.Add(dependent);

                                    unprocessedTemplateInProject.Remove(dependent.Key);      // remove so we don't get into circular reference loop, faster to find

                                    templatesToExamineQueue.Enqueue(dependent.Key.Id);
                                }
                            }

                            foreach (var referencingProject in referencingProjects)
                            {
                                // The query is lazy and filters the full dependents list again
                                // each time it is enumerated.
                                var projectModifiedItems = dependents.Where(x => x.Value.ProjectMgr == referencingProject);

                                if (projectModifiedItems.Any())
                                {
                                    // Drops the current project's flags before flagging the
                                    // dependants. The changed templates already survive in the
                                    // deletedOrModifiedTemplates list, which is passed to the
                                    // recursive call as baseTemplates.
                                    ClearNodesForProject(_nodes, project);

                                    foreach (var projectModifiedItem in projectModifiedItems)
                                    {
                                        FlagChange(projectModifiedItem.Value, Actions.Update);
                                    }

                                    // The recursive call gets no context, and
                                    // promptForDependentRebuild is true, so it may walk on to
                                    // projects that reference referencingProject.
                                    ExecuteGeneration(referencingProject, deletedOrModifiedTemplates, rebuildDependants, true);
                                    ClearNodesForProject(_nodes, referencingProject);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(e);
                Support.ShowMessage(string.Format(Resources.CodeGenError, e.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // While generation is suspended, the flags are kept so a later run can still use
                // them.
                if (!_codeGenerationSuspended)
                {
                    ClearNodesForProject(_nodes, project);
                }
            }
        }

        /// <summary>
        /// The keys are copied to a list first because the dictionary cannot be changed while it is
        /// being enumerated.
        /// </summary>
        static void ClearNodesForProject(Dictionary<string, ActionableNode> nodes, SitecoreProjectNode project)
        {
            var keysToRemove = nodes.Where(kvp => kvp.Value.Node.ProjectMgr == project).Select(kvp => kvp.Key).ToList();
            keysToRemove.ForEach(k => nodes.Remove(k));
        }

        /// <summary>
        /// Generates and returns a code generation service object for the specified 
        ///     module project.
        /// </summary>
        /// <param name="project">The Sitecore Node project.</param>
        /// <returns>
        /// A new SingleFileCodeGenService object that manages generating the single global 
        ///     code generation file for the given Sitecore project.
        /// </returns>
        private static ICodeGenerationService CreateCodeGenService(SitecoreProjectNode project)
        {
            // Only the target project lookup runs through the UI thread. The rest of the settings
            // come from the project node's properties.
            DTE2 dte2 = (DTE2)Package.GetGlobalService(typeof(SDTE));
            ILogger logger = new OutputWindowLogger(TDSConstants.LOGGER_OUTPUT_WINDOW);
            GlobalSettings globalSettings = new GlobalSettings();
            globalSettings.TargetProjectName = project.CodeGenTargetProject;
            globalSettings.TargetFileName = project.CodeGenFile;
            globalSettings.ProjectFolder = project.ProjectFolder;

            IProjectResourceProvider resourceProvider = new VisualStudioProjectResourceProvider(dte2, project.Cache.SitecoreCache, project);
            if (!string.IsNullOrEmpty(project.HeaderTransformFile))
            {
                // The header transform is used only when set, and its path is resolved through the
                // resource provider relative to the project folder.
                globalSettings.GlobalTemplateFullName = System.IO.Path.Combine(globalSettings.ProjectFolder, resourceProvider.GetT4TemplatePath(project.HeaderTransformFile));
            }
            globalSettings.RootNamespace = project.BaseNamespace;
            // The render cache always goes to obj\T4RenderCache below the project folder.
            globalSettings.CacheDir = System.IO.Path.Combine(project.ProjectFolder, "obj\\T4RenderCache");    // render cache output in project obj folder by default
            globalSettings.TDSProjectName = project.Caption;
            globalSettings.TDSProjectPath = System.IO.Path.Combine(project.ProjectFolder, project.ProjectFile);
            globalSettings.FieldsForCodeGen = project.FieldsForCodeGen;

            Project targetProject = null;
            Support.DispatchToUIThread(() => { targetProject = Utils.Solution.GetProject(globalSettings.TargetProjectName); });
            // If the named target project is not in the solution, an InvalidOperationException is
            // thrown. ExecuteGeneration and RegenerateAllChangedFiles catch it and show it to the
            // user.
            if (targetProject == null)
            {
                throw new InvalidOperationException(Resources.ErrorCodeGenProjectNotFound);
            }
            
            globalSettings.TargetProjectPath = targetProject.FileName;
            return new SingleFileCodeGenService(logger, globalSettings, new VisualStudioCodeGenStatus(), resourceProvider);
        }

        /// <summary>
        /// Processes and regenerates all changed code generation files
        /// in the Sitecore project.
        /// </summary>
        /// <param name="project"></param>
        internal static void RegenerateAllChangedFiles(SitecoreProjectNode project)
        {
            try
            {
                // Unlike ExecuteGeneration, this path ignores _codeGenerationSuspended.
                if (project.EnableCodeGeneration && CheckCodeGenParameters(project))
                {
                    var codeGenService = CreateCodeGenService(project);

                    var itemsToRegenerate = codeGenService.FindAllChangedCodeGenFiles(project);
                    if (itemsToRegenerate.Any())
                    {
                        // Changed files are flagged Update first, so the following ReadFromCache
                        // pass cannot override them.
                        foreach (var itemNode in itemsToRegenerate)
                        {
                            FlagChange(itemNode, Actions.Update);
                        }

                        foreach (var item in project.Cache.SitecoreCache.GetItemNodes())
                        {
                            FlagChange(item, Actions.ReadFromCache);
                        }

                        // An empty array stands for "no base templates". Referenced templates are
                        // then excluded only if they are already in the data source.
                        var dataSource = CreateDataSource(project, new KeyValuePair<string, ActionableNode>[] { });
                        if (!codeGenService.Generate(dataSource))
                        {
                            Support.ShowMessage(Resources.WarningErrosDuringCodeGeneration, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.CodeGen_NoChangedFiles);
                    }
                }
            }
            catch (Exception e)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(e);
                Support.ShowMessage(string.Format(Resources.CodeGenError, e.Message), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            finally
            {
                // Clears flags for every project, not only this one.
                _nodes.Clear();
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. Missing names show a warning, while a
        /// missing BuildProject returns false without a message.
        /// </summary>
        private static bool CheckCodeGenParameters(SitecoreProjectNode project)
        {
            if (!ParameterIsNoNull(project.CodeGenTargetProject, "Target Project"))
            {
                return false;
            }
            if (!ParameterIsNoNull(project.CodeGenFile, "Code Generation Target File"))
            {
                return false;
            }
            if (project.BuildProject == null)
            {
                return false;
            }
            return true;
        }

        private static bool ParameterIsNoNull(string parameter, string parameterName)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                Support.ShowMessage(string.Format(Resources.WarningCodeGenParameterMissing, parameterName), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Order matters: items of this project come first, then referenced templates and their own
        /// fields, then reference files, then deletions. Metadata is filled last, so
        /// referenced-item metadata wins when an ID appears in both.
        /// </summary>
        private static CodeGenDataSource CreateDataSource(SitecoreProjectNode project, IEnumerable<KeyValuePair<string, ActionableNode>> baseTemplates)
        {
            var dataSource = new CodeGenDataSource();

            if (baseTemplates == null)
            {
                baseTemplates = new List<KeyValuePair<string, ActionableNode>>();
            }

            // Deleted entries and entries of other projects are left out. The third argument tells
            // the data source whether the ID is a template in this project's cache.
            foreach (var node in _nodes.Values.Where(n => n.Action != Actions.Delete && n.Node.ProjectMgr == project))
            {
                if (project.Cache.SitecoreCache.IsTemplate(node.SitecoreID))
                {
                    dataSource.AddItemReference(node.SitecoreID, node.SitecoreItemFilePath, true, false);
                }
                else
                {
                    dataSource.AddItemReference(node.SitecoreID, node.SitecoreItemFilePath, false, false);
                }
            }

            dataSource.Metadata = new Dictionary<Guid, ActionableNode>();

            var referencedProjects = GetReferencedProjects(project);
            foreach (var referencedProject in referencedProjects)
            {
                foreach (var templateItem in referencedProject.Cache.SitecoreCache.GetTemplateItemNodes())
                {
                    var cacheEntry = referencedProject.Cache.SitecoreCache.GetCacheEntry(templateItem);
                    // A referenced template is skipped when its ID is already present, or when the
                    // caller's baseTemplates mark that same ID and file path as deleted. This
                    // keeps templates removed upstream out of the downstream file.
                    if (cacheEntry != null && !dataSource.ContainsKey(cacheEntry.Id) && !baseTemplates.Any(x => x.Value.SitecoreID == cacheEntry.Id && x.Value.SitecoreItemFilePath == templateItem.ItemFilePath && x.Value.Action == Actions.Delete))
                    {
                        dataSource.AddItemReference(cacheEntry.Id, templateItem.ItemFilePath, true, true);
                        dataSource.Metadata.Add(cacheEntry.Id, new ActionableNode(templateItem, Actions.ReferencedItem));

                        // Fields are added only when the data source can read the template back as
                        // a TemplateItem. Only the sections' own fields are added; inherited
                        // fields are not.
                        var templateSitecoreItemNode = dataSource.GetReferencedItem(cacheEntry.Id) as TemplateItem;
                        if (templateSitecoreItemNode != null)
                        {
                            foreach (var sectionItem in templateSitecoreItemNode.Sections)
                            {
                                foreach (var fieldItem in sectionItem.OwnFields)
                                {
                                    var fieldItemNode = referencedProject.Cache.SitecoreCache.GetItemNode(fieldItem.ID);
                                    // A field that is missing from the referenced project's cache
                                    // is reported and skipped, and generation goes on.
                                    if (fieldItemNode == null)
                                    {
                                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.WarningFieldNotFound, fieldItem.ID, fieldItem.Path));
                                        continue;
                                    }
                                    var fieldCache = referencedProject.Cache.SitecoreCache.GetCacheEntry(fieldItemNode);
                                    if (fieldItemNode != null && !baseTemplates.Any(x => x.Value.SitecoreID == fieldCache.Id && x.Value.SitecoreItemFilePath == fieldItemNode.ItemFilePath && x.Value.Action == Actions.Delete))
                                    {
                                        dataSource.AddItemReference(fieldItem.ID, fieldItemNode.ItemFilePath, false, true);
                                        dataSource.Metadata.Add(fieldItem.ID, new ActionableNode(fieldItemNode, Actions.ReferencedItem));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (var referenceFile in project.CodeGenReferenceFiles)
            {
                dataSource.AddBinaryFileReference(System.IO.Path.Combine(project.ProjectFolder, referenceFile));
            }

            // removed deleted items from the target file
            var deletedNodes = _nodes.Values.Where(n => n.Action == Actions.Delete && n.Node.ProjectMgr == project);
            dataSource.RemoveAllReferencesByNode(deletedNodes);

            // Only Create entries go into ModifiedItems. Update entries are passed on only through
            // Metadata.
            var modifiedNodes = _nodes.Values.Where(n => n.Action == Actions.Create && n.Node.ProjectMgr == project);

            foreach (var node in modifiedNodes.Select(n => n.SitecoreID))
            {
                dataSource.ModifiedItems.Add(node);
            }
            foreach (var node in deletedNodes)
            {
                dataSource.DeletedItems.Add(node.SitecoreID);
            }

            // Every flagged entry of this project, including Delete and ReadFromCache, is added to
            // Metadata unless its ID is already there from a referenced project.
            foreach (var metadataNode in _nodes.Values.Where(n => n.Node.ProjectMgr == project))
            {
                if (!dataSource.Metadata.ContainsKey(metadataNode.SitecoreID))
                {
                    dataSource.Metadata.Add(metadataNode.SitecoreID, metadataNode);
                }
            }

            return dataSource;
        }

        /// <summary>
        /// Gets sitecore project nodes referenced by the project.
        /// </summary>
        /// <param name="project">The user project for which the project's referenced Sitecore projects wanted.</param>
        /// <returns>An IEnumerable&lt;SitecoreProjectNode&gt; collection containing the Sitecore project nodes 
        ///     referenced by the specified project.</returns>
        private static IEnumerable<SitecoreProjectNode> GetReferencedProjects(SitecoreProjectNode project)
        {
            // Gathers the project nodes behind every project Support returns, skipping those that
            // are not OASitecoreProject.
            var automationProjects = Support.GetAllTdsProjects().Select(x => x.Value.Project as OASitecoreProject).Where(x => x != null).Select(x => x.Project as SitecoreProjectNode);
            return project.GetReferencedTemplateProjects(automationProjects, false);
        }

        /// <summary>
        /// Attempts to get project that references the current project.
        /// </summary>
        /// <param name="project">The project to find any referencing projects for.</param>
        /// <returns>The project or the referencing project</returns>
        private static IEnumerable<SitecoreProjectNode> GetReferencingProjects(SitecoreProjectNode project)
        {
            //// 1.) load all automation projects
            var automationProjects = Support.GetAllTdsProjects().Select(x => x.Value.Project as OASitecoreProject).Where(x => x != null).Select(x => x.Project as SitecoreProjectNode);

            //// 2.) find all referencing projects
            var array = automationProjects.ToArray();              // for performance... snapshot of list of projects

            var referencingProjects = new List<SitecoreProjectNode>();
            foreach (var p in automationProjects)
            {
                var referencedProjects = p.GetReferencedTemplateProjects(array, true);
                // A project counts as referencing when the target project is among its referenced
                // template projects, compared by reference.
                if (referencedProjects.Any(x => x == project))
                {
                    referencingProjects.Add(p);
                }
            }

            return referencingProjects;
        }

        internal static void ClearAllChanges()
        {
            _nodes.Clear();
        }

        /// <summary>
        /// Follows the same flag-and-build steps as ExecuteGeneration but writes to exportFileName.
        /// It ignores EnableCodeGeneration and suspension, and it has no catch, so exceptions reach
        /// the caller.
        /// </summary>
        internal static void ExportCodeGenerationFile(SitecoreProjectNode project, string exportFileName)
        {
            if (CheckCodeGenParameters(project))
            {
                var codeGenService = CreateCodeGenService(project);

                foreach (var item in project.Cache.SitecoreCache.GetItemNodes())
                {
                    FlagChange(item, Actions.ReadFromCache);
                }

                var dataSource = CreateDataSource(project, null);
                if (!codeGenService.ExportCodeGenFile(dataSource, exportFileName))
                {
                    Support.ShowMessage(Resources.WarningErrosDuringCodeGeneration, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private static object _regenerateCodeLock = new object();
        private static List<SitecoreProjectNode> _projectsToRegenerate = new List<SitecoreProjectNode>();

        /// <summary>
        /// Starts the worker only when none is running. Adding under the same lock as the worker's
        /// exit check ensures a queued project is either seen by a running worker or starts a new
        /// one.
        /// </summary>
        internal static void QueueRegenerateAllChangedFiles(SitecoreProjectNode sitecoreProjectNode)
        {
            lock (_regenerateCodeLock)
            {
                if (_regenerateCodeThread == null)
                {
                    _regenerateCodeThread = new System.Threading.Thread(DeferRegenerateCode);
                    _regenerateCodeThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                    _regenerateCodeThread.Start();
                }

                // The same project may be queued more than once. Each entry leads to its own
                // regeneration pass.
                _projectsToRegenerate.Add(sitecoreProjectNode);
            }
        }

        /// <summary>
        /// Polls every two seconds until all solution projects are loaded. It then drains the queue
        /// and exits only when no new projects arrived during the pass.
        /// </summary>
        internal static void DeferRegenerateCode()
        {
            try
            {
                while (true)
                {
                    bool allProjectsLoaded = false;
                    try
                    {
                        // The load check runs on the UI thread. A timeout is treated as "not
                        // loaded yet", so the loop waits and tries again instead of failing.
                        Support.DispatchToUIThread(() => allProjectsLoaded = Utils.Solution.AllProjectsLoaded());
                    }
                    catch (System.TimeoutException)
                    {
                        allProjectsLoaded = false;
                    }
                    
                    if (allProjectsLoaded)
                    {
                        List<SitecoreProjectNode> projectsToRegenerateCopy;

                        lock (_regenerateCodeLock)
                        {
                            // A copy is taken so regeneration runs outside the lock, and
                            // QueueRegenerateAllChangedFiles can add projects meanwhile.
                            projectsToRegenerateCopy = new List<SitecoreProjectNode>(_projectsToRegenerate);
                            _projectsToRegenerate.Clear();
                        }
                        
                        while (projectsToRegenerateCopy.Any())
                        {
                            // Each project is regenerated on the UI thread in queue order and then
                            // removed from the local copy.
                            Support.DispatchToUIThread(() => RegenerateAllChangedFiles(projectsToRegenerateCopy[0]));
                            projectsToRegenerateCopy.RemoveAt(0);
                        }

                        lock (_regenerateCodeLock)
                        {
                            // If projects were queued during the pass, the loop goes round again
                            // (continue) and skips the sleep. Otherwise the thread clears its
                            // handle and ends.
                            if (_projectsToRegenerate.Count == 0)
                            {
                                _regenerateCodeThread = null;
                                break;
                            }
                        }
                        continue;
                    }

                    System.Threading.Thread.Sleep(2000);
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow("Error regenerating code after project reload.");
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                // After an error, the remaining queued projects stay in _projectsToRegenerate. The
                // next call to QueueRegenerateAllChangedFiles starts a new worker, which also
                // processes them.
                lock (_regenerateCodeLock)
                {
                    _regenerateCodeThread = null;
                }
            }
        }
    }
}
