using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Data.Parser.Parsers;

namespace SollaRo.SitecoreCommon.Data
{
	public static partial class Factory
	{
		/// <summary>
		/// Creates an item from the raw text of a serialized item, in either the .item or the .yml format.
		/// </summary>
		/// <param name="dataSource">The data source the item belongs to (may be null).</param>
		/// <param name="content">The raw text.</param>
		/// <returns>Returns the item.</returns>
		public static IItem GetItem(ISitecoreDataSource dataSource, string content)
		{
			if (content.StartsWith("---") && !content.StartsWith("----"))
			{
				return YmlFileParser.ParseYmlFile(dataSource, content);
			}

			return ItemFileParser.ParseItemFile(dataSource, content);
		}
	}
}
