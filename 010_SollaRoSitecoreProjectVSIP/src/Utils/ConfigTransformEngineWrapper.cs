using System;
using System.IO;
using Microsoft.Web.XmlTransform;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// Applies an XDT transform (e.g. Web.Debug.config) to a config file, as the auto copy of changed
    /// content files does before it writes the file to the deploy folder.
    /// </summary>
    internal class ConfigTransformEngineWrapper
    {
        private readonly SitecoreProjectNode _project;
        private XmlTransformableDocument _source;
        private XmlTransformation _transform;

        public ConfigTransformEngineWrapper(SitecoreProjectNode project)
        {
            _project = project;
        }

        /// <summary>
        /// True when the transform engine can be loaded.
        /// </summary>
        public bool CanTransform()
        {
            try
            {
                return typeof(XmlTransformation).Assembly != null;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        public void OpenSourceFile(string path)
        {
            _source = new XmlTransformableDocument { PreserveWhitespace = true };
            _source.Load(path);
        }

        public void OpenTransformFile(string path)
        {
            _transform = new XmlTransformation(path);
        }

        public void WriteTransformedFile(string path)
        {
            if (_source == null || _transform == null)
            {
                throw new InvalidOperationException("Open the source and the transform file first.");
            }
            if (!_transform.Apply(_source))
            {
                throw new InvalidOperationException(string.Format("The transform could not be applied to {0}.", path));
            }
            _source.Save(path);
        }
    }
}
