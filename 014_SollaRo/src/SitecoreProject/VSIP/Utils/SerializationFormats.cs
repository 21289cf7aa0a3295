/*
 * The choices of on-disk item format; Item is 0 and so the default value.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
	/// <summary>
	/// Defines various formats that can be used
	/// </summary>
	public enum SerializationFormats
	{
		Item,
		YML
	}
}
