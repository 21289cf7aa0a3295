/*
 * Keeps a static table of pending code-generation changes, keyed by Sitecore path, and turns it
 * into one generation run. FlagChange records an action for an item. It forces Delete when the
 * item's effective code-gen template is "<None>" or the project has no base transform file, and a
 * Delete also queues Update for every template that derives from the item. ExecuteGeneration
 * checks the project settings and builds GlobalSettings. It then re-flags every cached item with
 * ReadFromCache, builds a CodeGenDataSource from the table with CreateDataSource and runs
 * SingleFileCodeGenService. The finally block empties the table after each run, so flags only
 * build up between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;

using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Caching;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    internal static class Manager
    {
        /// <summary>
        /// Pending actions keyed by SitecorePath; shared by FlagChange, CreateDataSource and
        /// ExecuteGeneration, and emptied at the end of every ExecuteGeneration.
        /// </summary>
        static Dictionary<string, ActionableNode> _nodes = new Dictionary<string, ActionableNode>();

        /// <summary>
        /// The forced Delete below is applied before the table is touched, so even a ReadFromCache
        /// call can overwrite an existing entry's action with Delete.
        /// </summary>
        public static void FlagChange(SitecoreItemNode node, Actions action)
        {
            SitecoreItemNode nodeCGTemplate = node.CalculatedCodeGenTemplateNode;
            if (nodeCGTemplate != null)
            {
                if (nodeCGTemplate.CodeGenTemplate == "<None>")
                {
                    action = Actions.Delete;
                }
            }
            else
            {
                var project = node.ProjectMgr as SitecoreProjectNode;
                if (string.IsNullOrEmpty(project.BaseTransformFile))
                {
                    action = Actions.Delete;
                }
            }

            // A new path gets an entry with whatever action is in hand; an existing path keeps its
            // action when the call is ReadFromCache, so re-flagging from the cache never
            // downgrades an Update.
            if (!_nodes.ContainsKey(node.SitecorePath))
            {
                // Don't bother adding the node if it's not in cache
                // This means it doesn't exist in Sitecore yet.
                var project = node.ProjectMgr as SitecoreProjectNode;
                var existsInCache = project.Cache.SitecoreCache.GetCacheEntry(node);
                if (existsInCache != null)
                {
                    _nodes.Add(node.SitecorePath, new ActionableNode(node, action));
                }
            }
            else if (action != Actions.ReadFromCache)
            {
                // Any action other than ReadFromCache replaces the stored one, for example Update
                // after an earlier ReadFromCache.
                _nodes[node.SitecorePath].Action = action;
            }

            // If this template item is being marked for deletion, we need to 
            // find all the templates with relations and mark those as changed.
            if (action == Actions.Delete)
            {
                var deletedNodes = GetDerivingTemplates(node);
                foreach (var deletedNode in deletedNodes)
                {
                    // Deriving templates are only added when absent, with Update, so an existing
                    // entry for them (including a Delete) keeps its action; these entries are not
                    // checked against the cache.
                    if (!_nodes.ContainsKey(deletedNode.SitecorePath))
                    {
                        _nodes.Add(deletedNode.SitecorePath, new ActionableNode(deletedNode, Actions.Update));
                    }
                }
            }

        }

        /// <summary>
        /// Returns the cached template nodes whose base template IDs include this node's
        /// cache-entry Id, or an empty array when the node has no cache entry.
        /// </summary>
        static IEnumerable<SitecoreItemNode> GetDerivingTemplates(SitecoreItemNode node)
        {
            var project = node.ProjectMgr as SitecoreProjectNode;
            var cache = project.Cache.SitecoreCache;
            var cacheEntry = cache.GetCacheEntry(node);

            if (cache != null)
            {
                if (cacheEntry != null)
                {
                    var nodes = cache.GetTemplateItemNodes();
                    // The Where is lazy and is enumerated by the foreach in FlagChange.
                    return nodes.Where(t => t.GetBaseTemplateIds().Contains(cacheEntry.Id));
                }
            }

            return new SitecoreItemNode[] { };
        }

        /// <summary>
        /// Any early return below still runs the finally block, so the pending table is cleared
        /// even when generation is disabled or settings are missing.
        /// </summary>
        internal static void ExecuteGeneration(SitecoreProjectNode project)
        {
            try
            {
                if (!project.EnableCodeGeneration)
                    return;

                // Check to make sure project settings are all set
                if (!CheckCodeGenParameters(project))
                    return;

                DTE2 dte = (DTE2)Package.GetGlobalService(typeof(SDTE));
                var logger = new OutputWindowLogger("General");

                // Set up code gen settings
                var settings = new GlobalSettings();
                settings.TargetProjectName = project.CodeGenTargetProject;
                settings.TargetFileName = project.CodeGenFile;
                // Transform templates are looked up in the "Code Generation Templates" folder
                // under the project folder; the header template is only set when a
                // HeaderTransformFile is configured.
                settings.TemplateBaseFolder = System.IO.Path.Combine(project.ProjectFolder, "Code Generation Templates");
                if (!string.IsNullOrEmpty(project.HeaderTransformFile))
                {
                    settings.GlobalTemplateFullName = System.IO.Path.Combine(settings.TemplateBaseFolder, project.HeaderTransformFile);
                }
                settings.RootNamespace = project.BaseNamespace;
                settings.CacheDir = System.IO.Path.Combine(project.ProjectFolder, "T4RenderCache");
                settings.TDSProjectName = project.Caption;
                settings.TDSProjectPath = System.IO.Path.Combine(project.ProjectFolder, project.ProjectFile);
                settings.FieldsForCodeGen = project.FieldsForCodeGen;

                // If the target project cannot be found by name, an error is shown and generation
                // stops before the engine is created.
                var targetProject = dte.GetProject(settings.TargetProjectName);
                if (targetProject == null)
                {
                    Support.ShowMessage(Resources.ErrorCodeGenProjectNotFound, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                settings.TargetProjectPath = targetProject.FileName;

                var engine = new SingleFileCodeGenService(dte, logger, settings);

                // Just in case we have crappy entries in the cache.
                foreach (var node in project.Cache.SitecoreCache.GetItemNodes())
                {
                    FlagChange(node, Actions.ReadFromCache);
                }

                var dataSource = CreateDataSource(project);

                // Generate returning false only produces a warning; exceptions from any step land
                // in the catch below.
                if (!engine.Generate(dataSource))
                    Support.ShowMessage(Resources.WarningErrosDuringCodeGeneration, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception x)
            {
                // Failures go both to the output window and to a message box.
                Support.WriteExceptionToOutputWindow(x);
                Support.ShowMessage(string.Format(Resources.CodeGenError, x.Message), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            finally
            {
                _nodes.Clear();
            }

        }

        /// <summary>
        /// Checks the target project first, then the target file, and stops at the first missing
        /// value, so at most one warning is shown.
        /// </summary>
        private static bool CheckCodeGenParameters(SitecoreProjectNode project)
        {
            if (!ParameterIsNoNull(project.CodeGenTargetProject, "Target Project"))
                return false;

            if (!ParameterIsNoNull(project.CodeGenFile, "Code Generation Target File"))
                return false;

            return true;
        }

        /// <summary>
        /// Null and empty both count as missing; the warning text names the setting through
        /// parameterName.
        /// </summary>
        private static bool ParameterIsNoNull(string parameter, string parameterName)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                Support.ShowMessage(string.Format(Resources.WarningCodeGenParameterMissing, parameterName), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the data source from the pending table: references for every entry not marked
        /// Delete (ReadFromCache included), flagged by whether the cache knows the ID as a
        /// template, then Update IDs into ModifiedItems and Delete IDs into DeletedItems.
        /// </summary>
        static CodeGenDataSource CreateDataSource(SitecoreProjectNode project)
        {
            var result = new CodeGenDataSource();

            foreach (var node in _nodes.Values.Where(n => n.Action != Actions.Delete))
            {
                if (project.Cache.SitecoreCache.IsTemplate(node.SitecoreID))
                {
                    result.AddItemReference(node.SitecoreID, node.SitecoreItemFilePath, true);
                }
                else
                {
                    result.AddItemReference(node.SitecoreID, node.SitecoreItemFilePath, false);
                }
            }

            // toDelete is a lazy query, enumerated once by RemoveAllReferencesById and again by
            // the loop that fills DeletedItems.
            var toDelete = _nodes.Values.Where(n => (n.Action == Actions.Delete)).Select(n => n.SitecoreID);

            result.RemoveAllReferencesById(toDelete);

            var toUpdate = _nodes.Values.Where(n => (n.Action == Actions.Update)).Select(n => n.SitecoreID);
            foreach (var id in toUpdate)
            {
                result.ModifiedItems.Add(id);
            }

            foreach (var id in toDelete)
            {
                result.DeletedItems.Add(id);
            }

            // Build a dictionary for quick access
            result.Metadata = new Dictionary<Guid, ActionableNode>();
            // The table is keyed by path but Metadata by ID, so if two paths share an ID only the
            // first one enumerated is kept.
            foreach (var item in _nodes.Values)
            {
                if (!result.Metadata.ContainsKey(item.SitecoreID))
                {
                    result.Metadata.Add(item.SitecoreID, item);
                }
            }


            return result;
        }
    }
}
