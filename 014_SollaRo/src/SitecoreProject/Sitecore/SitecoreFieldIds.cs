namespace SollaRo.SitecoreProject.Sitecore
{
	/// <summary>
	/// Names of the fields the placeholder settings report reads.
	/// </summary>
	public static class SitecoreFieldIds
	{
		public static class Item
		{
			public static class PlaceHolderSettings
			{
				public const string LayoutFieldId = "Placeholder Key";
				public const string OldAcceptedRenderingField = "Allowed Controls";
				public const string OldExcludeExclusiveRenderingField = "Editable";
				public const string OldExcludedRenderingIdField = "Excluded Controls";
			}
		}
	}
}
