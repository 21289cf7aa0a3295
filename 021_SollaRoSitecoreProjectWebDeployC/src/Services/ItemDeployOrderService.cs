/*
 * Orders parsed items for deployment so each item comes after what it depends on: its template,
 * base templates, source item and local ancestors. Its children follow it, with standard values
 * children last. AddToDeployList recurses depth first, appends to deployOrder, and removes each
 * appended item from parsedItems, so parsedItems doubles as the set of items not yet placed. A
 * stack records the current dependency path, and PushStack checks it for template loops before
 * each push.
 */
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using SollaRo.SitecoreProject.WebDeployClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SollaRo.SitecoreProject.WebDeployClient.Services
{
    internal class ItemDeployOrderService : IItemDeployOrder
    {
        private const string TEMPLATE = "template";
        private const string BASE_TEMPLATE = "__Base template";
        private const string SOURCE_ITEM = "__Source Item";
        private const string STANDARD_VALUES = "__standard values";
        private const string SYSTEM_TEMPLATE_PATH = "/sitecore/templates/system/templates";
        private const string SYSTEM_MAINSECTION_PATH = "/sitecore/templates/system/main section";
        private IErrorLogger _errorLogger;

        public ItemDeployOrderService(IErrorLogger errorLogger)
        {
            _errorLogger = errorLogger;
        }

        public void AddToDeployList(List<ISitecoreDeployInfo> deployOrder, Dictionary<Guid, ISitecoreDeployInfo> parsedItems, ISitecoreDeployInfo deployItem, Stack<DeployListStackEntry> stack)
        {
            // When false, only the template, base template, source item and parent steps are
            // skipped; children are still added afterwards.
            var addParents = true;

            // some templates reference themselves as base templates (Standard Template). To resolve that condition we have to exclude them as possibles
            if (deployItem.ParsedItem.Path.ToLower().StartsWith(SYSTEM_TEMPLATE_PATH) || deployItem.ParsedItem.Path.ToLower().StartsWith(SYSTEM_MAINSECTION_PATH))
                addParents = false;

            if (deployItem.ParsedItem.Properties.ContainsKey(TEMPLATE) && addParents)
            {
                // A template not in parsedItems is treated as already placed or outside this
                // deployment, and is skipped.
                var guid = new Guid(deployItem.ParsedItem.Properties[TEMPLATE]);
                if (parsedItems.ContainsKey(guid))
                {
                    PushStack(stack, parsedItems[guid], DeployListStackEntryType.Template);
                    AddToDeployList(deployOrder, parsedItems, parsedItems[guid], stack);
                    stack.Pop();
                }
            }

            if (!string.IsNullOrEmpty(deployItem.ParsedItem.Fields[BASE_TEMPLATE]) && addParents)
            {
                // Base templates are pipe-separated GUIDs, so "{A…}|{B…}" yields two recursions.
                // An item listing itself is skipped to avoid self-recursion.
                var baseTemplates = deployItem.ParsedItem.Fields[BASE_TEMPLATE].Split('|');
                foreach (var baseTemplate in baseTemplates)
                {
                    var guid = new Guid(baseTemplate);
                    if (deployItem.ParsedItem.ID != guid && parsedItems.ContainsKey(guid))
                    {
                        PushStack(stack, parsedItems[guid], DeployListStackEntryType.BaseTemplate);
                        AddToDeployList(deployOrder, parsedItems, parsedItems[guid], stack);
                        stack.Pop();
                    }
                }
            }

            if (!string.IsNullOrEmpty(deployItem.ParsedItem.Fields[SOURCE_ITEM]) && addParents)
            {
                var sourceItem = deployItem.ParsedItem.Fields[SOURCE_ITEM];
                // Takes the last 38 characters, the length of a braced GUID, so any text before
                // the ID is ignored. A value shorter than 38 characters makes Substring throw.
                var id = sourceItem.Substring(sourceItem.Length - 38);
                var guid = new Guid(id);
                if (deployItem.ParsedItem.ID != guid && parsedItems.ContainsKey(guid))
                {
                    // The source item is pushed as a BaseTemplate entry, so PushStack checks it
                    // for loops too.
                    PushStack(stack, parsedItems[guid], DeployListStackEntryType.BaseTemplate);
                    AddToDeployList(deployOrder, parsedItems, parsedItems[guid], stack);
                    stack.Pop();
                }
            }

            // Walks ancestors from the nearest upward and stops at the first one no longer in
            // parsedItems. Each recursion places that ancestor's own dependencies first.
            for (var parent = deployItem.Parent; parent != null && addParents; parent = parent.Parent)
            {
                if (!parsedItems.ContainsKey(parent.ParsedItem.ID)) break;

                PushStack(stack, parsedItems[parent.ParsedItem.ID], DeployListStackEntryType.LocalParent);
                AddToDeployList(deployOrder, parsedItems, parsedItems[parent.ParsedItem.ID], stack);
                stack.Pop();
            }
            
            // A dependency's recursion may already have placed this item, since placing its parent
            // also places the parent's children. This check keeps it from being added twice.
            if (deployOrder.Contains(deployItem))
                return;

            deployOrder.Add(deployItem);
            // Removing the item marks it as placed, so later ContainsKey checks skip it and the
            // recursion ends.
            if (parsedItems.ContainsKey(deployItem.ParsedItem.ID))
                parsedItems.Remove(deployItem.ParsedItem.ID);

            // Standard values children are left for the next loop, so the item's other children,
            // such as a template's sections and fields, come before them.
            foreach (var child in deployItem.Children.Values)
            {
                if (!child.ParsedItem.Path.ToLower().EndsWith(STANDARD_VALUES) && parsedItems.ContainsKey(child.ParsedItem.ID))
                {
                    PushStack(stack, parsedItems[child.ParsedItem.ID], DeployListStackEntryType.Child);
                    AddToDeployList(deployOrder, parsedItems, parsedItems[child.ParsedItem.ID], stack);
                    stack.Pop();
                }
            }

            foreach (var child in deployItem.Children.Values)
            {
                if (child.ParsedItem.Path.ToLower().EndsWith(STANDARD_VALUES) && parsedItems.ContainsKey(child.ParsedItem.ID))
                {
                    PushStack(stack, parsedItems[child.ParsedItem.ID], DeployListStackEntryType.StandardValues);
                    AddToDeployList(deployOrder, parsedItems, parsedItems[child.ParsedItem.ID], stack);
                    stack.Pop();
                }
            }

        }

        public void PushStack(Stack<DeployListStackEntry> stack, ISitecoreDeployInfo deployItem, DeployListStackEntryType type)
        {

            var stackEntry = new DeployListStackEntry
            {
                Id = deployItem.ParsedItem.ID,
                SitecorePath = deployItem.ParsedItem.Path,
                EntryType = type,
            };

            // Only template and base template entries are checked. The scan runs from the top of
            // the stack down and stops at the nearest parent entry, so only the current run of
            // template links is searched.
            if (type == DeployListStackEntryType.BaseTemplate || type == DeployListStackEntryType.Template)
            {
                foreach (var oldEntry in stack)
                {
                    if (oldEntry.EntryType == DeployListStackEntryType.LocalParent)
                        break;
                    if (oldEntry.EntryType == DeployListStackEntryType.RemoteParent)
                        break;
                    // Example: template A has base template B, whose base template is A. With A
                    // and B on the stack, pushing A again matches here.
                    if (oldEntry.Id == stackEntry.Id && oldEntry.SitecorePath == stackEntry.SitecorePath)
                    {
                        // Cyclical dependency.
                        var sb = new StringBuilder();
                        sb.Append("Item dependancy loop found. Dependancy stack:\n");
                        // A Stack enumerates newest first, so Reverse prints the path from the
                        // outermost entry inward, and the entry that closed the loop is printed
                        // last.
                        foreach (var entry in stack.Reverse())
                        {
                            sb.AppendFormat("Item: {0}({1}) via {2}\n", entry.SitecorePath, entry.Id, entry.EntryType);
                        }
                        sb.AppendFormat("Item: {0}({1}) via {2}\n", stackEntry.SitecorePath, stackEntry.Id, stackEntry.EntryType);

                        _errorLogger.LogError(sb.ToString());
                        throw new InvalidOperationException("Sync aborted due to dependancy loop.");
                    }
                }
            }

            stack.Push(stackEntry);

        }
    }
}
