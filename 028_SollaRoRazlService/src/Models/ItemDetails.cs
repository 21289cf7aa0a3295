/*
 * Plain data classes describing an item and its server, with no behaviour of their own.
 * ItemDetails nests the pieces: an ItemProperties header, shared fields as a flat FieldInfo array,
 * versioned fields grouped first by version Number and then by language, and unversioned fields
 * grouped by language alone. FieldInfo adds name, type and an Id to the raw FieldData value, and
 * ServerInformation lists SiteInformation entries.
 */
using System;

namespace SollaRo.Razl.Service.Models
{
    public class DatabaseInfo
    {
        public string Name { get; set; }
        public string Icon { get; set; }
    }

    public class FieldData
    {
        public Guid FieldID { get; set; }
        /// <summary>
        /// Field content kept as raw bytes, alongside the Blob, IsShared and IsUnversioned flags
        /// that classify it.
        /// </summary>
        public byte[] ValueBytes { get; set; }
        public bool Blob { get; set; }
        public bool IsShared { get; set; }
        public bool IsUnversioned { get; set; }
    }

    public class FieldInfo : FieldData
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public Guid Id { get; set; }
    }

    public class FieldLanguageInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Fields belonging to the one language named by Name and DisplayName.
        /// </summary>
        public FieldInfo[] Fields { get; set; }
    }

    public class ItemDetails
    {
        public ItemProperties Properties { get; set; }
        public FieldInfo[] SharedFields { get; set; }
        public FieldInfoVersioned[] VersionedFields { get; set; }
        public FieldLanguageInfo[] Unversioned { get; set; }
    }

    public class ItemProperties
    {
        public string Name { get; set; }
        public bool HasChildren { get; set; }
        public string Icon { get; set; }
        public Guid Id { get; set; }
        public int Version { get; set; }
        public string Path { get; set; }
        public Guid ParentId { get; set; }
        public Guid BranchId { get; set; }
        public Guid TemplateId { get; set; }
        public uint ItemCrc { get; set; }
        public string TemplateName { get; set; }
        public string TemplatePath { get; set; }
        public string Database { get; set; }
        public DateTime LastUpdateDate { get; set; }
    }
    
    public class ServerInformation
    {
        public string Version { get; set; }
        public string Info { get; set; }
        public string Machine { get; set; }
        public string ServiceVersion { get; set; }
        public SiteInformation[] Sites { get; set; }
    }

    public class SiteInformation
    {
        public string Name { get; set; }
        public string Host { get; set; }
    }

    public class FieldInfoVersioned
    {
        /// <summary>
        /// Version number that the nested Languages entries belong to.
        /// </summary>
        public int Number { get; set; }
        public FieldLanguageInfo[] Languages { get; set; }
    }
}
