/*
 * Lists four package generation options: CodeAndItems, CodeOnly, ItemOnly, CMCDPackages.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    internal enum AzureCodeAndItemPackageGenerationOptions
    {
        CodeAndItems,

        CodeOnly,

        ItemOnly,

        CMCDPackages
    }
}
