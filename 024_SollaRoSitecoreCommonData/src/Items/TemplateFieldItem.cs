namespace SollaRo.SitecoreCommon.Data.Items
{
    public class TemplateFieldItem : BaseItem
    {
        public TemplateFieldItem(ISitecoreDataSource dataSource)
            : base(dataSource)
        {
        }
    }
}
