namespace SollaRo.SitecoreProject.VSIP.Utils
{
	/// <summary>
	/// What a web-deploy package carries: code and items (the default), item IDs only, or code only.
	/// </summary>
	public enum WebDeployPackageItems
	{
		CodeAndItems,
		ItemIdsOnly,
		ItemCodeOnly
	}
}
