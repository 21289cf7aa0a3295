/*
 * Package content choices: code and items, code only, items only, or CMCDPackages.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    enum AzureCodeAndItemPackageGenerationOptions
    {
        CodeAndItems = 0,
        CodeOnly = 1,
        ItemOnly = 2,
        CMCDPackages = 3
    }
}
