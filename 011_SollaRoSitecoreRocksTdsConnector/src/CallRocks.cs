/*
 * Opens a Sitecore item in Rocks from a site URL, a database name and an item id string. The URL
 * is cut down to a bare host and compared case-insensitively with each Rocks site's host name. The
 * first matching site is used to build the database and item URIs, and then either the template
 * designer or a content editor tab opens.
 */
using Sitecore.AppHost.Windows;
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.Data;
using Sitecore.Rocks.Sites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreRocks.TdsConnector
{
    public static class CallRocks
    {
		/// <summary>
		/// Returns false when any argument is null or when no site matches, and returns true once
		/// an editor has been asked to open; Guid.Parse throws if the id is not a GUID.
		/// </summary>
		public static bool OpenItem(string siteUrl, string databaseName, string itemIdString, bool openTemplateEditor)
		{
			if (siteUrl == null || databaseName == null || itemIdString == null)
				return false;

			// Clean URL from TDS
			siteUrl = GetDnsName(siteUrl);

			Site site = Sitecore.Rocks.Sites.SiteManager.Sites
				.Where(s => DoSitesMatch(siteUrl, s.HostName))
				.FirstOrDefault();

			if (site != null)
			{
				DatabaseUri databaseUri = new DatabaseUri(site, new DatabaseName(databaseName));

				ItemId itemId = new ItemId(Guid.Parse(itemIdString));
				ItemUri itemUri = new ItemUri(databaseUri, itemId);

				if (openTemplateEditor)
				{
					Factory.OpenTemplateDesigner(itemUri);
				}
				else
				{
					ItemVersionUri itemVersionUri = new ItemVersionUri(itemUri, LanguageManager.CurrentLanguage, Sitecore.Rocks.Data.Version.Latest);

					List<ItemVersionUri> itemVersionUris = new List<ItemVersionUri>();
					itemVersionUris.Add(itemVersionUri);

					var options = new LoadItemsOptions(true)
					{
						ForceReload = true,
						NewTab = true
					};

					Factory.OpenContentEditor(itemVersionUris, options);
				}

				return true;
			}

			return false;
		}

		private static string GetDnsName(string siteUrl)
		{
			if (siteUrl.StartsWith("http://") || siteUrl.StartsWith("https://"))
			{
				siteUrl = siteUrl.Substring(siteUrl.IndexOf("://") + 3);
			}

			if (siteUrl.EndsWith("/"))
			{
				siteUrl = siteUrl.Substring(0, siteUrl.Length - 1);
			}

			return siteUrl;
		}

		private static bool DoSitesMatch(string tdsSiteUrl, string rocksSiteUrl)
		{
			// The Rocks host name is normalised the same way, so a stored scheme or trailing slash
			// does not prevent a match.
			return tdsSiteUrl.ToLower() == GetDnsName(rocksSiteUrl).ToLower();
		}
	}
}
