/*
 * Lists the choices deployment code reads for each item: how often an item or field is written to
 * the target, and how far below a deployed item its children are kept in step with it.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using SollaRo.SitecoreProject.Tasks.Extensibility;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.Tasks
{
	/// <summary>
	/// Defines all the options that can be used when deploying items
	/// </summary>
	public enum ItemDeploymentOptions
	{
		/// <summary>
		/// Neither enum sets explicit values, so this is 0 and an unset option field already means
		/// deploy once.
		/// </summary>
		DeployOnce,		// Default, can be used on items, standard values, and fields
		AlwaysUpdate,	// Update items & standard values.
		NeverDeploy,		// Never deploy a field, only valid for fields
		AlwaysUpdateWithChildren	// Update the item and everything below it
	}

	/// <summary>
	/// Defines all the child synchronization modes possible
	/// </summary>
	public enum ChildItemSynchronizationOptions
	{
		/// <summary>
		/// Child item synchronization will not occur. This is the default.
		/// </summary>
		NoChildSynchronization,
		/// <summary>
		/// All descendants of the item being deployed will be synchronized as well.
		/// </summary>
		KeepAllChildrenSynchronized,
		/// <summary>
		/// Only the direct children of the item will be synchronized.
		/// </summary>
		KeepDirectDescendantsSynchronized,
	}
}
