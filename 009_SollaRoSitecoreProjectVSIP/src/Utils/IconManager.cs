/*
 * Cuts 16-pixel-square icons out of a horizontal sprite strip embedded in the assembly, turns each
 * into a GDI icon handle, and caches it per enum value so later calls return the same handle.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Reflection;

    internal static class IconManager
    {   
        #region Constants

        /// <summary>
        /// Each value is that icon's column index in the sprite strip.
        /// </summary>
        public enum TDSIcons : int 
        {
            CodeGenerationFolder    = 0,
            CodeGenerationTemplate  = 1,
            NoSitecoreIcon          = 2,
            VirtualIcon             = 3,
            SitecoreProjectNode     = 4,
        }

        #endregion

        #region Private Members

        private static Dictionary<TDSIcons, nint> _loadedIcons = new Dictionary<TDSIcons, nint>();

        #endregion

        #region Methods

        public static nint GetIconHandle(TDSIcons icon)
        {
            if (!_loadedIcons.ContainsKey(icon))
            {
                using (var bmp = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.TDSIcons.png")))
                {
                    using (var croppedBmp = new Bitmap(16, 16))
                    {
                        using (var g = Graphics.FromImage(croppedBmp))
                        {
                            var destRectangle = new Rectangle(0, 0, 16, 16);
                            // Source x is the index times 16, so VirtualIcon (3) reads pixels 48
                            // to 63 of the top row.
                            var srcRectangle = new Rectangle((int)icon * 16, 0, 16, 16);
                            g.DrawImage(bmp, destRectangle, srcRectangle, GraphicsUnit.Pixel);
                        }
                        // The icon handle stays valid after the bitmaps are disposed, and the
                        // cache keeps it for reuse.
                        _loadedIcons[icon] = croppedBmp.GetHicon();
                    }
                }
            }

            return _loadedIcons[icon];
        }

        #endregion
    }
}
