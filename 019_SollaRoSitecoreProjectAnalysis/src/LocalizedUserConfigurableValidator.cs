/*
 * Gives user-configurable validators a Message read from the shared validator resources, keyed by
 * the validator code with dashes removed plus "_Message".
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
    public abstract class LocalizedUserConfigurableValidator : UserConfigurableValidator
    {
        protected string Message => ValidatorResources.ResourceManager.GetString(GetLocalResourceKey("Message"));

        private string GetLocalResourceKey(string what)
        {
            return ValidatorInfo.ValidatorCode.Replace("-", "") + "_" + what;
        }
    }
}
