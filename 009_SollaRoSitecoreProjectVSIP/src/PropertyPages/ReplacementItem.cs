/*
 * Holds one replacement entry: source and target paths, folder and per-user flags, and its project
 * element.
 */
using System;
using System.Collections.Generic;
using EnvDTE80;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    public class ReplacementItem
    {
        public string Source;
        public string Target;
        public bool IsFolder;
        public bool IsPerUser;
        public Microsoft.Build.Construction.ProjectItemElement CurrentElement;
        /// <summary>
        /// Two entries match when both flags match and their source and target agree ignoring case.
        /// The hash lowercases the same strings, so "Web\A" and "web\a" hash alike. CurrentElement
        /// is ignored.
        /// </summary>
        public class Compare : System.Collections.Generic.IEqualityComparer<ReplacementItem>
        {
            public bool Equals(ReplacementItem x, ReplacementItem y)
            {
                return x.IsFolder == y.IsFolder && x.IsPerUser == y.IsPerUser && x.Source.ToLower() == y.Source.ToLower() &&
                    x.Target.ToLower() == y.Target.ToLower();
            }
            public int GetHashCode(ReplacementItem obj)
            {
                return obj.IsFolder.GetHashCode() ^ obj.IsPerUser.GetHashCode() ^ obj.Source.ToLower().GetHashCode() ^
                    obj.Target.ToLower().GetHashCode();
            }
        }
    }
}
