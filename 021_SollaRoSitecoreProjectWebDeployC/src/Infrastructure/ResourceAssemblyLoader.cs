using System;
using System.IO;
using System.Reflection;

namespace SollaRo.SitecoreProject.WebDeployClient.Infrastructure
{
    /// <summary>
    /// Loads a resource (dll) from the assembly as needed.
    /// NOTE: The needed dll 'SollaRo.SitecoreCommon.Data.Parser.dll' is embedded
    /// within the SollaRo.SitecoreProject.WebDeployClient.dll.
    /// The dependency was using SollaRo.SitecoreCommon.Data.Parser in the installation package
    /// code and having that assembly in the embedded "™Resources" folder within the SollaRo.SitecoreProject.WebDeployClient.dll.
    /// However, when deploying the package code, Visual Studio also needed the assembly reference too.
    /// Therefore, here we just tell the program to load the needed assembly from within our embedded resources.
    /// </summary>
    internal class ResourceAssemblyLoader
    {
        #region Public Methods

        public static void Initialize()
        {
            AppDomain.CurrentDomain.AssemblyResolve += Resource_AssemblyResolve;
        }

        #endregion

        #region Private Member Functions

        private static Assembly Resource_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // with:
            // + ™AssemblyFile = SollaRo.SitecoreCommon.Data.Parser.dll
            // + ™RootNamespace = SollaRo.SitecoreProject.WebDeployClient
            // + ™Embedded Resource Folder = Resources
            // + Wildcard:
            // SollaRo.SitecoreProject.WebDeployClient.Resources.SollaRo.SitecoreCommon.Data.Parser.dll

            AssemblyName assemblyName = new AssemblyName(args.Name);
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.WebDeployClient.Resources." + assemblyName.Name + ".dll"))
            {
                if (stream == null)
                    return null;

                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int)stream.Length);
                return Assembly.Load(buffer);
            }
        }

        #endregion

    }
}
