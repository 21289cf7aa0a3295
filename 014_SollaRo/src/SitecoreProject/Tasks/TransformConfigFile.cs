/*
 * Applies an XDT transform file (such as Web.Debug.config) to a config file and saves the result as
 * DestinationFile, making its folder when missing.
 */
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.Web.XmlTransform;

namespace SollaRo.SitecoreProject.Tasks
{
    public class TransformConfigFile : Task
    {
        [Required]
        public string SourceFile { get; set; }

        [Required]
        public string TransformFile { get; set; }

        [Required]
        public string DestinationFile { get; set; }

        public override bool Execute()
        {
            using (var document = new XmlTransformableDocument { PreserveWhitespace = true })
            using (var transform = new XmlTransformation(TransformFile))
            {
                document.Load(SourceFile);
                if (!transform.Apply(document))
                {
                    Log.LogError("{0} could not be applied to {1}.", TransformFile, SourceFile);
                    return false;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DestinationFile)));
                document.Save(DestinationFile);
            }
            return true;
        }
    }
}
