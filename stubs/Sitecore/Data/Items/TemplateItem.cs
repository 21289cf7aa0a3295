// Stands in for the Sitecore API: Sitecore.Data.Items.TemplateItem and TemplateFieldItem.
using System.Linq;
using Sitecore.Data.Templates;

namespace Sitecore.Data.Items
{
    public class TemplateItem
    {
        public TemplateItem(Item item)
        {
            InnerItem = item;
        }

        public Item InnerItem { get; private set; }

        public ID ID
        {
            get { return InnerItem.ID; }
        }

        public string Name
        {
            get { return InnerItem.Name; }
        }

        public string FullName
        {
            get
            {
                Template template = Template;
                return template == null ? InnerItem.Name : template.FullName;
            }
        }

        public Database Database
        {
            get { return InnerItem.Database; }
        }

        /// <summary>The standard values item named by the template, or null.</summary>
        public Item StandardValues
        {
            get
            {
                Template template = Template;
                return template == null || template.StandardValueHolderId.IsNull ? null : InnerItem.Database.GetItem(template.StandardValueHolderId, InnerItem.Language);
            }
        }

        /// <summary>The fields of the template and of its base templates.</summary>
        public TemplateFieldItem[] Fields
        {
            get { return GetFields(true); }
        }

        public TemplateFieldItem[] OwnFields
        {
            get { return GetFields(false); }
        }

        public TemplateItem[] BaseTemplates
        {
            get
            {
                Template template = Template;
                return template == null ? new TemplateItem[0] : template.BaseIDs.Select(id => (TemplateItem)InnerItem.Database.GetItem(id, InnerItem.Language)).Where(t => t != null).ToArray();
            }
        }

        public static explicit operator TemplateItem(Item item)
        {
            return item == null ? null : new TemplateItem(item);
        }

        public static implicit operator Item(TemplateItem templateItem)
        {
            return templateItem == null ? null : templateItem.InnerItem;
        }

        private Template Template
        {
            get { return Managers.TemplateManager.GetTemplate(InnerItem.ID, InnerItem.Database); }
        }

        private TemplateFieldItem[] GetFields(bool includeBase)
        {
            Template template = Template;
            if (template == null)
            {
                return new TemplateFieldItem[0];
            }
            return template.GetFields(includeBase)
                .Select(f => InnerItem.Database.GetItem(f.ID, InnerItem.Language))
                .Where(i => i != null)
                .Select(i => new TemplateFieldItem(i))
                .ToArray();
        }
    }

    public class TemplateFieldItem
    {
        public TemplateFieldItem(Item item)
        {
            InnerItem = item;
        }

        public Item InnerItem { get; private set; }

        public ID ID
        {
            get { return InnerItem.ID; }
        }

        public string Name
        {
            get { return InnerItem.Name; }
        }

        public string Type
        {
            get { return InnerItem[TemplateFieldIDs.Type]; }
        }

        public static implicit operator Item(TemplateFieldItem fieldItem)
        {
            return fieldItem == null ? null : fieldItem.InnerItem;
        }
    }
}
