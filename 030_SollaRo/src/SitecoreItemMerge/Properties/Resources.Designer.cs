namespace SollaRo.SitecoreItemMerge.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SollaRo.SitecoreItemMerge.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string License_LicenseCheckFailed {
            get {
                return ResourceManager.GetString("License_LicenseCheckFailed", resourceCulture);
            }
        }
        
        internal static string License_IneligibleForVersion {
            get {
                return ResourceManager.GetString("License_IneligibleForVersion", resourceCulture);
            }
        }
        
        internal static string License_TrialExpired {
            get {
                return ResourceManager.GetString("License_TrialExpired", resourceCulture);
            }
        }
        
        internal static string License_Deactivated {
            get {
                return ResourceManager.GetString("License_Deactivated", resourceCulture);
            }
        }
        
        internal static string License_NoLicenseInfo {
            get {
                return ResourceManager.GetString("License_NoLicenseInfo", resourceCulture);
            }
        }
        
        internal static string License_TrialExpireSoon {
            get {
                return ResourceManager.GetString("License_TrialExpireSoon", resourceCulture);
            }
        }
        
        internal static string License_FullExpireSoon {
            get {
                return ResourceManager.GetString("License_FullExpireSoon", resourceCulture);
            }
        }
        
        internal static string License_FullExpired {
            get {
                return ResourceManager.GetString("License_FullExpired", resourceCulture);
            }
        }
    }
}
