/*
 * Wraps an ItemsData, reusing its three collections and building the parent and template indexes
 * from the definitions once, in the constructor. Later changes to Definitions do not reach
 * Children or ItemsByTemplate.
 */
namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    public class ItemsDataSet
    {
        public ItemsDataSet(ItemsData itemsData)
        {
            Definitions = itemsData.Definitions;
            SharedData = itemsData.SharedData;
            LanguageData = itemsData.LanguageData;
            Children = new ChildrenDataSet(Definitions);
            ItemsByTemplate = new ItemsByTemplateDataSet(Definitions);
        }

        public ChildrenDataSet Children { get; }

        public ItemDefinitions Definitions { get; }

        public ItemsByTemplateDataSet ItemsByTemplate { get; }

        public ItemsLanguagesData LanguageData { get; }

        public ItemsSharedData SharedData { get; }
    }
}
