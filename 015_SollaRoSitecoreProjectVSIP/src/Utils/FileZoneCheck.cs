/*
 * Converts a file path to an absolute URI, gets its security zone, and reports the file as blocked
 * for the Internet or Untrusted zones.
 */
using System;
using System.Security.Policy;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    internal static class FileZoneCheck
    {
        internal static bool IsBlocked(string filePath)
        {
            Zone zone = Zone.CreateFromUrl(new Uri(filePath).AbsoluteUri);

            return zone.SecurityZone == System.Security.SecurityZone.Internet ||
                   zone.SecurityZone == System.Security.SecurityZone.Untrusted;
        }
    }
}
