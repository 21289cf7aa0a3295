namespace SollaRo.SitecoreProject.VSIP.Utils
{
	/// <summary>
	/// Azure code and item package generation options.
	/// </summary>
	internal enum AzureCodeAndItemPackageGenerationOptions
	{
		CodeAndItems,
		CodeOnly,
		ItemOnly,
		CMCDPackages
	}
}
