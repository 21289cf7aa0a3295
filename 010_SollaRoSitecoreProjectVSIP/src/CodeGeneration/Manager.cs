/*
 * Collects pending changes to Sitecore item nodes in one static dictionary keyed by Sitecore path,
 * then turns them into a code generation data source and runs a single-file code generation
 * service for a project. FlagChange records an action per node and pulls in dependent templates.
 * ExecuteGeneration, RegenerateAllChangedFiles and ExportCodeGenerationFile flag every cached item
 * as ReadFromCache, build the data source from the flagged entries plus templates of referenced
 * projects, and run the service. ExecuteGeneration can also regenerate referencing projects,
 * recursing with the template changes carried down. QueueRegenerateAllChangedFiles hands projects
 * to a background thread that waits for all projects to load before regenerating them on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    /// <summary>
    /// Holds all state in static fields, so pending changes from every project share one
    /// dictionary; each consumer filters entries by node.ProjectMgr.
    /// </summary>
    static class Manager
    {
        // If deserializing templets, you may not want to start code generation until you're completed doing that.
        private static bool _codeGenerationSuspended;
        /// <summary>
        /// One entry per Sitecore path across all projects; a later flag for the same path updates
        /// the existing entry instead of adding a second one.
        /// </summary>
        private static Dictionary<string, ActionableNode> _nodes = new Dictionary<string, ActionableNode>();
        /// <summary>
        /// Guards both _regenerateCodeThread and _projectsToRegenerate, which are touched by queue
        /// callers and by the deferred worker thread.
        /// </summary>
        private static object _regenerateCodeLock = new object();
        /// <summary>
        /// Non-null while a deferred regeneration worker is running; the worker resets it to null
        /// when it finishes or fails, so the next queue call starts a fresh thread.
        /// </summary>
        private static System.Threading.Thread _regenerateCodeThread;
        private static List<SitecoreProjectNode> _projectsToRegenerate = new List<SitecoreProjectNode>();

        /// <summary>
        /// While suspended, ExecuteGeneration generates nothing and its finally block also skips
        /// clearing, so flagged changes accumulate until generation is resumed.
        /// </summary>
        public static void SuspendCodeGeneration(bool suspend)
        {
            _codeGenerationSuspended = suspend;
        }


        /// <summary>
        /// Before recording, the requested action is overridden to Delete when the node has no code
        /// generation template and the project has no base transform file, or when its template is
        /// set to "&lt;None&gt;".
        /// </summary>
        public static void FlagChange(SitecoreItemNode node, Actions action)    
        {
            SitecoreItemNode templateNode = node.CalculatedCodeGenTemplateNode;
            if (templateNode == null)
            {
                if (String.IsNullOrEmpty(((SitecoreProjectNode)node.ProjectMgr).BaseTransformFile))
                {
                    action = Actions.Delete;
                }
            }
            else
            {
                if (templateNode.CodeGenTemplate == "<None>")
                {
                    action = Actions.Delete;
                }
            }

            //old node?
            if (_nodes.ContainsKey(node.SitecorePath) == false)
            {
                // A path seen for the first time is recorded only if the node has a cache entry;
                // nodes without one are silently ignored.
                if (((SitecoreProjectNode)node.ProjectMgr).Cache.SitecoreCache.GetCacheEntry(node) != null)
                {
                    _nodes.Add(node.SitecorePath, new ActionableNode(node, action));
                }
            }
            else
            {
                //if already marked for deletion we don't need to change it to update or read from cache
                if (action != Actions.ReadFromCache)
                {
                    // An existing Delete is never overwritten, and an incoming ReadFromCache
                    // leaves the entry unchanged. Example: Update followed by ReadFromCache stays
                    // Update; Delete followed by Update stays Delete. A ReadFromCache already
                    // turned into Delete by the template checks above does overwrite.
                    ActionableNode actionableNode = _nodes[node.SitecorePath];
                    if (actionableNode.Action != Actions.Delete)
                        actionableNode.Action = action;
                }
            }

            //if template node or template entry - add other templates base for updates
            if (action == Actions.Delete || action == Actions.Update)
            {
                // Dependent templates are added as Update only when their path is not yet present;
                // entries already flagged keep their action.
                var templateNodes = GetDependentTemplates(node);
                foreach (var template in templateNodes)
                {
                    if (!_nodes.ContainsKey(template.SitecorePath))
                    {
                        _nodes.Add(template.SitecorePath, new ActionableNode(template, Actions.Update));
                    }
                }
            }

        }

        /// <summary>
        /// Builds a set keyed by cache Id from three sources: the node's descendants when it has a
        /// code generation template node, the owning template when the node is a field, and every
        /// template that inherits, directly or transitively, from a collected item. Returns an
        /// empty list when the project has no cache.
        /// </summary>
        private static IEnumerable<SitecoreItemNode> GetDependentTemplates(SitecoreItemNode node)
        {
            SollaRo.SitecoreProject.VSIP.Caching.SitecoreCache tree = ((SitecoreProjectNode)node.ProjectMgr).Cache.SitecoreCache;
            Dictionary<Guid, SitecoreItemNode> dependentTemplates = new Dictionary<Guid, SitecoreItemNode>();

            if (tree != null)
            {
                if (node.CalculatedCodeGenTemplateNode != null)
                {
                    AddChildItems(tree, dependentTemplates, node);
                }

                // add field's template is field is changed...
                if (node.IsItemField())
                {
                    // A field sits under a section under its template, hence two Parent steps to
                    // reach the template.
                    SitecoreItemNode parentTemplate = node.Parent.Parent as SitecoreItemNode;
                    if (parentTemplate != null && ((SitecoreProjectNode)node.ProjectMgr).Cache.SitecoreCache.IsTemplate(parentTemplate))
                    {
                        var parentTemplateKey = tree.GetCacheEntry(parentTemplate);
                        dependentTemplates.Add(parentTemplateKey.Id, parentTemplate);
                    }
                }

                //now do the search for templates inherting and dependant on this node
                List<SitecoreItemNode> children = new List<SitecoreItemNode>();
                children.Add(node);

                // Breadth-first walk using the list as a queue; the Id check before expanding
                // means each Id is expanded once, so cyclic base-template references still
                // terminate.
                while (children.Count > 0)
                {
                    SitecoreItemNode child = children[0];
                    children.RemoveAt(0);
                    var childCache = tree.GetCacheEntry(child);

                    if (childCache != null)
                    {
                        if (!dependentTemplates.ContainsKey(childCache.Id))
                        {
                            // Scans every template in the cache for each expanded item, so cost
                            // grows with templates times visited items.
                            children.AddRange(tree.GetTemplateItemNodes().Where(t => t.GetBaseTemplateIds().Contains(childCache.Id)));
                            dependentTemplates.Add(childCache.Id, child);
                        }
                    }
                }
            }
            return dependentTemplates.Values.ToList();
        }

        /// <summary>
        /// Depth-first recursion over child items. Children without a cache entry are skipped
        /// together with their subtrees. A repeated Id writes a warning naming both paths and does
        /// not descend into the second item.
        /// </summary>
        private static void AddChildItems(SollaRo.SitecoreProject.VSIP.Caching.SitecoreCache cache, Dictionary<Guid, SitecoreItemNode> dependentTemplates, SitecoreItemNode node)
        {
            for (SitecoreItemNode child = node.FirstChild as SitecoreItemNode; child != null; child = child.NextSibling as SitecoreItemNode)
            {
                var childCache = cache.GetCacheEntry(child);
                if (childCache != null)
                {
                    //item cache id not found as duplicate GUID - bad
                    if (dependentTemplates.ContainsKey(childCache.Id))
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCodeGenerationDuplicateIDs, dependentTemplates[childCache.Id].SitecorePath, child.SitecorePath);
                    }
                    else
                    {
                        dependentTemplates.Add(childCache.Id, child);
                        AddChildItems(cache, dependentTemplates, child);
                    }
                }
            }
        }

        /// <summary>
        /// baseTemplates carries changed template entries from a project this one depends on.
        /// rebuildDependants forces regeneration of referencing projects without asking.
        /// promptForDependentRebuild set to false skips all dependent work. context remembers the
        /// yes/no answer across calls. Any exception is written to the output window and shown in a
        /// message box instead of propagating.
        /// </summary>
        internal static void ExecuteGeneration(SitecoreProjectNode project, IEnumerable<KeyValuePair<string, ActionableNode>> baseTemplates = null, bool rebuildDependants = false, bool promptForDependentRebuild = true, ExecuteCodeGenContext context = null)
        {
            try
            {
                if (project.EnableCodeGeneration == true && !_codeGenerationSuspended)
                {
                    if (CheckCodeGenParameters(project))
                    {
                        var codeGenService = CreateCodeGenService(project);
                        //make sure everything gets flipped to read from the cache
                        foreach (SitecoreItemNode node in project.Cache.SitecoreCache.GetItemNodes())
                        {
                            // Adds every remaining cached item as ReadFromCache so the data source
                            // sees the whole project, while Update or Delete flags recorded
                            // earlier are kept by FlagChange's rules.
                            FlagChange(node, Actions.ReadFromCache);
                        }

                        CodeGenDataSource dataSource = CreateDataSource(project, baseTemplates);
                        var result = codeGenService.Generate(dataSource);

                        if (result == false)
                        {
                            Support.ShowMessage(Resources.WarningErrosDuringCodeGeneration);
                        }
                    }
                        
                    // Runs even when the parameter check above failed, so referencing projects can
                    // still be regenerated.
                    var referencingProjects = GetReferencingProjects(project);
                    if (promptForDependentRebuild && referencingProjects.Any())
                    {
                        //if not force rebuild response
                        if (!rebuildDependants)
                        {
                            //if there's a context and that context has a response saved - use it
                            if (context != null && context.LastRebuildDependentResponse.HasValue)
                            {
                                rebuildDependants = context.LastRebuildDependentResponse.Value;
                            }
                            else
                            {
                                // The user's Yes becomes true; the answer is stored in the context
                                // so later calls sharing it are not asked again.
                                rebuildDependants = Support.ShowQuestionMessage(Resources.MessageCodeGeneDependants, MessageBoxButtons.YesNo, 0x2723) == DialogResult.Yes;
                                if (context!=null)
                                {
                                    context.LastRebuildDependentResponse = rebuildDependants;
                                }
                            }
                        }

                        //now, based on rebuild dependants being true (through option or prompt) - regen referencing projects
                        if (rebuildDependants)
                        {
                            //files to be regenerated - we need the template files for the replaced project
                            var fileChanges = _nodes.Where(x => x.Value.IsTemplate && x.Value.Node.ProjectMgr == project && (x.Value.Action == Actions.Delete || x.Value.Action == Actions.Update)).ToList();
                            if (baseTemplates != null)
                                fileChanges.AddRange(baseTemplates);

                            //first crawl all of the templates involved and get their template increment list
                            var templateFilters = new Queue<Guid>();
                            foreach (var templateItem in fileChanges)
                            {
                                //add templates to inherited list - bypass delete files for field changes - don't think that's right but it worked
                                if(templateItem.Value.Action != Actions.Delete || templateItem.Value.IsTemplate)
                                    templateFilters.Enqueue(templateItem.Value.SitecoreID);
                            }
                            //dictionary of all external templates and their base templates - all templates in workspace EXCEPT excluded inherited changes
                            var key = new Dictionary<SollaRo.SitecoreProject.VSIP.Caching.SitecoreCache.CacheEntry, SitecoreItemNode>();
                            foreach (var referencingProject in referencingProjects)
                            {
                                var cache = referencingProject.Cache.SitecoreCache;
                                foreach (var templateItem in cache.GetTemplateItemNodes())
                                {
                                    var templateCache = cache.GetCacheEntry(templateItem);
                                    if (templateCache != null)
                                    {
                                        key.Add(templateCache, templateItem);
                                    }
                                }
                            }

                            //ok - now we crawl all the templates and get all inherited templates based on the base changes
                            List<KeyValuePair<SollaRo.SitecoreProject.VSIP.Caching.SitecoreCache.CacheEntry, SitecoreItemNode>> filteredNodes = new List<KeyValuePair<SollaRo.SitecoreProject.VSIP.Caching.SitecoreCache.CacheEntry, SitecoreItemNode>>();

                            // Transitive closure over inheritance. Example: A changed, B inherits
                            // A, C inherits B: dequeuing A moves B into filteredNodes and enqueues
                            // B, and dequeuing B then finds C. Removing matches from key means
                            // each template is collected at most once.
                            while (templateFilters.Count > 0)
                            {
                                var template = templateFilters.Dequeue();

                                foreach (var dependantTemplate in key.Where(x => x.Key.BaseTemplateIds.Contains(template)).ToList())
                                {
                                    filteredNodes.Add(dependantTemplate);
                                    key.Remove(dependantTemplate.Key);
                                    templateFilters.Enqueue(dependantTemplate.Key.Id);
                                }
                            }

                            //Now we regenerate external
                            foreach (var referencingProject in referencingProjects)
                            {
                                var dependantTargets = filteredNodes.Where(x => x.Value.ProjectMgr == referencingProject).ToList();

                                if (dependantTargets.Any())
                                {
                                    // Drops the current project's entries so that only the flagged
                                    // targets of the referencing project drive the recursive run.
                                    ClearNodesForProject(_nodes, project);
                                    foreach (KeyValuePair<SollaRo.SitecoreProject.VSIP.Caching.SitecoreCache.CacheEntry, SitecoreItemNode> node in dependantTargets)
                                    {
                                        FlagChange(node.Value, Actions.Update);
                                    }
                                    // Recursion passes rebuildDependants through, which is true
                                    // here, so no further question is asked; the referencing
                                    // project's own dependants are then processed in turn with the
                                    // accumulated changes.
                                    ExecuteGeneration(referencingProject, fileChanges, rebuildDependants, true, null);
                                    // Removes the referencing project's entries so they do not
                                    // leak into the next iteration or a later run.
                                    ClearNodesForProject(_nodes, referencingProject);
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(String.Format(Resources.CodeGenError, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Suspended runs keep their entries so they can be generated after resuming.
                if (!_codeGenerationSuspended)
                    ClearNodesForProject(_nodes, project);
            }

        }

        private static void ClearNodesForProject(Dictionary<string, ActionableNode> nodes, SitecoreProjectNode project)
        {
            // Keys are copied into a list first because removing entries while enumerating the
            // dictionary would throw.
            new List<string>(nodes.Where(kvp => kvp.Value.Node.ProjectMgr == project).Select(kvp => kvp.Key)).ForEach(k => nodes.Remove(k));
        }

        /// <summary>
        /// Fills GlobalSettings from project properties and looks up the target project on the UI
        /// thread. Throws InvalidOperationException when the target project is not in the solution;
        /// every caller in this class except ExportCodeGenerationFile catches it.
        /// </summary>
        private static ICodeGenerationService CreateCodeGenService(SitecoreProjectNode proj)
        {
            EnvDTE80.DTE2 envDTE80_2 = (EnvDTE80.DTE2)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SDTE));
            var logger = new OutputWindowLogger(TDSConstants.LOGGER_OUTPUT_WINDOW);

            GlobalSettings globalSettings = new GlobalSettings();
            globalSettings.TargetProjectName = proj.CodeGenTargetProject;
            globalSettings.TargetFileName = proj.CodeGenFile;
            globalSettings.ProjectFolder = proj.ProjectFolder;

            IProjectResourceProvider projectResourceProvider = new VisualStudioProjectResourceProvider(envDTE80_2, proj.Cache.SitecoreCache, proj);

            // The header template is optional; when set, its path is resolved by the resource
            // provider and combined with the project folder.
            if (!string.IsNullOrEmpty(proj.HeaderTransformFile))
                globalSettings.GlobalTemplateFullName = Path.Combine(globalSettings.ProjectFolder, projectResourceProvider.GetT4TemplatePath((proj.HeaderTransformFile)));

            globalSettings.RootNamespace = proj.BaseNamespace;
            // Render cache lives under the project's obj folder.
            globalSettings.CacheDir = Path.Combine(proj.ProjectFolder, "obj\\T4RenderCache");

            globalSettings.TDSProjectName = proj.Caption;
            globalSettings.TDSProjectPath = Path.Combine(proj.ProjectFolder, proj.ProjectFile);
            globalSettings.FieldsForCodeGen = proj.FieldsForCodeGen;

            EnvDTE.Project targetProject = null;
            Utils.Support.DispatchToUIThread(() => targetProject = Solution.GetProject(globalSettings.TargetProjectName));
            if (targetProject == null)
                throw new InvalidOperationException(Resources.ErrorCodeGenProjectNotFound);

            globalSettings.TargetProjectPath = targetProject.FileName;

            return new SingleFileCodeGenService(logger, globalSettings, new VisualStudioCodeGenStatus(), projectResourceProvider);
        }


        /// <summary>
        /// Asks the service which generated files are out of date, flags their nodes Update, fills
        /// in the rest of the project as ReadFromCache, and generates without base templates.
        /// Ignores the suspension flag and never prompts about dependants. The finally block clears
        /// pending entries for every project, not only this one, and also runs on the early return.
        /// </summary>
        internal static void RegenerateAllChangedFiles(SitecoreProjectNode project)
        {
            try
            {
                if (project.EnableCodeGeneration == true)
                {
                    if (CheckCodeGenParameters(project))
                    {
                        var service = Manager.CreateCodeGenService(project);
                        IEnumerable<SitecoreItemNode> sitecoreNodes = service.FindAllChangedCodeGenFiles(project);

                        //no files changed
                        if (!sitecoreNodes.Any())
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.CodeGen_NoChangedFiles);
                            return;
                        }
                        else
                        {
                            foreach (var node in sitecoreNodes)
                            {
                                Manager.FlagChange(node, Actions.Update);
                            }
                        }

                        //make sure everything gets flipped to read from the cache
                        foreach (var node in project.Cache.SitecoreCache.GetItemNodes())
                        {
                            Manager.FlagChange(node, Actions.ReadFromCache);
                        }

                        //everything turned to read from cache
                        var dataSource = Manager.CreateDataSource(project, new KeyValuePair<string, ActionableNode>[] { });
                        var result = service.Generate(dataSource);

                        if (result == false)
                        {
                            Support.ShowMessage(Resources.WarningErrosDuringCodeGeneration);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(String.Format(Resources.CodeGenError, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            finally
            {
                //clear collection
                _nodes.Clear();
            }
        }

        /// <summary>
        /// Only the first missing setting is reported because each check returns early; a null
        /// BuildProject fails without any message.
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
                return false;

            return true;
        }

        /// <summary>
        /// Shows a warning naming the missing parameter when the value is null or empty.
        /// </summary>
        private static bool ParameterIsNoNull(string parameter, string parameterName)
        {
            if (String.IsNullOrEmpty(parameter))
            {
                Support.ShowMessage(String.Format(Resources.WarningCodeGenParameterMissing, parameterName));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Assembles the data source in this order: this project's non-deleted entries, then
        /// templates and their own fields from referenced projects, shared code files, removal of
        /// deleted entries, and finally the modified, deleted and metadata lists.
        /// </summary>
        private static CodeGenDataSource CreateDataSource(SitecoreProjectNode project, IEnumerable<KeyValuePair<string, ActionableNode>> baseTemplates)
        {
            CodeGenDataSource result = new CodeGenDataSource();

            if (baseTemplates == null)
                baseTemplates = new List<KeyValuePair<string, ActionableNode>>();

            //first get all the relevant items in the project that intersect with changes
            var projectNodes = _nodes.Values.Where(n => n.Action != Actions.Delete && n.Node.ProjectMgr == project);

            foreach (var node in projectNodes)
            {
                if (project.Cache.SitecoreCache.IsTemplate(node.SitecoreID))
                    result.AddItemReference(node.SitecoreID, node.SitecoreItemFilePath, true, false);
                else
                    result.AddItemReference(node.SitecoreID, node.SitecoreItemFilePath, false, false);
            }

            result.Metadata = new Dictionary<Guid,ActionableNode>();
            var referencedProjects = GetReferencedProjects(project);

            //sort-of O(n^2) relationship - has to be done and has optimized searching 
            foreach (var referencedProject in referencedProjects)
            {
                foreach(var templateItem in referencedProject.Cache.SitecoreCache.GetTemplateItemNodes())
                {
                    var templateCache = referencedProject.Cache.SitecoreCache.GetCacheEntry(templateItem);
                    // A template is skipped when its Id is already present, so an entry from this
                    // project wins over a referenced copy, and the first referenced project wins
                    // among several. It is also skipped when baseTemplates marks that Id and file
                    // path as deleted.
                    if (templateCache != null && !(result.ContainsKey(templateCache.Id)) && !baseTemplates.Any(x => x.Value.SitecoreID == templateCache.Id && x.Value.SitecoreItemFilePath == templateItem.ItemFilePath && x.Value.Action == Actions.Delete))
                    {
                        result.AddItemReference(templateCache.Id, templateItem.ItemFilePath, true, true);
                        result.Metadata.Add(templateCache.Id, new ActionableNode(templateItem, Actions.ReferencedItem));

                        //second pass is going through all the templates in the file and adding referenced fields
                        TemplateItem template = result.GetReferencedItem(templateCache.Id) as TemplateItem;
                        if (template != null)
                        {
                            foreach(TemplateSectionItem section in template.Sections)
                            {
                                foreach(TemplateFieldItem field in section.OwnFields)
                                {
                                    // A field missing from the referenced project's cache produces
                                    // a warning and is skipped.
                                    var fieldNode = referencedProject.Cache.SitecoreCache.GetItemNode(field.ID);
                                    if (fieldNode == null)
                                    {
                                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.WarningFieldNotFound, field.ID, field.Path));
                                        continue;
                                    }

                                    var fieldCache = referencedProject.Cache.SitecoreCache.GetCacheEntry(fieldNode);
                                    // Fields deleted in baseTemplates, matched on both Id and file
                                    // path, are left out.
                                    if (fieldNode != null && !baseTemplates.Any(x => x.Value.SitecoreID == fieldCache.Id && x.Value.SitecoreItemFilePath == fieldNode.ItemFilePath && x.Value.Action == Actions.Delete))
                                    {
                                        result.AddItemReference(field.ID, fieldNode.ItemFilePath, false, true);
                                        result.Metadata.Add(field.ID, new ActionableNode(fieldNode, Actions.ReferencedItem));
                                    }
                                }
                            }

                        }
                    }
                }
            }
            //third - add files to data source directly (shared code files)

            foreach (string fileName in project.CodeGenReferenceFiles)
            {
                // Reference file names are relative to the project folder.
                result.AddBinaryFileReference(Path.Combine(project.ProjectFolder, fileName));
            }

            var deleted = _nodes.Values.Where(n => n.Action == Actions.Delete && n.Node.ProjectMgr == project);
            // The deleted query is lazy and is evaluated again by the loop below; nothing changes
            // _nodes in between, so both see the same entries.
            result.RemoveAllReferencesByNode(deleted);

            var changed = _nodes.Values.Where(n => n.Action == Actions.Update && n.Node.ProjectMgr == project);
            foreach (Guid id in changed.Select(n => n.SitecoreID))
            {
                result.ModifiedItems.Add(id);
            }

            foreach (var d in deleted)
            {
                result.DeletedItems.Add(d.SitecoreID);
            }

            //add any 'extra' objects
            foreach (var m in _nodes.Values.Where(n => n.Node.ProjectMgr == project))
            {
                if (!result.Metadata.ContainsKey(m.SitecoreID))
                {
                    result.Metadata.Add(m.SitecoreID, m);
                }
            }


            return result;
        }

        /// <summary>
        /// Returns the Sitecore projects this one takes templates from, found among all projects
        /// that expose an OASitecoreProject.
        /// </summary>
        private static IEnumerable<SitecoreProjectNode> GetReferencedProjects(SitecoreProjectNode project)
        {
            var sitecoreProjects = Utils.Support.GetAllTdsProjects().
                Select(x => x.Value.Project as Automation.OASitecoreProject).
                Where(x => x != null).
                Select(x => x.Project as SitecoreProjectNode).
                ToArray();

            //calling GetOtherProjects on the project so we get
            // all the projects that this one references
            return project.GetReferencedTemplateProjects(sitecoreProjects, false);
        }

        /// <summary>
        /// Inverse of GetReferencedProjects: every Sitecore project whose referenced template
        /// projects include this one.
        /// </summary>
        private static IEnumerable<SitecoreProjectNode> GetReferencingProjects(SitecoreProjectNode project)
        {
            var sitecoreProjects = Utils.Support.GetAllTdsProjects().
                Select(x => x.Value.Project as Automation.OASitecoreProject).
                Where(x => x != null).
                Select(x => x.Project as SitecoreProjectNode).
                ToArray();
            var result = new List<SitecoreProjectNode>();
            foreach (var p in sitecoreProjects)
            {
                var references = p.GetReferencedTemplateProjects(sitecoreProjects, true);
                if (references.Any(x => x == project))
                {
                    result.Add(p);
                }
            }
            return result;
        }

        /// <summary>
        /// Drops pending entries for every project.
        /// </summary>
        internal static void ClearAllChanges()
        {
            _nodes.Clear();
        }

        /// <summary>
        /// Same preparation as generation but writes to an export file. It has no try/catch, so
        /// service errors reach the caller; it ignores EnableCodeGeneration and suspension, and it
        /// does not clear the flagged entries.
        /// </summary>
        internal static void ExportCodeGenerationFile(SitecoreProjectNode project, string exportFileName)
        {
            if (CheckCodeGenParameters(project))
            {
                ICodeGenerationService service = Manager.CreateCodeGenService(project);

                //make sure everything gets flipped to read from the cache
                foreach (var node in project.Cache.SitecoreCache.GetItemNodes())
                {
                    Manager.FlagChange(node, Actions.ReadFromCache);
                }
                var dataSource = Manager.CreateDataSource(project, null);
                if (!service.ExportCodeGenFile(dataSource, exportFileName))
                {
                    Support.ShowMessage(Resources.WarningErrosDuringCodeGeneration);
                }
            }
        }

        internal static void QueueRegenerateAllChangedFiles(SitecoreProjectNode sitecoreProjectNode)
        {
            // Starting the thread and adding to the list happen under one lock, so the worker
            // cannot finish between the null check and the add and leave the project unprocessed.
            lock (_regenerateCodeLock)
            {
                if (_regenerateCodeThread == null)
                {
                    _regenerateCodeThread = new System.Threading.Thread(DeferRegenerateCode);
                    // Below-normal priority so the polling loop competes less with the IDE.
                    _regenerateCodeThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                    _regenerateCodeThread.Start();
                }
                // The list allows the same project to be queued more than once.
                _projectsToRegenerate.Add(sitecoreProjectNode);
            }
        }

        /// <summary>
        /// Polls every two seconds, on the UI thread, whether all projects are loaded; a timeout
        /// counts as not loaded. Once loaded, it takes a snapshot of the queue and empties it under
        /// the lock, then regenerates outside the lock so new queue calls are not blocked.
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
                        Support.DispatchToUIThread(() => allProjectsLoaded = Solution.AllProjectsLoaded());
                    }
                    catch (TimeoutException)
                    {
                        allProjectsLoaded = false;
                    }
                    if (allProjectsLoaded)
                    {
                        List<SitecoreProjectNode> projectsToRegenerateCopy;
                        lock (_regenerateCodeLock)
                        {
                            projectsToRegenerateCopy = new List<SitecoreProjectNode>(_projectsToRegenerate);
                            _projectsToRegenerate.Clear();
                        }
                        while (projectsToRegenerateCopy.Any())
                        {
                            Support.DispatchToUIThread(() => RegenerateAllChangedFiles(projectsToRegenerateCopy[0]));
                            projectsToRegenerateCopy.RemoveAt(0);
                        }
                        lock (_regenerateCodeLock)
                        {
                            // Projects queued during regeneration send the loop back to the load
                            // check. Clearing the thread reference inside the same lock means a
                            // concurrent queue call either finds items still pending here or
                            // starts a new worker.
                            if (_projectsToRegenerate.Any())
                                continue;
                            _regenerateCodeThread = null;
                        }
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow("Error regenerating code after project reload.");
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                lock (_regenerateCodeLock)
                {
                    _regenerateCodeThread = null;
                }
            }
        }


        /// <summary>
        /// Shares the answer to the dependent-rebuild question across several ExecuteGeneration
        /// calls; null means the question has not been asked yet.
        /// </summary>
        internal class ExecuteCodeGenContext
        {
            //the results of the rebuild dependant question
            public bool? LastRebuildDependentResponse { get; set; }
        }

    }
}
