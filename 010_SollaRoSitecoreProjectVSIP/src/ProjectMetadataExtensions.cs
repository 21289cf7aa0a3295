using Microsoft.Build.Evaluation;

namespace SollaRo.SitecoreProject.VSIP
{
    internal static class ProjectMetadataExtensions
    {
        /// <summary>
        /// The metadata's evaluated value, or null when the item does not carry the metadata.
        /// </summary>
        internal static string SafeEvaluatedValue(this ProjectMetadata metadata)
        {
            return metadata == null ? null : metadata.EvaluatedValue;
        }
    }
}
