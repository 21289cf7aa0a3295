/*
 * Runs the package build as a console process driven by a single XML parameters file. Main builds
 * a BuildContext from that file and from the MSBuild project it names, then loads the Sitecore and
 * supporting assemblies into the shared _assemblies dictionary. Next it hooks AssemblyResolve so
 * later requests for those assemblies are answered from the dictionary, and finally calls
 * PackageBuilder.BuildPackage. The order matters: the assembly search reads SolutionDir,
 * TdsProject and BundledProjects from the context, and the resolver has nothing to return until
 * the dictionary is filled. Outcomes become exit codes: 0 on success, a PackageBuilderException's
 * own code, 1 for other errors or missing assemblies, and -1 for an absent parameters file.
 */
namespace SollaRo.SitecoreProject.PackageBuilder
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using Microsoft.Build.Evaluation;

    using SollaRo.SitecoreProject.VSIP.Utils;

    /// <summary>
    /// Parsed from the RecursiveDeployAction parameter by Enum.TryParse without ignoring case, so
    /// "delete" in lower case fails. An empty or unparsable value stops the build with
    /// InvalidOperationException.
    /// </summary>
    public enum RecursiveDeployActions
    {
        Ignore,

        Delete,

        SitecoreRecycle,
    }

    internal static class Program
    {
        /// <summary>
        /// Context for the current run, assigned once by Main before any assembly is loaded.
        /// </summary>
        private static BuildContext _ctx;
        private static readonly Dictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>();

        public static void Main(string[] args)
        {
            try
            {
                _ctx = GetBuildContext(args);
                // Needs the context first, because the search folders come from SolutionDir,
                // SitecoreAssemblyPath, TdsProject and BundledProjects.
                LoadSitecoreAssemblies(_ctx);
                // Hooked after loading, so every assembly found is already in the dictionary when
                // BuildPackage's code first asks for one the runtime can't resolve by itself.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                // BuildPackage runs inside the using scope of a SelectSerializationFormat made
                // from the configured format string, which is disposed whether the build returns
                // or throws.
                using (new SelectSerializationFormat(_ctx.SerializationFormat))
                {
                    PackageBuilder.BuildPackage(_ctx);
                }
            }
            catch (PackageBuilderException ex)
            {
                // Prints the message, type and stack trace, then walks the whole InnerException
                // chain, before exiting with the exception's own code.
                Console.WriteLine("Exception {0}({1}):\n{2}", ex.Message, ex.GetType(), ex.StackTrace);
                for (var innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException)
                {
                    Console.WriteLine("Inner Exception {0}({1}):\n{2}", innerException.Message, innerException.GetType(), innerException.StackTrace);
                }

                Environment.Exit(ex.ExitCode);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a wrong argument count or an unparsable deploy
                // action, prints the same chain and exits with 1.
                Console.WriteLine("Exception {0}({1}):\n{2}", ex.Message, ex.GetType(), ex.StackTrace);
                for (var innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException)
                {
                    Console.WriteLine("Inner Exception {0}({1}):\n{2}", innerException.Message, innerException.GetType(), innerException.StackTrace);
                }

                Environment.Exit(1);
            }

            // Reached only when BuildPackage returns normally, because both catch blocks end the
            // process themselves.
            Environment.Exit(0);
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (_assemblies.TryGetValue(GetVersionedAssemblyName(args.Name), out var result))
            {
                return result;
            }

            if (_assemblies.TryGetValue(GetSimpleAssemblyName(args.Name), out result))
            {
                return result;
            }

            // Returning null leaves the request to fail as usual for any assembly not in the
            // dictionary.
            return null;
        }

        private static string GetSimpleAssemblyName(string assemblyName)
        {
            var assembly = new AssemblyName(assemblyName);
            return assembly.Name;
        }

        private static string GetVersionedAssemblyName(string assemblyName)
        {
            var assembly = new AssemblyName(assemblyName);
            // A name with no version gives "Sitecore.Kernel-", because the null version adds
            // nothing after the dash.
            return assembly.Name + "-" + assembly.Version;
        }

        /// <summary>
        /// Fills _assemblies with the thirteen listed DLLs and ends the process with exit code 1 if
        /// required ones are still missing after version-based filtering. Without a
        /// SitecoreAssemblyPath, it searches fallback folders in order, passing along the list of
        /// names not yet found.
        /// </summary>
        private static void LoadSitecoreAssemblies(BuildContext ctx)
        {
            List<string> missingAssemblies;

            if (string.IsNullOrEmpty(ctx.SitecoreAssemblyPath))
            {
                // First fallback: the solution's packages folder. If it doesn't exist,
                // FindAssemblies returns the list unchanged and the search moves on.
                missingAssemblies = FindAssemblies(
                    Path.Combine(ctx.SolutionDir, "packages"),
                    new List<string>(
                        new[]
                            {
                                "sitecore.kernel.dll",
                                "sitecore.logging.dll",
                                "sitecore.zip.dll",
                                "sitecore.update.dll",
                                "microsoft.extensions.dependencyinjection.abstractions.dll",
                                "microsoft.extensions.dependencyinjection.dll",
                                "microsoft.extensions.logging.abstractions.dll",
                                "microsoft.extensions.logging.dll",
                                "microsoft.extensions.options.dll",
                                "microsoft.extensions.diagnostics.healthchecks.abstractions.dll",
                                "microsoft.bcl.asyncinterfaces.dll",
                                "system.threading.tasks.extensions.dll",
                                "icsharpcode.sharpziplib.dll"
                            }));

                if (missingAssemblies.Any())
                {
                    // Second fallback: the bin folders of the main project's source web projects,
                    // then those of each bundled project in turn.
                    missingAssemblies = FindAssembliesInSourceWebProjects(ctx.TdsProject, missingAssemblies);

                    foreach (var bundledProject in ctx.BundledProjects)
                    {
                        // Stops as soon as every name has been found, so later bundled projects
                        // are not scanned.
                        if (!missingAssemblies.Any())
                            break;

                        missingAssemblies = FindAssembliesInSourceWebProjects(bundledProject.ProjectItems, missingAssemblies);
                    }
                }
            }
            else
            {
                // Path.Combine returns the second argument unchanged when it is rooted, so an
                // absolute SitecoreAssemblyPath is used as is and a relative one is resolved
                // against the project folder.
                var assemblyRootFolder = Path.Combine(ctx.ProjectFileFolder, ctx.SitecoreAssemblyPath);

                // With an explicit path, a missing folder throws with exit code 101. The packages
                // fallback, by contrast, just skips a missing folder.
                if (!Directory.Exists(assemblyRootFolder))
                {
                    throw new PackageBuilderException(string.Format("Directory '{0}' doesn't exist.", assemblyRootFolder), PackageBuilderException.EXIT_CODE_CANT_FIND_DLLS);
                }

                missingAssemblies = FindAssemblies(
                    assemblyRootFolder,
                    new List<string>(
                        new[]
                            {
                                "sitecore.kernel.dll",
                                "sitecore.logging.dll",
                                "sitecore.zip.dll",
                                "sitecore.update.dll",
                                "microsoft.extensions.dependencyinjection.abstractions.dll",
                                "microsoft.extensions.dependencyinjection.dll",
                                "microsoft.extensions.logging.abstractions.dll",
                                "microsoft.extensions.logging.dll",
                                "microsoft.extensions.options.dll",
                                "microsoft.extensions.diagnostics.healthchecks.abstractions.dll",
                                "microsoft.bcl.asyncinterfaces.dll",
                                "system.threading.tasks.extensions.dll",
                                "icsharpcode.sharpziplib.dll"
                            }));
            }

            // Some names are required only by newer kernels, so names not needed for the loaded
            // kernel are removed before anything is reported as missing.
            if (missingAssemblies.Any())
            {
                // Looks up the simple-name key that CheckForAssembly stored from the kernel
                // assembly's own name.
                if (_assemblies.TryGetValue("Sitecore.Kernel", out var sitecoreKernel))
                {
                    // Each check only removes names. A kernel with major version 12 passes all
                    // three checks and drops all nine version-gated names; a major version of 16
                    // or higher drops none.
                    if (sitecoreKernel.GetName().Version.Major < 16)
                    {
                        missingAssemblies.Remove("microsoft.bcl.asyncinterfaces.dll");
                        missingAssemblies.Remove("system.threading.tasks.extensions.dll");
                        missingAssemblies.Remove("icsharpcode.sharpziplib.dll");
                    }

                    if (sitecoreKernel.GetName().Version.Major < 14)
                    {
                        missingAssemblies.Remove("microsoft.extensions.logging.dll");
                        missingAssemblies.Remove("microsoft.extensions.logging.abstractions.dll");
                        missingAssemblies.Remove("microsoft.extensions.options.dll");
                        missingAssemblies.Remove("microsoft.extensions.diagnostics.healthchecks.abstractions.dll");

                        // Returns without error once the filtering leaves nothing missing.
                        if (!missingAssemblies.Any())
                            return;
                    }

                    if (sitecoreKernel.GetName().Version.Major < 13)
                    {
                        missingAssemblies.Remove("microsoft.extensions.dependencyinjection.abstractions.dll");
                        missingAssemblies.Remove("microsoft.extensions.dependencyinjection.dll");

                        if (!missingAssemblies.Any())
                            return;
                    }
                }
                else
                {
                    // Without a loaded kernel, the six Microsoft.Extensions names are dropped. The
                    // rest, including sitecore.kernel.dll itself, are still reported below.
                    missingAssemblies.Remove("microsoft.extensions.logging.dll");
                    missingAssemblies.Remove("microsoft.extensions.logging.abstractions.dll");
                    missingAssemblies.Remove("microsoft.extensions.options.dll");
                    missingAssemblies.Remove("microsoft.extensions.diagnostics.healthchecks.abstractions.dll");
                    missingAssemblies.Remove("microsoft.extensions.dependencyinjection.abstractions.dll");
                    missingAssemblies.Remove("microsoft.extensions.dependencyinjection.dll");
                }

                // if we are missing any from our list, error out
                foreach (var missing in missingAssemblies)
                {
                    Console.WriteLine("Error: Could not find assembly {0}", missing);
                }

                // Exits directly rather than throwing, so this failure gives exit code 1, not
                // EXIT_CODE_CANT_FIND_DLLS.
                Environment.Exit(1);
            }

        }

        /// <summary>
        /// Returns the names still missing after searching a project's source web bin folders. A
        /// project-level SourceWebPhysicalPath property takes precedence over the SourceWebProjects
        /// items.
        /// </summary>
        private static List<string> FindAssembliesInSourceWebProjects(Project project, List<string> missingAssemblies)
        {
            var sourceWebFolder = project.GetPropertyValue("SourceWebPhysicalPath");

            if (!string.IsNullOrEmpty(sourceWebFolder))
            {
                // For example, a DirectoryPath of C:\src\Proj and a property value of ..\Web give
                // the folder C:\src\Proj\..\Web\bin.
                missingAssemblies = FindAssemblies(Path.Combine(project.DirectoryPath, sourceWebFolder, "bin"), missingAssemblies);
            }
            else
            {
                // Each SourceWebProjects item carries its own SourceWebPhysicalPath metadata.
                // Items are tried in order until nothing is missing.
                var sourceWebs = project.GetItems("SourceWebProjects");
                foreach (var itemGroup in sourceWebs)
                {
                    missingAssemblies =
                        FindAssemblies(Path.Combine(project.DirectoryPath, itemGroup.GetMetadataValue("SourceWebPhysicalPath"), "bin"),
                            missingAssemblies);

                    if (!missingAssemblies.Any())
                        break;
                }
            }

            return missingAssemblies;
        }

        /// <summary>
        /// Loads each required DLL found anywhere under the folder and returns the required names
        /// that were not found. Both the names and the comparison are lower case.
        /// </summary>
        private static List<string> FindAssemblies(string assemblyRootFolder, List<string> requiredAssemblyList)
        {
            // Logged before the existence check, so skipped fallback folders also appear in the
            // output.
            Console.WriteLine(string.Format("Looking for Sitecore assemblies in {0}",
                assemblyRootFolder));

            // Returns the caller's own list unchanged, which lets callers chain fallbacks with
            // plain reassignment.
            if (!Directory.Exists(assemblyRootFolder))
                return requiredAssemblyList;

            // A copy, so names can be removed while the loop still matches against the full
            // original list.
            var checkAssemblies = new List<string>(requiredAssemblyList);
            // Each pattern searches subfolders recursively. Union drops any path matched by more
            // than one pattern.
            var files =
                Directory.GetFiles(assemblyRootFolder, "sitecore.*.dll", SearchOption.AllDirectories)
                    .Union(Directory.GetFiles(assemblyRootFolder, "microsoft.extensions.*.dll", SearchOption.AllDirectories))
                    .Union(Directory.GetFiles(assemblyRootFolder, "system.threading.tasks.*.dll", SearchOption.AllDirectories))
                    .Union(Directory.GetFiles(assemblyRootFolder, "icsharpcode.sharpziplib.dll", SearchOption.AllDirectories))
                    .Union(Directory.GetFiles(assemblyRootFolder, "microsoft.bcl.*.dll", SearchOption.AllDirectories));

            foreach (var file in files)
            {
                // Lower-casing lets "Sitecore.Kernel.dll" match the lower-case entry
                // "sitecore.kernel.dll".
                var filename = Path.GetFileName(file).ToLower();
                // Copies of the same DLL in several subfolders each reach CheckForAssembly, which
                // ignores a name and version already registered.
                if (requiredAssemblyList.Contains(filename))
                {
                    Console.WriteLine("Found assembly {0}", file);
                    CheckForAssembly(filename, Path.GetDirectoryName(file));
                    checkAssemblies.Remove(filename);
                }
            }

            return checkAssemblies;
        }

        /// <summary>
        /// Loads one DLL from a folder and registers it in _assemblies. Every failure becomes a
        /// PackageBuilderException with exit code 101.
        /// </summary>
        private static void CheckForAssembly(string assemblyName, string assemblyRoot)
        {
            var pathToAssembly = Path.GetFullPath(Path.Combine(assemblyRoot, assemblyName));

            if (!File.Exists(pathToAssembly))
            {
                throw new PackageBuilderException(
                    $"Can't find assembly {assemblyName} in folder {assemblyRoot}. Please check the Sitecore Assembly Path in the project property page.",
                    PackageBuilderException.EXIT_CODE_CANT_FIND_DLLS);
            }

            try
            {
                var assembly = Assembly.LoadFrom(pathToAssembly);
                // Keyed by the assembly's real name and version, not by the file name that was
                // searched for.
                var assemblySimpleName = GetVersionedAssemblyName(assembly.FullName);

                // The first copy of a given name and version wins, and later duplicates are
                // skipped.
                if (_assemblies.ContainsKey(assemblySimpleName))
                    return;

                _assemblies.Add(assemblySimpleName, assembly);
                // The simple-name key is overwritten, so when two different versions are loaded it
                // points to the one registered last.
                _assemblies[GetSimpleAssemblyName(assembly.FullName)] = assembly;

                // Also loads a second copy from the file's bytes. FileShare.ReadWrite lets the
                // file be opened even though the file is already open for reading or writing
                // elsewhere. Only the LoadFrom instance is stored in the dictionary.
                using (var f = new FileStream(pathToAssembly, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var buffer = new byte[f.Length];

                    f.Read(buffer, 0, buffer.Length);
                    Assembly.Load(buffer);
                }
            }
            catch (Exception exc)
            {
                // Keeps the original exception as InnerException, so Main prints its chain.
                throw new PackageBuilderException(exc.Message, exc, PackageBuilderException.EXIT_CODE_CANT_FIND_DLLS);
            }
        }

        /// <summary>
        /// Builds the run's BuildContext from exactly one argument, the path of an XML parameters
        /// file whose root holds one child element per parameter.
        /// </summary>
        private static BuildContext GetBuildContext(string[] args)
        {
            var ctx = new BuildContext();
            if (args.Length != 1)
            {
                throw new ArgumentException("Invalid execution arguments");
            }

            var filePath = args[0];

            Console.WriteLine("Loading parameters from {0}", filePath);

            if (!File.Exists(filePath))
            {
                Console.WriteLine("Can not load file {0}", filePath);
                // A missing parameters file ends the process here with -1 instead of throwing.
                Environment.Exit(-1);
            }

            var projParameters = XDocument.Load(filePath);

            ctx.ProjectFilePath = ExtractParameter(projParameters, "ProjectFilePath");
            ctx.PackageOutputDirectory = ExtractParameter(projParameters, "PackageOutputDirectory");
            ctx.ConfigurationToBuild = ExtractParameter(projParameters, "ConfigurationToBuild");
            ctx.CompiledFiles = ExtractParameter(projParameters, "CompiledFiles");
            ctx.ProjectFileFolder = Path.GetDirectoryName(ctx.ProjectFilePath);
            // The project is evaluated with the requested Configuration as a global property and
            // then re-evaluated, so its properties and items reflect that configuration.
            ctx.TdsProject = new Project(ctx.ProjectFilePath);
            ctx.TdsProject.SetGlobalProperty("Configuration", ctx.ConfigurationToBuild);
            ctx.TdsProject.ReevaluateIfNecessary();
            ctx.SolutionDir = ExtractParameter(projParameters, "SolutionDir");
            // Only the exact lower-case text "true" turns on a flag, so "True" or a missing
            // element gives false.
            ctx.SeperateFilesAndItems = ExtractParameter(projParameters, "SeperateFilesAndItems") == "true";
            ctx.AddDateTimeToPackageName = ExtractParameter(projParameters, "AddDateTimeToPackageName") == "true";
            ctx.PackageDateTimeFormat = ExtractParameter(projParameters, "PackageDateTimeFormat");

            RecursiveDeployActions recursiveDeployAction;
            // A missing element extracts as "", which fails to parse, so this parameter is
            // effectively required.
            if (!Enum.TryParse(ExtractParameter(projParameters, "RecursiveDeployAction"), out recursiveDeployAction))
            {
                throw new InvalidOperationException(string.Format("Can't parse recursive deploy action '{0}'",
                    ExtractParameter(projParameters, "RecursiveDeployAction")));
            }

            ctx.RecursiveDeployAction = recursiveDeployAction;
            ctx.SitecoreAssemblyPath = ExtractParameter(projParameters, "SitecoreAssemblyPath");
            ctx.PackageName = ExtractParameter(projParameters, "PackageName");
            ctx.Author = ExtractParameter(projParameters, "Author");
            ctx.Publisher = ExtractParameter(projParameters, "Publisher");
            ctx.Version = ExtractParameter(projParameters, "Version");
            ctx.Readme = ExtractParameter(projParameters, "PackageReadme");

            ctx.CullItemClass = ExtractParameter(projParameters, "CullItemClass");
            ctx.CullItemParameters = ExtractParameter(projParameters, "CullItemParameters");
            ctx.CullItemsAssemblyPath = ExtractParameter(projParameters, "CullItemsAssemblyPath");

            ctx.ExcludeCode = ExtractParameter(projParameters, "ExcludeCode") == "true";

            // This flag compares against the text "Verbose", not "true".
            ctx.Verbose = ExtractParameter(projParameters, "Verbose") == "Verbose";
            ctx.SerializationFormat = ExtractParameter(projParameters, "SerializationFormat");

            if (ctx.Verbose)
            {
                Console.WriteLine("ProjectFilePath: {0}", ctx.ProjectFilePath);
                Console.WriteLine("PackageOutputDirectory: {0}", ctx.PackageOutputDirectory);
                Console.WriteLine("ConfigurationToBuild: {0}", ctx.ConfigurationToBuild);
                Console.WriteLine("CompiledFiles: {0}", ctx.CompiledFiles);
                Console.WriteLine("SeperateFilesAndItems: {0}", ctx.SeperateFilesAndItems);
                Console.WriteLine("ExcludeCode: {0}", ctx.ExcludeCode);
                Console.WriteLine("SitecoreAssemblyPath: {0}", ctx.SitecoreAssemblyPath);
                Console.WriteLine("AddDateTimeToPackageName: {0}", ctx.AddDateTimeToPackageName);
                Console.WriteLine("PackageDateTimeFormat: {0}", ctx.PackageDateTimeFormat);
                Console.WriteLine("RecursiveDeployAction: {0}", ctx.RecursiveDeployAction.ToString());
                Console.WriteLine("PackageName: {0}", ctx.PackageName);
                Console.WriteLine("Author: {0}", ctx.Author);
                Console.WriteLine("Publisher: {0}", ctx.Publisher);
                Console.WriteLine("SerializationFormat: {0}", ctx.SerializationFormat);
                Console.WriteLine("Version: {0}", ctx.Version);
                Console.WriteLine("Readme: {0}", ctx.Readme);
            }

            // Loaded last, because it needs TdsProject, ProjectFileFolder and ConfigurationToBuild
            // set above.
            ctx.BundledProjects = LoadBundledProjects(ctx);

            return ctx;
        }

        /// <summary>
        /// Reads a direct child of the root by its unqualified name and returns its trimmed text,
        /// or "" if the element is absent, so callers never receive null.
        /// </summary>
        private static string ExtractParameter(XDocument generatePackageParameters, string parameter)
        {
            var item = generatePackageParameters.Root.Element(parameter);
            return item == null ? "" : item.Value.Trim();
        }

        /// <summary>
        /// Returns the first config that has the element, in the order global user, global, user,
        /// project. Any of the first three may be null.
        /// </summary>
        private static XElement GetElementWithFallback(string elementName, XElement tdsGlobalUserProjectConfig, XElement tdsGlobalProjectConfig, XElement tdsUserProjectConfig, XElement tdsProjectConfig)
        {
            if (tdsGlobalUserProjectConfig != null)
            {
                if (tdsGlobalUserProjectConfig.Element(elementName) != null)
                    return tdsGlobalUserProjectConfig.Element(elementName);
            }

            if (tdsGlobalProjectConfig != null)
            {
                if (tdsGlobalProjectConfig.Element(elementName) != null)
                    return tdsGlobalProjectConfig.Element(elementName);
            }

            if (tdsUserProjectConfig != null)
            {
                if (tdsUserProjectConfig.Element(elementName) != null)
                    return tdsUserProjectConfig.Element(elementName);
            }

            // The project config is dereferenced without a null check, so it must be non-null.
            return tdsProjectConfig.Element(elementName);
        }

        private static XElement LoadTdsProjectFile(string filePath, string configurationToBuild)
        {
            // Yields null for a missing file, which GetElementWithFallback treats as an absent
            // layer.
            return File.Exists(filePath) ? GetActiveConfig(XElement.Load(filePath), configurationToBuild) : null;
        }

        /// <summary>
        /// Turns each BundledProject item of the main project into a BundledProjectInfo, evaluating
        /// the referenced project under the same Configuration.
        /// </summary>
        private static List<PackageBuilder.BundledProjectInfo> LoadBundledProjects(BuildContext ctx)
        {
            var bundledProjects = new List<PackageBuilder.BundledProjectInfo>();

            foreach (var bundledProject in ctx.TdsProject.GetItems("BundledProject"))
            {
                if (string.IsNullOrEmpty(bundledProject.EvaluatedInclude))
                    throw new InvalidOperationException("Invalid bundled project item");

                var bundledProjectPath = Path.Combine(ctx.ProjectFileFolder, bundledProject.EvaluatedInclude);
                var bundledProjectItems = new Project(bundledProjectPath);

                bundledProjectItems.SetGlobalProperty("Configuration", ctx.ConfigurationToBuild);
                bundledProjectItems.ReevaluateIfNecessary();

                var projectGuidValue = bundledProjectItems.GetPropertyValue("ProjectGuid");
                var projectIdValue = bundledProject.GetMetadataValue("ProjectId");
                Guid bundledProjectGuid, bundledProjectIdGuid;

                // Both GUIDs are parsed before being compared, so "{abc…}" and "ABC…" written in
                // different formats still count as equal.
                if (!Guid.TryParse(projectGuidValue, out bundledProjectGuid))
                    throw new InvalidOperationException("Can not parse Project Guid");

                if (!Guid.TryParse(projectIdValue, out bundledProjectIdGuid))
                    throw new InvalidOperationException("Can not parse Bundled Project Guid");
                // The item's ProjectId metadata must name the same project as the file's
                // ProjectGuid, or the build stops.
                if (bundledProjectGuid != bundledProjectIdGuid)
                    throw new InvalidOperationException("Bundled project Guid mis-match in file " + bundledProject.EvaluatedInclude);

                Console.WriteLine("Bundling files and items from project located at '{0}'", bundledProject.EvaluatedInclude);

                bundledProjects.Add(
                    new PackageBuilder.BundledProjectInfo
                    {
                        ProjectFolder = Path.GetDirectoryName(bundledProjectPath),
                        ProjectItems = bundledProjectItems,
                        ProjectPath = bundledProjectPath,
                    });
            }

            return bundledProjects;
        }

        private static string GetElementValue(XElement element)
        {
            // Turns a missing element into "" rather than null.
            if (element != null)
                return element.Value;

            return "";
        }

        /// <summary>
        /// Merges every PropertyGroup that has no Condition, or whose Condition matches the
        /// configuration, into one new PropertyGroup. It returns null when none match.
        /// </summary>
        private static XElement GetActiveConfig(XElement project, string configurationToBuild)
        {
            // For "Release" this gives " '$(configuration)' == 'release' ". Because the comparison
            // is exact apart from case, a condition written without these spaces does not match.
            var desiredConfiguration = string.Format(" '$(Configuration)' == '{0}' ", configurationToBuild).ToLower();
            XElement activePropertyGroup = null;
            // Only PropertyGroups in the MSBuild 2003 namespace are considered.
            XNamespace ns = @"http://schemas.microsoft.com/developer/msbuild/2003";

            foreach (var pg in project.Elements(ns + "PropertyGroup")
                                         .Where(pg => pg.Attribute("Condition") == null
                                                      || pg.Attribute("Condition").Value.ToLower() == desiredConfiguration))
            {
                if (activePropertyGroup == null)
                    activePropertyGroup = new XElement("PropertyGroup");

                // Copies the children by local name and text only, dropping the namespace and
                // attributes, so callers look them up by plain names. Element() returns the first
                // match, so for a repeated name the value from the earlier group is the one found.
                activePropertyGroup.Add(pg.Elements().Where(ele => ele.Attribute("Condition") == null || ele.Attribute("Condition").Value.ToLower() == desiredConfiguration).Select(ele => new XElement(ele.Name.LocalName) { Value = ele.Value }));
            }

            return activePropertyGroup;
        }
    }
}
