/*
 * Treats a file as blocked when Zone.CreateFromUrl, given the path's absolute file URI, places it
 * in the Internet or Untrusted security zone.
 */
using System;
using System.Security.Policy;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
	internal static class FileZoneCheck
	{
		internal static bool IsBlocked(string filePath)
		{
			var createFromUrl = Zone.CreateFromUrl(new Uri(filePath).AbsoluteUri);
			return createFromUrl.SecurityZone == System.Security.SecurityZone.Internet || createFromUrl.SecurityZone == System.Security.SecurityZone.Untrusted;
		}
	}
}
