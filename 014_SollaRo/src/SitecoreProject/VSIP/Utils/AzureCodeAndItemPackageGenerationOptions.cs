/*
 * Four choices for package generation: code, items, both, or CMCDPackages.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    enum AzureCodeAndItemPackageGenerationOptions
    {
        CodeAndItems,

        CodeOnly,

        ItemOnly,

        CMCDPackages,
    }
}
