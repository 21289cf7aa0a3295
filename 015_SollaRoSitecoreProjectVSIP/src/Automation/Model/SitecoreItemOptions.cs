/*
 * Holds an item's code-generation template, data and namespace strings, with no logic of its own.
 */
namespace SollaRo.SitecoreProject.VSIP.Automation.Model {
    internal class SitecoreItemOptions {
        public string CodeGenTemplate { get; set; }
        public string CodeGenData { get; set; }
        public string CodeGenNamespace { get; set; }
    }
}
