namespace SollaRo.SitecoreProject.VSIP.Utils
{
	/// <summary>
	/// Serialization formats.
	/// </summary>
	public enum SerializationFormats
	{
		Item,
		YML
	}
}
