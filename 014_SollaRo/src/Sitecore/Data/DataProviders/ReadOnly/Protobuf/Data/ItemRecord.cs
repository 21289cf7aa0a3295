/*
 * Holds one item's identity and its place in the tree as a protobuf contract. The ProtoMember
 * numbers fix each property's wire tag, so changing them stops earlier files from reading back the
 * same way.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [ProtoBuf.ProtoContract]
    public sealed class ItemRecord
    {
        [ProtoMember(1)]
        public Guid ID { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public Guid ParentID { get; set; }

        [ProtoMember(4)]
        public Guid TemplateID { get; set; }

        [ProtoMember(5)]
        public Guid MasterID { get; set; }
    }
}
