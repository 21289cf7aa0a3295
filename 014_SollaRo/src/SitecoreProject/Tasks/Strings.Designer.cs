namespace SollaRo.SitecoreProject.Tasks {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SollaRo.SitecoreProject.Tasks.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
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
        
        internal static string ERROR_BuildingPackage {
            get {
                return ResourceManager.GetString("ERROR_BuildingPackage", resourceCulture);
            }
        }
        
        internal static string ERROR_CantFindConnectorKeys {
            get {
                return ResourceManager.GetString("ERROR_CantFindConnectorKeys", resourceCulture);
            }
        }
        
        internal static string ERROR_CantFindService {
            get {
                return ResourceManager.GetString("ERROR_CantFindService", resourceCulture);
            }
        }
        
        internal static string ERROR_CantFindSitecoreDlls {
            get {
                return ResourceManager.GetString("ERROR_CantFindSitecoreDlls", resourceCulture);
            }
        }
        
        internal static string ERROR_InvalidOutputPath {
            get {
                return ResourceManager.GetString("ERROR_InvalidOutputPath", resourceCulture);
            }
        }
        
        internal static string ERROR_InvalidVersionOfConnnector {
            get {
                return ResourceManager.GetString("ERROR_InvalidVersionOfConnnector", resourceCulture);
            }
        }

        internal static string ERROR_PleaseUpgradeToYMLCompatibleService {
            get {
                return ResourceManager.GetString("ERROR_PleaseUpgradeToYMLCompatibleService", resourceCulture);
            }
        }

        internal static string ERROR_ServerException {
            get {
                return ResourceManager.GetString("ERROR_ServerException", resourceCulture);
            }
        }
        
        internal static string ERROR_SitecoreException {
            get {
                return ResourceManager.GetString("ERROR_SitecoreException", resourceCulture);
            }
        }

        internal static string ERROR_SitecoreNotConfiguredForItemSerialization {
            get {
                return ResourceManager.GetString("ERROR_SitecoreNotConfiguredForItemSerialization", resourceCulture);
            }
        }

        internal static string ERROR_SitecoreNotConfiguredForYamlSerialization {
            get {
                return ResourceManager.GetString("ERROR_SitecoreNotConfiguredForYamlSerialization", resourceCulture);
            }
        }
        
        internal static string ERROR_TDSVersionDifferentThanTasks {
            get {
                return ResourceManager.GetString("ERROR_TDSVersionDifferentThanTasks", resourceCulture);
            }
        }
        
        internal static string SQL_BlobsUpsert {
            get {
                return ResourceManager.GetString("SQL_BlobsUpsert", resourceCulture);
            }
        }
        
        internal static string SQL_FieldCleanup {
            get {
                return ResourceManager.GetString("SQL_FieldCleanup", resourceCulture);
            }
        }
        
        internal static string SQL_FieldPreProcessor {
            get {
                return ResourceManager.GetString("SQL_FieldPreProcessor", resourceCulture);
            }
        }
        
        internal static string SQL_Header {
            get {
                return ResourceManager.GetString("SQL_Header", resourceCulture);
            }
        }
        
        internal static string SQL_ItemsUpsert {
            get {
                return ResourceManager.GetString("SQL_ItemsUpsert", resourceCulture);
            }
        }
        
        internal static string SQL_SharedFieldsUpsert {
            get {
                return ResourceManager.GetString("SQL_SharedFieldsUpsert", resourceCulture);
            }
        }
        
        internal static string SQL_UnversionedFieldsUpsert {
            get {
                return ResourceManager.GetString("SQL_UnversionedFieldsUpsert", resourceCulture);
            }
        }
        
        internal static string SQL_VersionedFieldsUpsert {
            get {
                return ResourceManager.GetString("SQL_VersionedFieldsUpsert", resourceCulture);
            }
        }
        
        internal static string WARNING_DuplicateNamesWithDifferentIds {
            get {
                return ResourceManager.GetString("WARNING_DuplicateNamesWithDifferentIds", resourceCulture);
            }
        }
        
        internal static string WARNING_TDSExecutingAndAssemblyPathAreDifferent {
            get {
                return ResourceManager.GetString("WARNING_TDSExecutingAndAssemblyPathAreDifferent", resourceCulture);
            }
        }
    }
}
