namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Support
{
	/// <summary>
	/// Folder and file-name suffixes of the icons a report downloads beside itself.
	/// </summary>
	public static class ReportGeneratorConstants
	{
		public const string SCREENSHOT_DIRECTORY = "Images";
		public const string LARGE_ICON = "_large.png";
		public const string SMALL_ICON = "_small.png";
		public const string LANGUAGE_WILDCARD = "*";
	}
}
