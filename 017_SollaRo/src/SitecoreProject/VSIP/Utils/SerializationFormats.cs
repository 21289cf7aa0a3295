namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public enum SerializationFormats
    {
        Item,
        YML
    }

    enum AzureCodeAndItemPackageGenerationOptions
    {
        CodeAndItems,
        CodeOnly,
        ItemOnly,
        CMCDPackages
    }
}
