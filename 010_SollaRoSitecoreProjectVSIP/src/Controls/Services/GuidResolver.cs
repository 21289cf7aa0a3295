/*
 * Turns an item Guid into its Sitecore path, first from the project's local item cache and then,
 * if the project installs the connector, by asking the remote service, with null when neither
 * finds it.
 */
using System;
using SollaRo.Controls.FieldEditor.Contracts;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls.Services
{
    internal class GuidResolver : IGuidResolver
    {
        private SitecoreProjectNode _project;

        public GuidResolver(SitecoreProjectNode project)
        {
            _project = project;
        }

        public string GetGuidPath(Guid guid)
        {
            var itemNode = _project.Cache.SitecoreCache.GetItemNode(guid);
            if (itemNode != null) return itemNode.SitecorePath;

            if (_project.InstallSitecoreConnector)
            {
                var client = Support.GetTdsServiceSoapClient(_project, true);
                try
                {
                    // Any error from the service call is swallowed, so the caller gets null just
                    // as for an unknown item.
                    return Support.CallServiceWrapper<string>(client, _project, key => client.GetItemPath(_project.SitecoreDatabase, _project.SitecoreAccessGuid, guid));
                }
                catch (Exception)
                { }
            }

            // outta luck
            return null;
        }
    }
}
