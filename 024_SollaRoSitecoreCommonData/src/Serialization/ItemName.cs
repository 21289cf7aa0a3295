namespace SollaRo.SitecoreCommon.Data.Serialization
{
    internal static class ItemName
    {
        /// <summary>
        /// Extension of a serialized item file
        /// </summary>
        public const string Extension = ".item";
    }
}
