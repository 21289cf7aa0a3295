/*
 * Makes sure the connector's web.config carries the connector access GUID, generating one when none is
 * supplied. If the file already holds the same GUID, the task returns at once without writing or
 * waiting. Otherwise it sets the GUID in the file and blocks for four seconds before reporting success.
 * Any error outside the read check fails the task with a logged message.
 */
#region Using directives

using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System.Threading;

#endregion


namespace SollaRo.SitecoreProject.Tasks
{
    public class DeploySitecoreConnector : Task
    {
        [Required]
        public string WebConfigPath { get; set; }

        public string SitecoreConnectorAccessGuid { get; set; }

        [Output]
        public string TempSitecoreConnectorAccessGuid { get; set; }

        #region Task Methods

        public override bool Execute()
        {
            try
            {
                // The generated GUID is exposed through the output property so that the build can
                // pass it on to later steps.
                if (String.IsNullOrEmpty(SitecoreConnectorAccessGuid))
                {
                    TempSitecoreConnectorAccessGuid = Guid.NewGuid().ToString();
                    SitecoreConnectorAccessGuid = TempSitecoreConnectorAccessGuid;
                }

                //verify if we can/will overwrite the webconfig
                try
                {
                    // Any failure in this check, such as a missing file, unparsable XML or a
                    // missing configuration root, is swallowed and treated as a mismatch, which leads
                    // to the rewrite below.
                    XElement webui = XDocument.Load(WebConfigPath).Element("configuration").Element("hh.SitecoreProject.Services");
                    if (webui != null)
                    {
                        XAttribute access = webui.Attribute("accessGuid");
                        if (access != null)
                        {
                            if (access.Value != null)
                            {
                                // Compared case-insensitively, so GUID text that differs only in
                                // letter case still counts as a match.
                                if (access.Value.ToLower() == this.SitecoreConnectorAccessGuid.ToLower())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                XDocument config = XDocument.Load(WebConfigPath);
                config.Root.Element("hh.SitecoreProject.Services").SetAttributeValue("accessGuid", this.SitecoreConnectorAccessGuid);
                config.Save(WebConfigPath);

                //throttling...wait 4 seconds for deployment of service
                Thread.Sleep(4000);
            }
            catch (Exception ex)
            {
                // Reports the exception type and the target path alongside the message, and the
                // task returns false.
                Log.LogError("Unable to access the Sitecore connector's web.config.  <{0}>  <{1}>  <{2}>", ex.Message, ex.GetType().Name, WebConfigPath);
                return false;
            }
            return true;
        }

        #endregion
    }
}
