/*
 * Points a deployment property editor at a project and a starting node.
 */
namespace SollaRo.SitecoreProject.VSIP.Controls.Contracts {
	internal interface IDeploymentPropertyManager {
		void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startingNode);
	}
}
