namespace SollaRo.SitecoreProject.PackageInstallPostProcessor
{
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Linq;
	using System.Xml.Linq;
	using SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn;
	using SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts;
	using Sitecore.Install.Framework;
	using Sitecore.IO;

	/// <summary>
	/// Post step of the update packages: runs the post deploy actions listed in the package's "_DEV/DeployedItems.xml", by Order
	/// </summary>
	public class DoPostDeployActions : IPostStep
	{
		private const string DEPLOYED_ITEMS_FILE = "~/_DEV/DeployedItems.xml";

		public void Run(ITaskOutput output, NameValueCollection metaData)
		{
			var deployedItemsPath = FileUtil.MapPath(DEPLOYED_ITEMS_FILE);
			if (!File.Exists(deployedItemsPath))
			{
				output.Alert(string.Format("Can not find {0}. No post deploy actions were run.", deployedItemsPath));
				return;
			}

			var deployedItems = XDocument.Load(deployedItemsPath);
			var host = new LoggingPostDeployActionHost();
			var postDeployActions = deployedItems.Root.Elements("PostDeployAction")
				.OrderBy(e => { int order; return int.TryParse((string)e.Attribute("Order"), out order) ? order : 999; });

			foreach (var postDeployAction in postDeployActions)
			{
				var typeName = (string)postDeployAction.Attribute("TypeName");
				var parameter = (string)postDeployAction.Attribute("Parameter");
				var actionType = Type.GetType(typeName);
				if (actionType == null)
				{
					throw new InvalidOperationException(string.Format("Could not create type {0}", typeName));
				}

				var action = Activator.CreateInstance(actionType) as IPostDeployAction;
				if (action == null)
				{
					throw new InvalidOperationException(string.Format("Type {0} does not implement IPostDeployAction interface", typeName));
				}

				output.Info(string.Format("Executing post deploy action '{0}' with parameter '{1}'", typeName, parameter));
				action.RunPostDeployAction(deployedItems, host, parameter);
				output.Info(string.Format("Post deploy action '{0}' complete", typeName));
			}
		}
	}
}
