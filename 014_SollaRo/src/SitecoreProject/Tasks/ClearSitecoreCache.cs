/*
 * Asks a remote server to clear its cache through a client from TdsClientFactory, authenticating
 * with the connector access GUID. Every failure is logged as an MSBuild error instead of being
 * thrown. The task returns false unless ClearCache returns normally.
 */
#region Using directives

using System;
using System.ServiceModel;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

using SollaRo.SitecoreProject.VSIP.Utils;

#endregion


namespace SollaRo.SitecoreProject.Tasks
{
    public class ClearSitecoreCache : Task
    {
        [Required]
        public string SitecoreUrl { get; set; }

        [Required]
        public string SitecoreConnectorAccessGuid { get; set; }

        public string ConnectorTimeoutSeconds { get; set; }

        #region Task Methods

        public override bool Execute()
        {
            bool success = false;
            try
            {
                // The timeout is passed through as the raw string property, and it may be null
                // when not set.
                var client = TdsClientFactory.CreateClient(SitecoreUrl, ConnectorTimeoutSeconds, this.Log, null);
                client.ClearCache(SitecoreConnectorAccessGuid);

                success = true;
            }
            catch (ProtocolException se)
            {
                // Reports the inner exception's message when there is one, and otherwise the outer
                // message.
                if (se.InnerException != null)
                {
                    // Logged under code SC001 with no file and a fixed line span, so it shows in
                    // the build output as a coded error.
                    Log.LogError(null, "SC001", "", "", 1, 0, 2, 0, "Sitecore could not invoke web service method:  {0}", se.InnerException.Message);
                }
                else
                {
                    Log.LogError(null, "SC001", "", "", 1, 0, 2, 0, "Sitecore could not invoke web service method:  {0}", se.Message);
                }
            }
            catch (System.TimeoutException)
            {
                Log.LogError("Connection attempt to Sitecore timedout.");
            }
            catch (EndpointNotFoundException)
            {
                Log.LogError("Endpoint was not found.");
            }
            catch (FaultException se)
            {
                var fault = se.CreateMessageFault();
                // Uses the fault's Actor when it is set and falls back to the exception message.
                Log.LogError(null, "SC001", "", "", 1, 0, 2, 0, "Sitecore could not invoke web service method:  {0}", String.IsNullOrEmpty(fault.Actor) ? se.Message : fault.Actor);
            }
            catch (Exception ex)
            {
                // The catch-all comes last so that the more specific handlers above take
                // precedence.
                Log.LogError(null, "SC001", "", "", 1, 0, 2, 0, "Sitecore could not invoke web service method:  {0}", ex.Message);
            }

            return success;
        }

        #endregion
    }
}
