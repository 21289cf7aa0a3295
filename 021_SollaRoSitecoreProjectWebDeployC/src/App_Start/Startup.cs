/*
 * Hooks the client into ASP.NET start-up: Run registers HttpStartupModule, and that module's first
 * Init loads resource assemblies, maps the Web API route and starts the install job. ASP.NET may
 * create several HttpApplication instances, each calling Init, so a static flag and lock limit
 * this work to one pass per application domain.
 */
using Sitecore.IO;
using System.Web;
using System.Web.Http;
using SollaRo.SitecoreProject.WebDeployClient.Infrastructure;
using SollaRo.SitecoreProject.WebDeployClient.Io;
using SollaRo.SitecoreProject.WebDeployClient.Jobs;

namespace SollaRo.SitecoreProject.WebDeployClient.App_Start
{
  public class Startup
  {
    public static void Run()
    {
      InstallStartupHttpModule();
    }

    private static void InstallStartupHttpModule()
    {
      HttpApplication.RegisterModule(typeof(HttpStartupModule));
    }

    private static void RegisterWebApi(HttpApplication context)
    {
      GlobalConfiguration.Configure(config =>
      {
        // A request with no action segment goes to Invoke, so the bare URL starts a deployment.
        config.Routes.MapHttpRoute(name: "Default TDS WebDeploy",
          routeTemplate: "api/TDS/WebDeploy/{action}",
          defaults: new
          {
            controller = "HHTDSWebDeploy",
            action = "Invoke",
          });
      });
    }

    private static void BeginDeployJob()
    {
      SitecoreItemInstaller.Start();
    }

    public class HttpStartupModule : IHttpModule
    {
      public static bool _registered;
      public static readonly object _registerLock = new object();


      public void Dispose()
      { }

      public void Init(HttpApplication context)
      {
        if (!_registered)
        {
          lock (_registerLock)
          {
            if (!_registered)
            {
              ResourceAssemblyLoader.Initialize();
              RegisterWebApi(context);
              BeginDeployJob();
              // The flag is set only after all three steps finish, so if one throws, the next Init
              // runs the whole sequence again.
              _registered = true;
            }
          }
        }
      }
    }
  }
}
