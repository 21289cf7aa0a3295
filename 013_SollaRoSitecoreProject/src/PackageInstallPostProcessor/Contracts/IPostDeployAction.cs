namespace SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts
{
	using System.Xml.Linq;

	/// <summary>
	/// Interface for post deploy actions
	/// </summary>
	public interface IPostDeployAction
	{
		/// <summary>
		/// Run the post deploy action
		/// </summary>
		/// <param name="deployedItems">List of changes items, in the same format as "deployedItems.xml" which is present in every update package</param>
		/// <param name="host">Host callback</param>
		void RunPostDeployAction(XDocument deployedItems, IPostDeployActionHost host, string parameter);
	}

	/// <summary>
	/// Interface between the post deploy action and the client
	/// </summary>
	public interface IPostDeployActionHost
	{
		void LogMessage(string formatString, params object[] args);
	}
}
