// Stands in for the Sitecore API: Sitecore.Context (per-request items, site, user and language) and Sitecore.Sites.SiteContext.
using System;
using System.Collections;
using System.Linq;
using System.Web;
using Sitecore.Configuration;
using Sitecore.Globalization;
using Sitecore.Security.Accounts;
using Sitecore.Sites;
using Sitecore.Web;

namespace Sitecore
{
    public static class Context
    {
        private const string SiteKey = "Sitecore.Context.Site";
        private const string UserKey = "Sitecore.Context.User";
        private const string LanguageKey = "Sitecore.Context.Language";

        [ThreadStatic]
        private static Hashtable _threadItems;

        /// <summary>Values kept for the current request, or for the current thread outside a request.</summary>
        public static IDictionary Items
        {
            get
            {
                HttpContext httpContext = HttpContext.Current;
                if (httpContext != null)
                {
                    return httpContext.Items;
                }
                return _threadItems ?? (_threadItems = new Hashtable());
            }
        }

        /// <summary>The site whose host name matches the request, else the "website" site, else the first site; null when none are set up.</summary>
        public static SiteContext Site
        {
            get
            {
                SiteContext site = State[SiteKey] as SiteContext;
                if (site == null)
                {
                    SiteInfo info = FindSite();
                    if (info == null)
                    {
                        return null;
                    }
                    site = new SiteContext(info);
                    State[SiteKey] = site;
                }
                return site;
            }
            set { State[SiteKey] = value; }
        }

        public static User User
        {
            get
            {
                User user = State[UserKey] as User;
                if (user == null)
                {
                    user = new User(@"extranet\Anonymous");
                    State[UserKey] = user;
                }
                return user;
            }
        }

        public static Language Language
        {
            get { return State[LanguageKey] as Language ?? Language.Parse(Settings.DefaultLanguage); }
            set { State[LanguageKey] = value; }
        }

        public static Data.Database Database
        {
            get
            {
                SiteContext site = Site;
                return site == null ? null : Factory.GetDatabase(site.SiteInfo.Database);
            }
        }

        public static Data.Database ContentDatabase
        {
            get { return Items["sc_ContentDatabase"] as Data.Database ?? Database; }
        }

        private static IDictionary State
        {
            get { return Items; }
        }

        private static SiteInfo FindSite()
        {
            var sites = Factory.GetSiteInfoList();
            HttpContext httpContext = HttpContext.Current;
            string host = null;
            if (httpContext != null)
            {
                try
                {
                    host = httpContext.Request.Url.Host;
                }
                catch (HttpException)
                {
                }
            }
            SiteInfo match = host == null ? null : sites.FirstOrDefault(s => s.HostName.Split('|').Any(h => string.Equals(h, host, StringComparison.OrdinalIgnoreCase)));
            return match ?? sites.FirstOrDefault(s => s.Name == "website") ?? sites.FirstOrDefault();
        }
    }
}

namespace Sitecore.Sites
{
    public class SiteContext
    {
        public SiteContext(SiteInfo siteInfo)
        {
            SiteInfo = siteInfo;
        }

        public SiteInfo SiteInfo { get; private set; }

        public string Name
        {
            get { return SiteInfo.Name; }
        }

        public string HostName
        {
            get { return SiteInfo.HostName; }
        }

        /// <summary>When set, items are read whatever their publishing state.</summary>
        public bool DisableFiltering { get; set; }
    }
}
