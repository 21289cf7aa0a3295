/*
 * Deploys content-management items by first checking the item tree and then ordering the items.
 * Each item's template, base templates and ancestors come before it, followed by its ordinary
 * children and lastly its standard values child. ValidateItemTree walks the tree depth-first,
 * checking IDs and parent links and pruning excluded children. AddWithDependencies recursively
 * appends items to a list, using the deployed dictionary as the set of items still waiting. A
 * stack of DeployFrame records follows the chain of dependencies, and CalculateCrc gives each item
 * a hash that DeployTarget keeps beside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ServiceModel;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.SitecoreCommon.Data;
using SC = SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.Tasks
{
	public partial class DeploySitecoreItems : Task, ICancelableTask
	{
		public DeploySitecoreItems()
		{
		}

		internal const string TemplateTypeName = "template";
		
		internal const string BaseTemplateFieldName = "__Base template";
		
		internal const string StandardValuesFieldName = "__standard values";

		internal const string TemplatesRootPath = @"/sitecore/templates/system/templates";

		internal const string MainSectionPath = @"/sitecore/templates/system/main section";

		[Required]
		public string SitecoreUrl
		{
			get { return sitecoreUrl; }
			set { sitecoreUrl = value; }
		}
		internal string sitecoreUrl;

		[Required]
		public string SitecoreConnectorAccessGuid
		{
			get { return sitecoreConnectorAccessGuid; }
			set { sitecoreConnectorAccessGuid = value; }
		}
		internal string sitecoreConnectorAccessGuid;

		[Required]
		public string ProjectId
		{
			get { return projectId; }
			set { projectId = value; }
		}
		internal string projectId;

		public string SerializationFormat
		{
			get { return serializationFormat; }
			set { serializationFormat = value; }
		}
		internal string serializationFormat;

		public string SitecoreDatabase
		{
			get { return sitecoreDatabase; }
			set { sitecoreDatabase = value; }
		}
		internal string sitecoreDatabase;

		public bool LightningDeployMode
		{
			get { return lightningDeployMode; }
			set { lightningDeployMode = value; }
		}
		internal bool lightningDeployMode;

		public string ConnectorTimeoutSeconds
		{
			get { return connectorTimeoutSeconds; }
			set { connectorTimeoutSeconds = value; }
		}
		internal string connectorTimeoutSeconds;

		/// <summary>
		/// Recurses through the children of parent and returns true as soon as a child is reached
		/// whose ItemDeployment is not NeverDeploy, so an item with no children always
		/// yields false.
		/// </summary>
		private bool HasDeployableChildren(SitecoreItem parent)
		{
			foreach (var item in parent.Children.Values)
			{
				if (item.ItemDeployment != ItemDeploymentOptions.NeverDeploy)
					return true;

				if (HasDeployableChildren(item))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Hashes an item from its path plus every __Revision field value, sorted by language and
		/// then version so the same data always gives the same sequence. The path bytes go to AddData
		/// first, then each value's bytes, and Crc32Value is returned. Text is encoded as ASCII, so any
		/// non-ASCII character becomes '?' before it is passed on.
		/// </summary>
		private UInt32 CalculateCrc(SitecoreDeployInfo deployInfo)
		{
			// Build the values needed to calculate a CRC
			var values = from p in deployInfo.ParsedItem.Fields.Where(f => f.Name == "__Revision")
						 orderby p.Language, p.Version
						 select p.Value;

			// Do the CRC
			Crc32 crc = new Crc32();
			var buffer = ASCIIEncoding.ASCII.GetBytes(deployInfo.ParsedItem.Path);
			crc.AddData(buffer);
			foreach (string value in values)
			{
				buffer = ASCIIEncoding.ASCII.GetBytes(value);
				crc.AddData(buffer);
			}
            return crc.Crc32Value;
		}

		/// <summary>
		/// Checks item and, depth-first, every child not in CollectSitecoreItems.ExcludedPaths,
		/// logging an error and returning false at the first problem. A problem is an item ID that
		/// does not parse as a Guid, a child whose __Parent ID does not parse, or a child whose
		/// __Parent ID differs from the item's own ID. Excluded children get a warning and are
		/// removed from item.Children.
		/// </summary>
		private bool ValidateItemTree(SitecoreItem item)
		{
            bool result = true;
            
            // Holds the parsed ID of item, later compared with each child's __Parent ID.
            Guid itemId;
            if (!Guid.TryParse(item.ItemId.ToString().ToLower(), out itemId))
            {
                Log.LogError("DeploySitecoreRoles",
                    "SITECORE3",
                    String.Empty, // code
                    Path.Combine(Environment.CurrentDirectory, item.SitecoreItemPath), // file
                    1, // lineNumber
                    0, // columnNumber
                    1, // endLineNumber
                    0, // endColumnNumber
                    "One or more items in the build lacks a valid item ID. The build will fail until '{0}' is changed to have a unique item ID.",
                    new object[] { item.SitecoreItemPath });
                return false;
            }

			// Excluded keys are removed only after the loop, since changing item.Children while
			// enumerating it would break the enumeration.
			var removals = new List<String>();
			foreach (var kvp in item.Children)
			{
				var child = kvp.Value;
			    if (!CollectSitecoreItems.ExcludedPaths.Contains(child.SitecoreItemPath))
			    {
			        result &= ValidateItemTree(child);
			        // A failing subtree stops validation at once, so only the first error is
			        // reported.
			        if (!result)
			            return false;

			        Guid childParentId;
                    if (!Guid.TryParse(CollectSitecoreItems.DeployInfoById[child.ItemId].ParsedItem.Properties["parent"], out childParentId))
                    {
                        Log.LogError("DeploySitecoreRoles",
                            "SITECORE2",
                            String.Empty, // code
                            Path.Combine(Environment.CurrentDirectory, child.SitecoreItemPath), // file
                            1, // lineNumber
                            0, // columnNumber
                            1, // endLineNumber
                            0, // endColumnNumber
                            "Item '{0}' lacks a valid __Parent ID.",
                            new object[] { child.SitecoreItemPath });
                        return false;
                    }

			        // Example: if item's ID is A, a child whose __Parent ID names B fails here
			        // even though it sits under A in the tree.
			        if (childParentId != itemId)
			        {
			            Log.LogError("DeploySitecoreRoles",
			                "SITECORE1",
			                String.Empty, // code
			                Path.Combine(Environment.CurrentDirectory, child.ItemFile), // file
			                1, // lineNumber
			                0, // columnNumber
			                1, // endLineNumber
			                0, // endColumnNumber
			                "Item '{0}' has a ParentID not set to the item's parent.",
			                new object[] { child.SitecoreItemPath });
			            return false;

			        }
			    }
			    else
			    {
			        Log.LogWarning("DeploySitecoreRoles",
			            "SITECORE2",
			            String.Empty, // code
			            Path.Combine(Environment.CurrentDirectory, child.SitecoreItemPath), // file
			            1, // lineNumber
			            0, // columnNumber
			            1, // endLineNumber
			            0, // endColumnNumber
			            "Because Templates/System/main section is part of this build, '{0}' will not be deployed.",
			            new object[] { child.SitecoreItemPath });
			        removals.Add(kvp.Key);
			    }
			}

            foreach (string childPath in removals)
                item.Children.Remove(childPath);
			
			return result;
		}

		/// <summary>
		/// Appends i.Item to items after everything it needs, recursing in order: the __Template
		/// item, each base template, each ancestor, the item itself, its ordinary children, then
		/// its standard values child. Only items still in deployed are followed, and an item leaves
		/// deployed once added, so deployed is the set not yet placed. Each recursive call is
		/// bracketed by PushDependency and Pop, so dependencies holds the chain leading to the
		/// current item.
		/// </summary>
		private void AddWithDependencies(List<SitecoreItem> items, Dictionary<System.Guid, SitecoreDeployInfo> deployed, SitecoreDeployInfo i, Stack<DeployFrame> dependencies)
		{
			bool resolveDependencies = true;
			// Items under these two system paths skip the template, base template and parent
			// steps; lowercasing the path makes the match ignore case.
			if (i.Item.SitecoreItemPath.ToLower().StartsWith(@"/sitecore/templates/system/templates") ||
				i.Item.SitecoreItemPath.ToLower().StartsWith(@"/sitecore/templates/system/main section"))
			{
				resolveDependencies = false; // resolving dependencies of these items would cause infinite recursion
			}

			// Make sure the template deploys first
			if (i.ParsedItem.Properties.ContainsKey("template") && resolveDependencies)
			{
				Guid template = new Guid(i.ParsedItem.Properties["template"]);
				if (deployed.ContainsKey(template))
				{
					PushDependency(dependencies, deployed[template], DependencyKind.PropertyReference);
					AddWithDependencies(items, deployed, deployed[template], dependencies);
					dependencies.Pop();
				}
			}

			// Make sure any base templates deploy first
			if (!String.IsNullOrEmpty(i.ParsedItem.Fields["__Base template"]) && resolveDependencies)
			{
				// Example: a value of '{A}|{B}' yields two IDs handled in that order; a piece that
				// is not a Guid makes the Guid constructor throw.
				String[] baseTemplates = i.ParsedItem.Fields["__Base template"].Split(new Char[] { '|' });
				foreach (String baseTemplate in baseTemplates)
				{
					Guid baseTemplateId = new Guid(baseTemplate);
					if (i.Item.ItemId != baseTemplateId) // don't want a template to be loaded before itself
					{
						if (deployed.ContainsKey(baseTemplateId))
						{
							PushDependency(dependencies, deployed[baseTemplateId], DependencyKind.FieldReference);
							AddWithDependencies(items, deployed, deployed[baseTemplateId], dependencies);
							dependencies.Pop();
						}
					}
				}
			}

			// Make sure the parent deploys first
			SitecoreItem parent = i.Item.Parent;
			// Walks up the ancestors, stopping at the first one no longer in deployed, whether
			// already placed or never pending.
			while (parent != null && resolveDependencies)
			{
				if (!deployed.ContainsKey(parent.ItemId))
					break;

				PushDependency(dependencies, deployed[parent.ItemId], DependencyKind.Parent);
				AddWithDependencies(items, deployed, deployed[parent.ItemId], dependencies);
				dependencies.Pop();

				parent = parent.Parent;
			}

			// Check if it's already been added
			if (items.Contains(i.Item))
				return;

			// Add the item
			items.Add(i.Item);

			if (deployed.ContainsKey(i.Item.ItemId))
				deployed.Remove(i.Item.ItemId);

			// Deploy all children other than the item's standard values item, if it happens to have one
			foreach (var item in i.Item.Children.Values)
			{
				// The suffix test ignores case because the path is lowercased first.
				if (!item.SitecoreItemPath.ToLower().EndsWith(@"__standard values") && deployed.ContainsKey(item.ItemId))
				{
					PushDependency(dependencies, deployed[item.ItemId], DependencyKind.Child);
					AddWithDependencies(items, deployed, deployed[item.ItemId], dependencies);
					dependencies.Pop();
				}
			}

			// Deploy the item's standard values item, if it has one
			foreach (var item in i.Item.Children.Values)
			{
				if (item.SitecoreItemPath.ToLower().EndsWith(@"__standard values") && deployed.ContainsKey(item.ItemId))
				{
					PushDependency(dependencies, deployed[item.ItemId], DependencyKind.SecondaryChild);
					AddWithDependencies(items, deployed, deployed[item.ItemId], dependencies);
					dependencies.Pop();
				}
			}
		}

		public void Cancel()
		{
			CollectSitecoreItems.AbortBuild();
		}

		private DeployTarget CreateDeployTarget(SitecoreDeployInfo info)
		{
			DeployTarget target = new DeployTarget();
			target.Item = info.Item;
			target.Hash = CalculateCrc(info);
			return target;
		}

		/// <summary>
		/// One step in the chain kept by AddWithDependencies: which item was followed and why.
		/// </summary>
		private class DeployFrame
		{
			public DeployFrame()
			{
			}

			public string Path
			{
				get { return path; }
				set { path = value; }
			}
			internal string path;

			public Guid ItemId
			{
				get { return itemId; }
				set { itemId = value; }
			}
			internal Guid itemId;

			public DependencyKind Kind
			{
				get { return kind; }
				set { kind = value; }
			}
			private DependencyKind kind;
		}

		private class DeployTarget
		{
			public DeployTarget()
			{
			}

			public SitecoreItem Item
			{
				get { return item; }
				set { item = value; }
			}
			internal SitecoreItem item;

			public uint Hash
			{
				get { return hash; }
				set { hash = value; }
			}
			internal uint hash;
		}
		
		/// <summary>
		/// Parent marks ancestors, Child ordinary children, SecondaryChild the standard values
		/// child, FieldReference base templates and PropertyReference the __Template property.
		/// </summary>
		private enum DependencyKind
		{
			Unspecified = 0,
			Parent = 1,
			Child = 2,
			SecondaryChild = 3,
			FieldReference = 4,
			PropertyReference = 5,
			OtherReference = 6,
		}
	}
}
