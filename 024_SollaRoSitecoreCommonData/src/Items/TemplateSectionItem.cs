namespace SollaRo.SitecoreCommon.Data.Items
{
    using System.Collections.Generic;
    using System.Linq;

    public class TemplateSectionItem : BaseItem
    {
        public TemplateSectionItem(ISitecoreDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// The fields defined in this section (its field children)
        /// </summary>
        public List<TemplateFieldItem> OwnFields
        {
            get
            {
                return this.Children.OfType<TemplateFieldItem>().ToList();
            }
        }
    }
}
