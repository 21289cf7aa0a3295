using SollaRo.Controls.FieldEditor.Contracts;
using System;
using System.Linq;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls.Services
{
    /// <summary>
    /// An instance of <see cref="IGuidResolver"/> that resolves guid values using the Sitecore connector or the cached items on the associated project.
    /// </summary>
    /// <seealso cref="IGuidResolver" />
    internal class GuidResolver : IGuidResolver
    {
        private SitecoreProjectNode _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuidResolver"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public GuidResolver(SitecoreProjectNode project)
        {
            this._project = project;
        }

        /// <summary>
        /// Gets a path from guid.
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <returns></returns>
        public string GetGuidPath(Guid guid)
        {
            var propertyItem = this._project.Cache.SitecoreCache.GetItemNode(guid);
            if (propertyItem != null) { return propertyItem.SitecorePath; }
            if (this._project.InstallSitecoreConnector)
            {
                var client = Support.GetTdsServiceSoapClient(this._project, true);
                try
                {
                    return Support.CallServiceWrapper(client,
                        this._project, key => client.GetItemPath(this._project.SitecoreDatabase, this._project.SitecoreAccessGuid, guid));
                }
                catch (Exception) { }
            }
            return null;
        }
    }//eoc
}//eon
