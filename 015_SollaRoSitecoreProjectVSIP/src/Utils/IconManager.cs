using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
	/// <summary>
	/// Handles loading icons for virtual folders
	/// </summary>
    internal static class IconManager
    {
        /// <summary>
        /// The icons available in the resource.
        /// Do not change the order of these items
        /// </summary>
        public enum TDSIcons
        {
            /// <summary>
            /// The "Code Generation Folder" icon
            /// </summary>
            CodeGenerationFolder = 0,
            /// <summary>
            /// The "Code Generation Template" icon
            /// </summary>
            CodeGenerationTemplate = 1,
            /// <summary>
            /// The "No Sitecore Found" icon
            /// </summary>
			NoSitecoreIcon,
            /// <summary>
            /// The "Virtual Folder" icon
            /// </summary>
			VirtualIcon,
		    /// <summary>
		    /// The "Missing File" icon
		    /// </summary>
		    FileMising,
            /// <summary>
            /// The "Sitecore Roles" icon
            /// </summary>
            SitecoreRoles,
            /// <summary>
            /// The "Sitecore Role" icon
            /// </summary>
            SitecoreRole,
            /// <summary>
            /// The "Code Template Link" icon
            /// </summary>
            CodeGenerationTemplateLink
        }

        private static Dictionary<TDSIcons, IntPtr> _loadedIcons = new Dictionary<TDSIcons, IntPtr>();

        /// <summary>
        /// Returns the handle of the requested icon, loading it on first use
        /// </summary>
        public static IntPtr GetIconHandle(TDSIcons icon)
        {
            if (!_loadedIcons.ContainsKey(icon))
            {
                // get all the icons in an image
                using(var master = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.TDSIcons.png")))
                {
                    // create an image to hold the icon alone
                    using (Bitmap b = new Bitmap(16, 16))
                    {
                        // pull an icon from the master image and place into the small icon
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
                        {
                            System.Drawing.Rectangle destRect = new Rectangle(0, 0, 16, 16);
                            System.Drawing.Rectangle srcRect = new Rectangle((int)icon * 16, 0, 16, 16);
                            g.DrawImage(master, destRect, srcRect, GraphicsUnit.Pixel);
                        }

                        // load the handle into the cache and return the handle
                        _loadedIcons[icon] = b.GetHicon();
                    }
                }
            }
            return _loadedIcons[icon];
        }
    }
}
