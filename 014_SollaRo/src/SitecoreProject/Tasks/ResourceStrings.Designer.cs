namespace SollaRo.SitecoreProject.Tasks {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ResourceStrings {

        internal static global::System.Resources.ResourceManager resourceManager;
        
        internal static global::System.Globalization.CultureInfo resourceCulture;

        internal ResourceStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceManager == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(Resources2.StringLookup.Lookup.Invoke(307), typeof(ResourceStrings).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ResourceStringY {
            get {
                return Resources2.StringLookup.Lookup.Invoke(308);
            }
        }

        internal static string EndpointNotFoundMessage {
            get {
                return Resources2.StringLookup.Lookup.Invoke(309);
            }
        }

        internal static string ResourceStringC {
            get {
                return Resources2.StringLookup.Lookup.Invoke(310);
            }
        }

        internal static string ResourceStringI {
            get {
                return Resources2.StringLookup.Lookup.Invoke(311);
            }
        }

        internal static string VersionMismatchMessage {
            get {
                return Resources2.StringLookup.Lookup.Invoke(312);
            }
        }

        internal static string YmlNotSupportedMessage {
            get {
                return Resources2.StringLookup.Lookup.Invoke(313);
            }
        }

        internal static string ProtocolErrorTitle {
            get {
                return Resources2.StringLookup.Lookup.Invoke(314);
            }
        }

        internal static string ProtocolErrorMessage {
            get {
                return Resources2.StringLookup.Lookup.Invoke(315);
            }
        }

        internal static string SerializationMismatchMessage {
            get {
                return Resources2.StringLookup.Lookup.Invoke(316);
            }
        }

        internal static string SerializationYmlMismatchMessage {
            get {
                return Resources2.StringLookup.Lookup.Invoke(317);
            }
        }

        internal static string ResourceStringU {
            get {
                return Resources2.StringLookup.Lookup.Invoke(318);
            }
        }

        internal static string ResourceStringV {
            get {
                return Resources2.StringLookup.Lookup.Invoke(319);
            }
        }

        internal static string ResourceStringW {
            get {
                return Resources2.StringLookup.Lookup.Invoke(320);
            }
        }

        internal static string ResourceStringX {
            get {
                return Resources2.StringLookup.Lookup.Invoke(321);
            }
        }

        internal static string ResourceStringF {
            get {
                return Resources2.StringLookup.Lookup.Invoke(322);
            }
        }

        internal static string ResourceStringD {
            get {
                return Resources2.StringLookup.Lookup.Invoke(323);
            }
        }

        internal static string ResourceStringB {
            get {
                return Resources2.StringLookup.Lookup.Invoke(324);
            }
        }

        internal static string ResourceStringN {
            get {
                return Resources2.StringLookup.Lookup.Invoke(325);
            }
        }

        internal static string ResourceStringQ {
            get {
                return Resources2.StringLookup.Lookup.Invoke(326);
            }
        }

        internal static string ResourceStringZ {
            get {
                return Resources2.StringLookup.Lookup.Invoke(327);
            }
        }

        internal static string ResourceStringLower {
            get {
                return Resources2.StringLookup.Lookup.Invoke(328);
            }
        }
    }
}
