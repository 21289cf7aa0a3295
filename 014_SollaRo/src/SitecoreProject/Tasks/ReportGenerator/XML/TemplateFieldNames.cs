namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	/// <summary>
	/// Field and section names of layout and rendering items read by the XML report.
	/// </summary>
	public static class TemplateFieldNames
	{
		public const string SYSTEM = "System";
		public const string APPEARANCE = "Appearance";
		public const string ICON = "__Icon";
		public const string LINKDESCRIPTION = "Description";
		public const string LINKTITLE = "Title";
		public const string PAGELEVELTEST = "Page Level Test Item Template";
		public const string LAYOUT = "Layout";
		public const string VIEWPATH = "Path";
		public const string VIEWMODELTYPENAME = "Model";
		public const string CONTROLLERNAME = "Controller";
		public const string CONTROLLERACTION = "Controller Action";
		public const string INDICATORCSSCLASS = "Indicator CSS Class";
		public const string EDITMODEBEHAVIOUR = "Editable";
		public const string PARAMETERS = "Parameters";
		public const string DATASOURCE = "Datasource Location";
		public const string DATASOURCETEMPLATE = "Datasource Template";
		public const string CONTENTEDITOR = "Open Properties after Add";
		public const string CACHABLE = "Cacheable";
		public const string CUSTOM_CACHE = "ClearOnIndexUpdate";
		public const string CACHE_AUTHENTICATION = "VaryByLogin";
		public const string CACHE_DEVICES = "VaryByDevice";
		public const string CACHE_LANGUAGES = "VaryByLanguage";
		public const string CACHE_PERSONALIZED = "VaryByParm";
		public const string CACHE_SHARED = "VaryByData";
		public const string CACHE_USERS = "VaryByUser";
		public const string PATH = "Path";
		public const string COMPATIBLERENDERINGS = "Compatible Renderings";
		public const string ITEMLANGUAGE = "language";
	}

	/// <summary>
	/// Values the XML report writes for fields that hold nothing.
	/// </summary>
	public static class XmlReportGenerator
	{
		public const string DefaultNoValue = "0";
		public const string NoValuePlaceholder = "";
	}
}
