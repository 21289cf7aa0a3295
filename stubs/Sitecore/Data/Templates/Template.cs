// Stands in for the Sitecore API: Sitecore.Data.Templates (Template, TemplateSection, TemplateField), built from the template items of a database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Sitecore.Data.Templates
{
    public class Template
    {
        private readonly Database _database;
        private readonly List<TemplateSection> _sections = new List<TemplateSection>();
        private Dictionary<ID, TemplateField> _allFields;

        internal Template(Database database, ItemRecord record)
        {
            _database = database;
            ID = record.ID;
            Name = record.Name;
            string fullPath = database.GetPath(record.ID);
            const string templatesRoot = "/sitecore/templates/";
            FullName = fullPath.StartsWith(templatesRoot, StringComparison.OrdinalIgnoreCase) ? fullPath.Substring(templatesRoot.Length) : fullPath;
            Icon = Value(record, FieldIDs.Icon);
            BaseIDs = ParseIds(Value(record, FieldIDs.BaseTemplate));
            ID standardValues;
            StandardValueHolderId = ID.TryParse(Value(record, FieldIDs.StandardValues), out standardValues) ? standardValues : ID.Null;
            foreach (ItemRecord sectionRecord in database.GetChildRecords(record.ID).Where(r => r.TemplateID == TemplateIDs.TemplateSection))
            {
                _sections.Add(new TemplateSection(this, database, sectionRecord));
            }
        }

        public ID ID { get; private set; }

        public string Name { get; private set; }

        public string FullName { get; private set; }

        public string Icon { get; private set; }

        public ID[] BaseIDs { get; private set; }

        public ID StandardValueHolderId { get; private set; }

        public Database Database
        {
            get { return _database; }
        }

        public TemplateSection[] GetSections()
        {
            return _sections.ToArray();
        }

        public TemplateField[] GetFields()
        {
            return GetFields(true);
        }

        public TemplateField[] GetFields(bool includeBase)
        {
            if (!includeBase)
            {
                return _sections.SelectMany(s => s.GetFields()).ToArray();
            }
            return AllFields().Values.ToArray();
        }

        public TemplateField[] GetOwnFields()
        {
            return GetFields(false);
        }

        /// <summary>Finds a field on the template or one of its base templates.</summary>
        public TemplateField GetField(ID fieldId)
        {
            TemplateField field;
            return fieldId != null && AllFields().TryGetValue(fieldId, out field) ? field : null;
        }

        public TemplateField GetField(string fieldName)
        {
            return AllFields().Values.FirstOrDefault(f => string.Equals(f.Name, fieldName, StringComparison.OrdinalIgnoreCase));
        }

        public Template[] GetBaseTemplates()
        {
            Dictionary<ID, Template> templates = Managers.TemplateManager.GetTemplates(_database);
            return BaseIDs.Where(templates.ContainsKey).Select(id => templates[id]).ToArray();
        }

        public bool DescendsFromOrEquals(ID templateId)
        {
            return ID == templateId || BaseTemplatesClosure().Any(t => t.ID == templateId);
        }

        public override string ToString()
        {
            return FullName;
        }

        internal static string Value(ItemRecord record, ID fieldId)
        {
            string value;
            return record.Shared.TryGetValue(fieldId, out value) ? value : string.Empty;
        }

        private Dictionary<ID, TemplateField> AllFields()
        {
            if (_allFields == null)
            {
                Dictionary<ID, TemplateField> fields = new Dictionary<ID, TemplateField>();
                foreach (Template template in new[] { this }.Concat(BaseTemplatesClosure()))
                {
                    foreach (TemplateField field in template._sections.SelectMany(s => s.GetFields()))
                    {
                        if (!fields.ContainsKey(field.ID))
                        {
                            fields.Add(field.ID, field);
                        }
                    }
                }
                _allFields = fields;
            }
            return _allFields;
        }

        private List<Template> BaseTemplatesClosure()
        {
            List<Template> result = new List<Template>();
            Queue<Template> pending = new Queue<Template>(GetBaseTemplates());
            while (pending.Count > 0)
            {
                Template template = pending.Dequeue();
                if (template.ID == ID || result.Any(t => t.ID == template.ID))
                {
                    continue;
                }
                result.Add(template);
                foreach (Template baseTemplate in template.GetBaseTemplates())
                {
                    pending.Enqueue(baseTemplate);
                }
            }
            return result;
        }

        private static ID[] ParseIds(string value)
        {
            List<ID> ids = new List<ID>();
            foreach (string part in value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ID id;
                if (ID.TryParse(part, out id))
                {
                    ids.Add(id);
                }
            }
            return ids.ToArray();
        }
    }

    public class TemplateSection
    {
        private readonly List<TemplateField> _fields = new List<TemplateField>();

        internal TemplateSection(Template template, Database database, ItemRecord record)
        {
            Template = template;
            ID = record.ID;
            Name = record.Name;
            Icon = Template.Value(record, FieldIDs.Icon);
            Sortorder = TemplateField.ParseInt(Template.Value(record, FieldIDs.Sortorder));
            foreach (ItemRecord fieldRecord in database.GetChildRecords(record.ID).Where(r => r.TemplateID == TemplateIDs.TemplateField))
            {
                _fields.Add(new TemplateField(this, fieldRecord));
            }
        }

        public Template Template { get; private set; }

        public ID ID { get; private set; }

        public string Name { get; private set; }

        public string Icon { get; private set; }

        public int Sortorder { get; private set; }

        public TemplateField[] GetFields()
        {
            return _fields.ToArray();
        }
    }

    public class TemplateField
    {
        internal TemplateField(TemplateSection section, ItemRecord record)
        {
            Section = section;
            ID = record.ID;
            Name = record.Name;
            Icon = Template.Value(record, FieldIDs.Icon);
            Sortorder = ParseInt(Template.Value(record, FieldIDs.Sortorder));
            Type = Template.Value(record, TemplateFieldIDs.Type);
            Source = Template.Value(record, TemplateFieldIDs.Source);
            Style = Template.Value(record, FieldIDs.Style);
            IsShared = Template.Value(record, TemplateFieldIDs.Shared) == "1";
            IsUnversioned = Template.Value(record, TemplateFieldIDs.Unversioned) == "1";
            IsBlob = Template.Value(record, TemplateFieldIDs.Blob) == "1";
        }

        public TemplateSection Section { get; private set; }

        public Template Template
        {
            get { return Section.Template; }
        }

        public ID ID { get; private set; }

        public string Name { get; private set; }

        public string Key
        {
            get { return Name.ToLowerInvariant(); }
        }

        public string Icon { get; private set; }

        public int Sortorder { get; private set; }

        public string Type { get; private set; }

        public string Source { get; private set; }

        public string Style { get; private set; }

        public bool IsShared { get; private set; }

        public bool IsUnversioned { get; private set; }

        public bool IsBlob { get; private set; }

        internal static int ParseInt(string value)
        {
            int number;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
        }
    }
}
