/*
 * Discovers report handlers by reflection across the assemblies found next to the executing
 * assembly. Each public, concrete class implementing IItemReportHandlerBase is instantiated and
 * yielded lazily. GetItemReportHandlers then keeps only handlers whose ReportType matches the
 * requested config and which are of type T. Both methods use deferred enumeration, so every
 * enumeration reloads the assemblies and creates fresh handler instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine
{
    /// <summary>
    /// Common static class for locating handlers that are a part of the assembly
    /// </summary> 
    public static class ItemReportHandlerManager
    {
        public static IEnumerable<T> GetItemReportHandlers<T>(string reportConfig) where T : IItemReportHandlerBase
        {
            // The null check drops types whose instance could not be cast to the handler
            // interface.
            var handlers = from r in FindReportHandlers()
                           where r != null && r.ReportType == reportConfig && r is T
                           select (T)r;
            return handlers;
        }
     
        public static IEnumerable<IItemReportHandlerBase> FindReportHandlers()
        {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var assemblies = ValidatorDiscoverer.GetAssemblyFiles(path);

            foreach(var assembly in assemblies)
            {
                var asm = Assembly.LoadFrom(assembly);

                var types = new List<Type>();
                // load types
                var definedDataTypes = new List<Type>();
                // A partial load keeps the types that did load, and any other failure leaves the
                // list empty, so that assembly contributes no handlers.
                try
                {
                    definedDataTypes.AddRange(asm.GetTypes());
                }
                catch(ReflectionTypeLoadException ex)
                {
                    // the types that did load still carry their handlers
                    definedDataTypes.AddRange(ex.Types.Where(t => t != null));
                }
                catch(Exception)
                {
                }
                try
                {
                    foreach (var type in definedDataTypes)
                    {
                        if (typeof(IItemReportHandlerBase).IsAssignableFrom(type))
                        {
                            // Nested types report IsPublic as false, so public nested handler
                            // classes are skipped along with interfaces and abstract classes.
                            if (!type.IsClass || !type.IsPublic || type.IsAbstract) continue;
                            types.Add(type);
                        }
                    }
                }
                catch(ReflectionTypeLoadException)
                {
                    // we have configuration assemblies included in the collection so we need to compensate for that
                    if (!assembly.Contains("SitecoreProject.Tasks.dll")) throw;
                }
                
                if(!types.Any()) continue;
                
                foreach (var type in types)
                {
                    // Creating an instance by full name needs a public parameterless constructor.
                    // Without one, the exception surfaces to the caller in the middle of
                    // enumeration.
                    var handler = asm.CreateInstance(type.FullName) as IItemReportHandlerBase;
                    yield return handler;
                }
                
                asm = null;
            }
        }
    }
}
