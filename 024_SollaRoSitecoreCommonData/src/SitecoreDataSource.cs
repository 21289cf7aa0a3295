namespace SollaRo.SitecoreCommon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SollaRo.SitecoreCommon.Data.Items;

    public abstract class SitecoreDataSource : ISitecoreDataSource
    {
        public abstract string Description { get; }

        public virtual IList<IItem> Items { get; protected set; }

        public virtual IEnumerable<TemplateItem> Templates
        {
            get
            {
                return this.Items.SelectRecursive(i => i.Children).OfType<TemplateItem>();
            }
        }

        public virtual IItem GetItem(Guid itemID)
        {
            return this.Items.FindRecursive(i => i.Children, i => i.ID == itemID);
        }
    }
}
