namespace SollaRo.SitecoreCommon.Data.Items
{
    using System;
    using System.Globalization;

    using Fields;

    public class ItemStatistics
    {
        private const string UPDATED = "__Updated";
        private const string DATE_FORMAT = "yyyyMMddTHHmmss";

        private readonly IItem _item;

        public ItemStatistics(IItem item)
        {
            this._item = item;
        }

        /// <summary>
        /// The latest "__Updated" value over all versions of the item, DateTime.MinValue if none
        /// </summary>
        public DateTime Updated
        {
            get
            {
                var result = DateTime.MinValue;
                foreach (Field f in this._item.Fields)
                {
                    DateTime value;
                    if (string.Equals(f.Name, UPDATED, StringComparison.OrdinalIgnoreCase) && f.Value != null && f.Value.Length >= DATE_FORMAT.Length
                        && DateTime.TryParseExact(f.Value.Substring(0, DATE_FORMAT.Length), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                        && value > result)
                    {
                        result = value;
                    }
                }

                return result;
            }
        }
    }
}
