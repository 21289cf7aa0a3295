namespace SollaRo.SitecoreCommon.Data.Items
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TemplateItem : BaseItem
    {
        private static readonly Guid BaseTemplateFieldId = new Guid("{12C33F3F-86C5-43A5-AEB4-5598CEC45116}");

        private List<Guid> _baseTemplateIds;

        public TemplateItem(ISitecoreDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// IDs of the base templates, read from the "__Base template" field
        /// </summary>
        public List<Guid> BaseTemplateIds
        {
            get
            {
                if (this._baseTemplateIds == null)
                {
                    this._baseTemplateIds = new List<Guid>();
                    var baseTemplates = this.Fields[BaseTemplateFieldId];
                    if (baseTemplates != null && baseTemplates.Value != null)
                    {
                        foreach (var text in baseTemplates.Value.Split(new[] { '|', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            Guid id;
                            if (Guid.TryParse(text.Trim(), out id) && !this._baseTemplateIds.Contains(id))
                            {
                                this._baseTemplateIds.Add(id);
                            }
                        }
                    }
                }

                return this._baseTemplateIds;
            }
        }

        /// <summary>
        /// The sections of the template (its section children)
        /// </summary>
        public List<TemplateSectionItem> Sections
        {
            get
            {
                return this.Children.OfType<TemplateSectionItem>().ToList();
            }
        }
    }
}
