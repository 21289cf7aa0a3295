/*
 * Turns a loaded MSBuild project into feature-usage telemetry. Initialize fills two static lookup
 * tables once: one maps project property names to event IDs, and the other maps event IDs to
 * predicate methods that inspect the project. ScanForFeatures then walks every evaluated property
 * and every predicate. For each feature it finds enabled, it creates one Event and passes it to
 * EventManager.AddEvent. Initialize must run before ScanForFeatures, because a scan over empty
 * tables adds nothing, and each scan can add the same events again.
 */
using Microsoft.Build.Evaluation;
using SollaRo.SitecoreProject.VSIP.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SollaRo.SitecoreProject.VSIP.Telemetry
{
    static class FeatureManager
    {
        /// <summary>
        /// Maps a property name to its event; a match counts only when the evaluated value parses
        /// as Boolean true.
        /// </summary>
        private static Dictionary<string, EventIDs> _propertyEventMap = new Dictionary<string, EventIDs>();
        /// <summary>
        /// Holds features that need more than one property check; each predicate receives the
        /// project and returns true to record its event.
        /// </summary>
        private static Dictionary<EventIDs, Func<Project, bool>> _complexFeatureEventMap = new Dictionary<EventIDs, Func<Project, bool>>();

        public static void Initialize()
        {
            // Dictionary.Add throws on a repeated key, so a second call must return here. Both
            // tables are filled together, so checking one of them is enough.
            if (_propertyEventMap.Count != 0) return;
            _propertyEventMap.Add("EnableValidations", EventIDs.ValidatorsEnabled);
            _propertyEventMap.Add("EnableProjectReport", EventIDs.ReportsEnabled);
            _propertyEventMap.Add("GeneratePackage", EventIDs.PackageGenerationEnabled);
            _propertyEventMap.Add("LightningDeployMode", EventIDs.LightningDeployEnabled);
            _propertyEventMap.Add("BuildWebDeploy", EventIDs.BuildWebDeployPackageEnabled);
            _propertyEventMap.Add("CompactSitecoreItemsInProjectFile", EventIDs.CompactSitecoreItemsInProjectFile);
            _propertyEventMap.Add("ManageRoles", EventIDs.ManageRolesInTDS);
            _propertyEventMap.Add("EnableCodeGeneration", EventIDs.CodeGenerationEnabled);
            _propertyEventMap.Add("EnablePackageValidation", EventIDs.EnablePackageValidation);
            _propertyEventMap.Add("EnableAssemblyValidation", EventIDs.EnableAssemblyValidation);
            _propertyEventMap.Add("DisableFileDeployment", EventIDs.DisableFileDeployment);
            _propertyEventMap.Add("NuGetGenerateNuGetPackage", EventIDs.BuildNuGetPackage);

            _complexFeatureEventMap.Add(EventIDs.MultipleSourceWebProjects, CheckForMultipleSourceWebProjects);
            _complexFeatureEventMap.Add(EventIDs.SitecoreDatabaseOtherThanMaster, SitecoreDatabaseOtherThanMaster);
            _complexFeatureEventMap.Add(EventIDs.HasBaseTemplateReferences, HasBaseTemplateReferences);
            _complexFeatureEventMap.Add(EventIDs.HasCodeGenerationRefrenceFile, HasCodeGenerationRefrenceFile);
            _complexFeatureEventMap.Add(EventIDs.PackagesBundled, PackagesBundled);
            _complexFeatureEventMap.Add(EventIDs.ItemOnlyWebDeploymentPackage, ItemOnlyWebDeploymentPackage);
            _complexFeatureEventMap.Add(EventIDs.CodeOnlyWebDeplymentPackage, CodeOnlyWebDeplymentPackage);
            _complexFeatureEventMap.Add(EventIDs.PostDeployEvents, PostDeployEvents);
            _complexFeatureEventMap.Add(EventIDs.UsesFileReplacements, UsesFileReplacements);
            _complexFeatureEventMap.Add(EventIDs.DeployItemsChangedAfter, DeployItemsChangedAfter);
            _complexFeatureEventMap.Add(EventIDs.UsesTDSGlobalFile, UsesTDSGlobalFile);
            _complexFeatureEventMap.Add(EventIDs.UsesTDSGlobalUserFile, UsesTDSGlobalUserFile);
            _complexFeatureEventMap.Add(EventIDs.AdditionalCodeGenProperties, AdditionalCodeGenProperties);
            _complexFeatureEventMap.Add(EventIDs.YMLSerializationEnabled, IsYMLSerializationEnabled);
        }

        internal static void ScanForFeatures(Project project)
        {
            foreach (var property in project.AllEvaluatedProperties)
            {
                EventIDs eventID;
                bool isEnabled;
                // Both checks must pass. A name outside the map is ignored, and a mapped property
                // whose value is not a Boolean, such as "1" or "yes", is skipped rather than
                // failing. Boolean.TryParse ignores case and surrounding whitespace, so " True "
                // counts as enabled.
                if (_propertyEventMap.TryGetValue(property.Name, out eventID) && Boolean.TryParse(property.EvaluatedValue, out isEnabled))
                {
                    if (isEnabled)
                    {
                        EventManager.AddEvent(new Event() { EventID = eventID });
                    }
                }
            }

            // Every predicate runs on each scan, independently of the property loop above, so one
            // project can yield events from both tables.
            foreach (var complexEventPair in _complexFeatureEventMap)
            {
                if (complexEventPair.Value(project))
                {
                    EventManager.AddEvent(new Event() { EventID = complexEventPair.Key });
                }
            }
        }
        /// <summary>
        /// Returns true as soon as the project holds at least one SourceWebProjects item; Any stops
        /// after the first.
        /// </summary>
        public static bool CheckForMultipleSourceWebProjects(Project project)
        {
            var sourceProjects = project.GetItems("SourceWebProjects");
            return sourceProjects.Any();
        }

        public static bool SitecoreDatabaseOtherThanMaster(Project project)
        {
            // GetPropertyValue yields an empty string for an undefined property, so an unset
            // database gives false. The comparison is exact and case-sensitive: "web" gives true,
            // "master" and "" give false, and "Master" gives true.
            var database = project.GetPropertyValue("SitecoreDatabase");
            return (database != "master" && !String.IsNullOrEmpty(database));
        }

        public static bool HasBaseTemplateReferences(Project project)
        {
            var referencedProjects = project.GetItems("CodeGenReferencedProject");
            return (referencedProjects.Any());
        }

        public static bool HasCodeGenerationRefrenceFile(Project project)
        {
            var refrenceFiles = project.GetItems("CodeGenReferenceFile");
            return (refrenceFiles.Any());
        }

        public static bool PackagesBundled(Project project)
        {
            var bundledProjects = project.GetItems("BundledProject");
            return (bundledProjects.Any());
        }

        public static bool ItemOnlyWebDeploymentPackage(Project project)
        {
            // The match is exact and case-sensitive; any other value, including an empty one,
            // returns false here and in CodeOnlyWebDeplymentPackage.
            return (project.GetPropertyValue("WebDeployPackageCodeAndItemOptions") == "ItemOnly");
        }

        public static bool CodeOnlyWebDeplymentPackage(Project project)
        {
            return (project.GetPropertyValue("WebDeployPackageCodeAndItemOptions") == "CodeOnly");
        }

        public static bool PostDeployEvents(Project project)
        {
            var postDeployEvents = project.GetItems("PostDeployAction");
            return (postDeployEvents.Any());
        }

        public static bool AdditionalCodeGenProperties(Project project)
        {
            var additionalCodeGenProperties = project.GetItems("CodeGenAdditionalProperties");
            return (additionalCodeGenProperties.Any());
        }

        public static bool UsesFileReplacements(Project project)
        {
            var replacements = project.GetItems("Replacement");
            return (replacements.Any());
        }

        public static bool DeployItemsChangedAfter(Project project)
        {
            // Any non-empty value counts; the value itself is not parsed or checked.
            return !String.IsNullOrEmpty(project.GetPropertyValue("IncludeItemsChangedAfter"));
        }

        public static bool UsesTDSGlobalFile(Project project)
        {
            // Lower-casing each imported path makes the substring test case-insensitive, and the
            // loop returns on the first match.
            foreach (var import in project.Imports)
            {
                //importing tdsglobal.config
                if (import.ImportedProject.FullPath.ToLower().Contains("tdsglobal.config"))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsYMLSerializationEnabled(Project project)
        {
            // Compares against the enum member's name from ToString, so the property must hold
            // exactly that text, with the same case.
            return (project.GetPropertyValue("SerializationFormat") == SollaRo.SitecoreProject.VSIP.Utils.SerializationFormats.YML.ToString());
        }
        public static bool UsesTDSGlobalUserFile(Project project)
        {
            // Uses the same case-insensitive substring test as UsesTDSGlobalFile, with the longer
            // file name.
            foreach (var import in project.Imports)
            {
                //importing tdsglobal.config.user
                if (import.ImportedProject.FullPath.ToLower().Contains("tdsglobal.config.user"))
                {
                    return true;
                }
            }
            return false;
        }
       
    }
}
