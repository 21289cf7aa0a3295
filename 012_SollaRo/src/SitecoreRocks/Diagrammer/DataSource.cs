/*
 * Turns the templates XML returned by the server into a data source whose Items are trees of
 * template items. The constructor parses the document at once, building one template per
 * /templates/template element. Each template gets its sections as children, and each section gets
 * its fields as children. GetItem finds any node in these trees by ID with a depth-first search.
 * Description labels the source with the site and database names.
 */
namespace SollaRo.SitecoreRocks.Diagrammer
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using SollaRo.SitecoreCommon.Data;
    using SollaRo.SitecoreCommon.Data.Fields;
    using SollaRo.SitecoreCommon.Data.Items;

    using SollaRo.SitecoreCommon.Diagrammer;

    internal class DataSource : SitecoreDataSource
    {
        /// <summary>
        /// The placeholders are filled with the site name, then the database name.
        /// </summary>
        private const string DESCRIPTION = "Sitecore Rocks: {0} - {1}";

        public string RocksSiteName { get; set; }
        public string RocksDatabase { get; set; }

        public DataSource(string rocksSiteName, string rocksDB, XmlDocument doc)
        {
            this.RocksSiteName = rocksSiteName;
            this.RocksDatabase = rocksDB;
            this.LoadData(doc);
        }

        public override string Description
        {
            get
            {
                return string.Format(DESCRIPTION, this.RocksSiteName, this.RocksDatabase);
            }
        }

        public override IItem GetItem(Guid itemID)
        {
            // The search covers templates, sections and fields alike, depth-first, and returns the
            // first node whose ID matches, or null. Reading ID parses each visited node's id
            // property, so every node visited before a match needs a valid one.
            return this.Items.FindRecursive(i => i.Children, i => i.ID == itemID);
        }

        private void LoadData(XmlDocument doc)
        {
            // Any items loaded before are replaced. Only top-level templates are added here;
            // sections and fields hang beneath them.
            this.Items = new List<IItem>();
            XmlNodeList templateNodes = doc.SelectNodes("/templates/template");
            foreach (XmlNode templateNode in templateNodes)
            {
                var item = Factory.GetTemplate(this, templateNode);
                this.Items.Add(item);
            }
        }
        /// <summary>
        /// This nested builder turns one template element and its sections and fields into items.
        /// </summary>
        private class Factory
        {
            public static TemplateItem GetTemplate(ISitecoreDataSource datasource, XmlNode node)
            {
                var template = new TemplateItem(datasource);

                foreach (XmlAttribute att in node.Attributes)
                {
                    //just stuff everything in the property bag
                    template.Properties.Add(att.Name, att.Value);

                    // Dictionary.Add throws on a duplicate key, so an element that also carried a
                    // path attribute would fail at the Add below.
                    if (att.Name == "fullname")
                    {
                        //no path for the root item so manufacture one
                        string value = att.Value;
                        // For example, fullname "Sample/MyTemplate" gives the path
                        // "/sitecore/templates/Sample/MyTemplate".
                        template.Properties.Add("path", @"/sitecore/templates/" + value);
                    }
                }

                // This relative XPath selects only the direct section children of this template
                // element.
                XmlNodeList sectionNodes = node.SelectNodes("./section");
                foreach (XmlNode sectionNode in sectionNodes)
                {
                    var sectionItem = new TemplateSectionItem(datasource);
                    foreach (XmlAttribute sectionAtt in sectionNode.Attributes)
                    {
                        // Section attributes are copied into the property bag as they are, and a
                        // repeated attribute name would throw on Add.
                        sectionItem.Properties.Add(sectionAtt.Name, sectionAtt.Value);
                    }

                    // Only the direct field children of this section are selected.
                    XmlNodeList fieldNodes = sectionNode.SelectNodes("./field");
                    foreach (XmlNode fieldNode in fieldNodes)
                    {
                        var fieldItem = new TemplateFieldItem(datasource);
                        foreach (XmlAttribute fieldAtt in fieldNode.Attributes)
                        {
                            fieldItem.Properties.Add(fieldAtt.Name, fieldAtt.Value);
                        }
                        // Fields become children of their section, so the tree reads template,
                        // then section, then field.
                        sectionItem.Children.Add(fieldItem);
                    }

                    template.Children.Add(sectionItem);
                }

                //handle baseids
                XmlAttribute baseIdAttr = node.Attributes["baseids"];
                // A missing baseids attribute counts as empty and produces no base templates.
                string baseIdText = baseIdAttr != null ? baseIdAttr.Value : string.Empty;
                // The value is pipe-separated, and RemoveEmptyEntries drops blank entries, so
                // "{A}||{B}|" yields two ids.
                string[] baseIds = baseIdText.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var baseId in baseIds)
                {
                    // Every entry must parse as a Guid, or building the whole data source fails
                    // with a FormatException.
                    template.BaseTemplateIds.Add(new Guid(baseId));
                }

                return template;
            }
        }
    }
}
