/*
 * Declares option enums for the item serialization format and for which code and item packages get
 * generated.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public enum SerializationFormats
    {
        Item,
        YML
    }

    public enum AzureCodeAndItemPackageGenerationOptions
    {
        CodeAndItems,
        CodeOnly,
        ItemOnly,
        CMCDPackages
    }
}
