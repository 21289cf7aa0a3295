/*
 * Reads each role file named in RoleItems and parses it into a Role to get its name. It then sends
 * the raw XML as UTF-8 bytes to the connector's LoadRole through one client built from SitecoreUrl
 * and ConnectorTimeoutSeconds. InvokeWithLogging supplies the key argument for each call.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.ServiceModel;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.SitecoreCommon.Data;

namespace SollaRo.SitecoreProject.Tasks
{
	public class DeploySitecoreRoles : Task
	{
		[Required]
		public String SitecoreUrl
		{
			get { return sitecoreUrl; }
			set { sitecoreUrl = value; }
		}
		internal String sitecoreUrl;

		[Required]
		public String SitecoreConnectorAccessGuid
		{
			get { return sitecoreConnectorAccessGuid; }
			set { sitecoreConnectorAccessGuid = value; }
		}
		internal String sitecoreConnectorAccessGuid;

		[Required]
		public ITaskItem[] RoleItems
		{
			get { return roleItems; }
			set { roleItems = value; }
		}
		internal ITaskItem[] roleItems;

		public String ConnectorTimeoutSeconds
		{
			get { return connectorTimeoutSeconds; }
			set { connectorTimeoutSeconds = value; }
		}
		internal String connectorTimeoutSeconds;

		public override bool Execute()
		{
			try
			{
				TdsServiceSoapClient client = TdsClientFactory.CreateClient(sitecoreUrl, connectorTimeoutSeconds, Log, null);
				// Roles are sent in RoleItems order; a missing file or any failure ends the loop,
				// so roles already sent stay deployed and later ones are skipped.
				foreach (ITaskItem item in roleItems)
				{
					if (File.Exists(item.ItemSpec))
					{
						String xml = File.ReadAllText(item.ItemSpec);
						SitecoreCommon.Data.Roles.Role currentRole = SitecoreCommon.Data.Factory.GetRole(xml);
						TdsClientFactory.InvokeWithLogging(client, (string key) =>
						{
							client.LoadRole(key, SitecoreConnectorAccessGuid, currentRole.RoleName, ASCIIEncoding.UTF8.GetBytes(xml));
						});
						Log.LogMessage("Role [[{0}]] deployed.", currentRole.RoleName);
					}
					else
					{
						throw new FileNotFoundException(item.ItemSpec);
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure, a missing file included, becomes one logged error and a false
				// result instead of an exception.
				Log.LogError("Sitecore role deployment failed: {0}", ex.Message);
				return false;
			}

			return true;
		}
	}
}
