/*
 * Runs as an installer custom action in two steps. First it checks the license from the
 * productowner and licensekey parameters and stores it. Then it finds the Visual Studio 11.0 setup
 * registry key and runs that environment with /setup. A license failure throws out of Install and
 * stops the installation, while any failure in the Visual Studio step is only shown in a message
 * box.
 */
using System;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using SyreVan.Library.LicenseManager;
using SollaRo.SitecoreProject.SetupCustomActions;
using Microsoft.Win32;

namespace SollaRo.SitecoreProject.SetupCustomActionsVS2012
{
    [System.ComponentModel.RunInstaller(true)]
    public class InstallTDS : Installer
    {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      public InstallTDS()
      {
         // This call is required by the Designer.
         InitializeComponent();
      }

       public override void Install(IDictionary stateSaver)
       {
           base.Install(stateSaver);

           // InstallLicense is not wrapped in the try below, so its exceptions leave Install.
           InstallLicense();
           
           try
           {
               // Every exception from this step lands in the catch, including the ones DevEnvSetup
               // throws itself.
               DevEnvSetup();
           }
           catch (Exception)
           {
               String developmentToolsMessage = "Could not locate Visual Studo. TDS Visual Studio integration will be disabled.\nTDS Build functions will still be available.";
               MessageBox.Show(developmentToolsMessage);
           }
       }

       private void InstallLicense()
       {

         // A missing parameter yields null, which ValidateLicense cannot take.
         String owner = Context.Parameters["productowner"];
         String key = Context.Parameters["licensekey"];
         String product = "Sitecore Visual Studio Integration 2.0";

         if (!ExcludedLicenses.ValidateLicense(key, owner))
         {
             throw new HedgehogLicenseException("Invalid user key");
         }

         // When either value is empty, nothing is validated or stored, and installation carries
         // on.
         if (!String.IsNullOrEmpty(owner) && !String.IsNullOrEmpty(key))
         {
             SyreVanLicense tdsLicense = new SyreVanLicense(owner, key);

             // AddLicense runs only when the validator accepts the license for the product name
             // above.
             if (Validator.IsValid(tdsLicense, product))
             {
                 SyreVanLicenseProvider.AddLicense(owner, key, product);
             }
             else
             {
                 throw new HedgehogLicenseException("Invalid user key");
             }
         }
      }

       private void DevEnvSetup()
       {
           // The Wow6432Node path is tried first and the plain path second, so the first key found
           // is used.
           RegistryKey tdsRegKey =
               Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\Setup\VS");
           if (tdsRegKey == null)
           {
               tdsRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\11.0\Setup\VS");
           }
           if (tdsRegKey != null)
           {
               Trace.WriteLine("Custom Action::Install:: Found Key.");
               String devenvPath = tdsRegKey.GetValue("EnvironmentPath") as String;
               tdsRegKey.Close();

               if (!String.IsNullOrEmpty(devenvPath))
               {
                   Process devenvProcess = Process.Start(devenvPath, "/setup");
                   if (devenvProcess != null)
                   {
                       // The install blocks here until the /setup run finishes.
                       devenvProcess.WaitForExit();
                   }
                   else
                   {
                       Trace.WriteLine("Custom Action::Install:: Can't start visual studio.");
                       // Install's catch ignores these messages and shows the same text for every
                       // case.
                       throw new HedgehogLicenseException("Can't start visual studio");
                   }
               }
               else
               {
                   Trace.WriteLine("Custom Action::Install:: EnvironmentPath not found.");
                   throw new HedgehogLicenseException("EnvironmentPath not found");
               }
           }
           else
           {
               Trace.WriteLine("Custom Action::Install:: Registry Key Not Found.");
               throw new HedgehogLicenseException("Registry Key not found");
           }
       }

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if(components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }

      #region Component Designer generated code
      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         components = new System.ComponentModel.Container();
      }
      #endregion
   }
}
