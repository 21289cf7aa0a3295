/*
 * Edits Web.config in place to drop the service connector settings. It removes the
 * System.ServiceModel dependentAssembly entry found under the runtime section and the client
 * element under system.serviceModel. Each removal is skipped when its node is absent. Every change
 * is made in memory, and the file is written only by the final Save.
 */
using System;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.Xml;

namespace SollaRo.SitecoreProject.Tasks
{
	public class RemoveSitecoreConnector : Task
	{
		#region Constructors
		public RemoveSitecoreConnector()
			: base()
		{
			// Empty - nothing to do here.
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the path to the Web.config.
		/// </summary>
		[Required]
		public string WebConfigPath { get; set; }

		#endregion

		#region Task methods

		public override bool Execute()
		{
			try
			{
				XmlDocument webConfig = new XmlDocument();
				// With a null resolver, Load does not fetch any external DTDs or entities that the
				// file references.
				webConfig.XmlResolver = null;
				webConfig.Load(this.WebConfigPath);

				XmlNamespaceManager namespaces = new XmlNamespaceManager(webConfig.NameTable);
				namespaces.AddNamespace("asm", "urn:schemas-microsoft-com:asm.v1");
				XmlNode assemblyBindingNode = webConfig.SelectSingleNode(@"//configuration/runtime/asm:*", namespaces);
				if (assemblyBindingNode != null)
				{
					XmlNode foundNode = assemblyBindingNode.SelectSingleNode(@"asm:dependentAssembly[asm:assemblyIdentity/@name='System.ServiceModel']", namespaces);
					if (foundNode != null)
					{
						// remove the DependentAssembly
						foundNode.ParentNode.RemoveChild(foundNode);
					}
				}

				XmlElement systemServiceModel = webConfig.SelectSingleNode(@"/configuration/system.serviceModel") as XmlElement;
				if (systemServiceModel != null)
				{
					// Only the client child is removed. Bindings and other system.serviceModel
					// settings stay in the file.
					XmlElement clientNode = systemServiceModel.SelectSingleNode(@"./client") as XmlElement;
					if (clientNode != null)
					{
						clientNode.ParentNode.RemoveChild(clientNode);
					}
				}

				webConfig.Save(this.WebConfigPath);
			}
			catch (Exception ex)
			{
				// The log line names the exception type and the config path, so a failure can be
				// traced to the file being edited.
				this.Log.LogError("Unexpected exception: {0} ({1}) occurred configuring the Web.config file '{2}'", ex.Message, ex.GetType().Name, this.WebConfigPath);
				return false;
			}
			return true;
		}
		#endregion
	}
}
