/*
 * Is the protobuf root that holds item definitions, shared field values and per-language field
 * values. Each collection defaults to an empty instance, so a new object serializes with all three
 * present.
 */
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [ProtoContract]
    public class ItemsData
    {
        [ProtoMember(1)]
        public ItemDefinitions Definitions { get; set; } = new ItemDefinitions();

        [ProtoMember(2)]
        public ItemsSharedData SharedData { get; set; } = new ItemsSharedData();

        [ProtoMember(3)]
        public ItemsLanguagesData LanguageData { get; set; } = new ItemsLanguagesData();
    }
}
