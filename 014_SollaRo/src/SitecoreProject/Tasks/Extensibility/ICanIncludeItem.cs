/*
 * Declares the extension point a build calls once per parsed item, passing the item, its source
 * file and any parameter text set on the extension, to decide whether that item goes into the
 * build.
 */

namespace SollaRo.SitecoreProject.Tasks.Extensibility
{
	public interface ICanIncludeItem
	{
		/// <summary>
		/// Determines if an item should be included as part of the build
		/// </summary>
		/// <param name="parameters">If a value is defined on the extension it is passed to this property</param>
		/// <param name="parsedItem">The item being deployed</param>
		/// <param name="filePath">The physical file and path of the item being deployed</param>
		bool IncludeItemInBuild(string parameters, SollaRo.SitecoreCommon.Data.Items.IItem parsedItem, string filePath);
	}
}
