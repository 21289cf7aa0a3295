/*
 * Exposes this assembly's full name, which the icon constructors receive.
 */
using System.Reflection;

namespace SollaRo.SitecoreRocks.TdsConnector
{
    public static class Constants
    {
        public static string AssemblyName => Assembly.GetExecutingAssembly().FullName;
    }
}
