/*
 * Holds one node of an item tree read for deployment: each SitecoreItem links to its Parent and
 * keeps its children keyed by string, along with template, deployment and code generation
 * settings. The four properties at the end only expose the internal fields of the same meaning, so
 * code outside the assembly can read and set them.
 */
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.Tasks
{
	public class SitecoreItem
	{
        public string SitecoreItemPath;
		public string ItemFile;
		public System.Guid ItemId;
		public ItemDeploymentOptions ItemDeployment;
		public ChildItemSynchronizationOptions ChildItemSynchronization;
		public SitecoreItem Parent;
		public Dictionary<string, SitecoreItem> Children = new Dictionary<string, SitecoreItem>();
		public Dictionary<NameAndLanguage, string> DeployAlwaysFields = new Dictionary<NameAndLanguage, string>();
		public string TemplateName;
		public string TemplateId;
		public bool IsDeployable;
		internal string codeGenTemplate;
		internal string codeGenNamespace;
		internal string codeGenData;
		internal bool crcMatched;

		public string CodeGenTemplate { get { return codeGenTemplate; } set { codeGenTemplate = value; } }
		public string CodeGenNamespace { get { return codeGenNamespace; } set { codeGenNamespace = value; } }
		public string CodeGenData { get { return codeGenData; } set { codeGenData = value; } }
		public bool ItemCrcMatch { get { return crcMatched; } set { crcMatched = value; } }
	}
}
