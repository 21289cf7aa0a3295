using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.Tasks
{
	public partial class DeploySitecoreItems
	{
		public override bool Execute()
		{
			try
			{
				return DeployItems();
			}
			catch (Exception ex)
			{
				return TdsClientFactory.LogFailure(Log, ex);
			}
		}

		/// <summary>
		/// Checks the collected item tree, orders the deployable items so that each follows what it
		/// depends on, and loads them one by one through the connector. Deploy-once items that
		/// already exist are left alone; in lightning mode items whose CRC matches the target's are
		/// skipped. The collected items are kept per project for the post-deploy actions.
		/// </summary>
		private bool DeployItems()
		{
			SerializationFormats? format = null;
			SerializationFormats parsedFormat;
			if (Enum.TryParse(SerializationFormat, true, out parsedFormat))
				format = parsedFormat;

			if (!ValidateItemTree(CollectSitecoreItems.RootItem))
				return false;

			TdsServiceSoapClient client = TdsClientFactory.CreateClient(SitecoreUrl, ConnectorTimeoutSeconds, Log, format);

			var pending = CollectSitecoreItems.DeployInfoById.Values
				.Where(i => i.Item.IsDeployable && i.Item.ItemDeployment != ItemDeploymentOptions.NeverDeploy)
				.ToDictionary(i => i.Item.ItemId);

			var ordered = new List<SitecoreItem>();
			var dependencies = new Stack<DeployFrame>();
			foreach (var info in pending.Values.ToList())
			{
				if (!pending.ContainsKey(info.Item.ItemId))
					continue;

				PushDependency(dependencies, info, DependencyKind.Unspecified);
				AddWithDependencies(ordered, pending, info, dependencies);
				dependencies.Pop();
			}

			var targets = ordered.Select(i => CreateDeployTarget(CollectSitecoreItems.DeployInfoById[i.ItemId])).ToList();

			if (LightningDeployMode && targets.Count > 0)
			{
				var ids = new ArrayOfGuid();
				ids.AddRange(targets.Select(t => t.Item.ItemId));
				ItemCrc[] crcs = TdsClientFactory.InvokeWithRetry(client, key => client.GetItemCrcList(key, SitecoreConnectorAccessGuid, SitecoreDatabase, ids));
				var targetCrcs = crcs.ToDictionary(c => c.ItemId, c => c.RevisionCrc);
				foreach (var target in targets)
				{
					uint crc;
					target.Item.ItemCrcMatch = targetCrcs.TryGetValue(target.Item.ItemId, out crc) && crc == target.Hash;
				}
			}

			bool success = true;
			foreach (var target in targets)
			{
				if (CollectSitecoreItems.abortRequested)
				{
					Log.LogWarning("Deployment cancelled.");
					return false;
				}

				SitecoreItem item = target.Item;
				if (LightningDeployMode && item.ItemCrcMatch)
				{
					Log.LogMessage(MessageImportance.Low, "Unchanged, not deployed: {0}", item.SitecoreItemPath);
					continue;
				}

				if (item.ItemDeployment == ItemDeploymentOptions.DeployOnce
					&& client.ItemExists(SitecoreDatabase, SitecoreConnectorAccessGuid, item.ItemId.ToString("B")))
				{
					Log.LogMessage(MessageImportance.Low, "Deploy once item already present: {0}", item.SitecoreItemPath);
					continue;
				}

				byte[] definition = File.ReadAllBytes(Path.Combine(Environment.CurrentDirectory, item.ItemFile));
				bool loaded = TdsClientFactory.InvokeWithRetry(client, key => client.LoadItem(key, SitecoreDatabase, SitecoreConnectorAccessGuid, item.SitecoreItemPath, definition));
				if (loaded)
				{
					Log.LogMessage(MessageImportance.Normal, "Deployed {0}", item.SitecoreItemPath);
				}
				else
				{
					Log.LogError("Item '{0}' could not be deployed.", item.SitecoreItemPath);
					success = false;
				}
			}

			Guid projectGuid;
			if (Guid.TryParse(ProjectId, out projectGuid))
			{
				lock (CollectSitecoreItems.cacheLock)
				{
					CollectSitecoreItems.DeployInfoCache[projectGuid] = new Dictionary<Guid, SitecoreDeployInfo>(CollectSitecoreItems.DeployInfoById);
				}
			}

			return success;
		}

		/// <summary>
		/// Records on the dependency chain which item is followed next and why.
		/// </summary>
		private void PushDependency(Stack<DeployFrame> dependencies, SitecoreDeployInfo info, DependencyKind kind)
		{
			dependencies.Push(new DeployFrame { Path = info.Item.SitecoreItemPath, ItemId = info.Item.ItemId, Kind = kind });
		}
	}
}
