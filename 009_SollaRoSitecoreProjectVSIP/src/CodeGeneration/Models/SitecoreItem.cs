using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
#if !VSIP2019
    [Serializable]
    public class SitecoreItem
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Data { get; set; }
        public SitecoreItem Parent { get; set; }
        public string TemplateName { get; set; }
        public Guid TemplateId { get; set; }
        public string Namespace { get; set; }
        public Dictionary<string, string> SitecoreFields;

        public SitecoreItem()
        {
            SitecoreFields = new Dictionary<string, string>();
        }
    }
#endif

    [Serializable]
    public class SitecoreField : SitecoreItem
    {
        public string Type { get; set; }

        public SitecoreField()
        {
        }

        protected SitecoreField(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            Type = info.GetString("Type");
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Type", Type);
        }
    }

#if !VSIP2019
    [Serializable]
    public class SitecoreTemplate : SitecoreItem
    {
        public List<SitecoreTemplate> BaseTemplates { get; set; }
        public List<SitecoreField> Fields { get; set; }

        public SitecoreTemplate()
        {
            Fields = new List<SitecoreField>();
            BaseTemplates = new List<SitecoreTemplate>();
        }
    }
#endif
}
