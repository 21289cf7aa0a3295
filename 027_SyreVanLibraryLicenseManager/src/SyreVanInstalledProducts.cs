using System;
using System.Text;
using System.Runtime.InteropServices;

namespace SyreVan.Library.LicenseManager
{
  [Flags]
  internal enum AssemblyCacheFlags : int {
    GAC    = 0x2,
  } // AssemblyCacheFlags

  #region COM imports

  #region IAssemblyEnum
  /// <summary>
  /// Exposes methods to enumerate assemblies in the assembly cache
  /// (GAC or download cache) or in the ngen cache.
  /// 
  /// This interface maps pretty much line for line with the Fusion COM
  /// interface IAssemblyEnum.
  /// </summary>
  [ComImport]
  [Guid("21b8916c-f28e-11d2-a473-00c04f8ef448")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  interface IAssemblyEnum {
    [PreserveSig]
    int GetNextAssembly(
      IntPtr pvReserved,
      out IAssemblyName ppName,
      int flags );

    [PreserveSig]
    int Reset();

    [PreserveSig]
    int Clone(out IAssemblyEnum ppEnum);
  } // IAssemblyEnum
  #endregion

  #region IAssemblyName
  /// <summary>
  /// Collection of fields that represent a name that will confirm to
  /// the <c>AssemblyName</c> naming convention. This will work on 
  /// most Fusion function that take an IAssemblyName as an argument.
  /// 
  /// This interface maps pretty much line for line with the Fusion COM
  /// interface IAssemblyName. 
  /// </summary>
  [ComImport]
  [Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  interface IAssemblyName {
    // Sets or replaces the specified property of an assembly name
    [PreserveSig]
    int SetProperty( int PropertyId, IntPtr pvProperty, int cbProperty);

    [PreserveSig]
    int GetProperty( int PropertyId, IntPtr pvProperty, ref int pcbProperty);

    // Finalizes an assembly reference. This method verifies validity of the
    // assembly reference based on required properties corresponding to the
    // definition scope of the assembly reference.
    [PreserveSig]
    int Finalize();

    // ------------------------------------- DISPLAY NAMES ------------------------

    // Retrieves the display name for the assembly reference
    [PreserveSig]
    int GetDisplayName( StringBuilder pDisplayName, ref int pccDisplayName, int displayFlags);

    // -------------------------------- CLONING/BINDING ---------------------------

    // Reserved.
    [PreserveSig]
    int Reserved(ref System.Guid guid, object obj1, object obj2, string string1,
      Int64 llFlags, IntPtr pvReserved, int cbReserved, out /* [out, retval] */ IntPtr ppv);

    [PreserveSig]
    int GetName(ref int pccBuffer, StringBuilder pwzName);

    [PreserveSig]
    int GetVersion(out int versionHi, out int versionLow);

    [PreserveSig]
    int IsEqual(IAssemblyName pAsmName,  int cmpFlags);

    [PreserveSig]
    int Clone(out IAssemblyName pAsmName);
  } // IAssemblyName
  #endregion

  #endregion

  /// <summary>
  /// Encapsulates a way to enumerate through the <c>Global Assembly Cache</c>
  /// </summary>
  public class SyreVanInstalledProducts 
  {
    private IAssemblyEnum _assemblyEnum = null;

    [DllImport("fusion.dll", EntryPoint = "CreateAssemblyEnum")] 
    internal static extern int CreateAssemblyEnum(out IAssemblyEnum ppEnum, IntPtr pUnkReserved, IAssemblyName pName, AssemblyCacheFlags flags, IntPtr pvReserved );

    public SyreVanInstalledProducts()
    {
      IAssemblyName nameDef = null;
      int hr = 0;

      // Init assembly enum
      if( hr >= 0 )
        hr = CreateAssemblyEnum( out _assemblyEnum, IntPtr.Zero, nameDef, AssemblyCacheFlags.GAC, IntPtr.Zero );

      if( hr < 0)
        Marshal.ThrowExceptionForHR( hr );
    } // ctor

    public string GetNextInstalledProduct() {
      IAssemblyName assemblyName = null;
      bool finished = false;

      while (!finished) {
        int hr;

        // get the next assembly
        hr = _assemblyEnum.GetNextAssembly(IntPtr.Zero, out assemblyName, 0);
        if (hr < 0) {
          Marshal.ThrowExceptionForHR(hr);
        }

        if (assemblyName != null) {
          // get the needed information from the assembly
          // name

          // display name
          StringBuilder sbDisplayName = new StringBuilder(512);
          Int32 iLen = sbDisplayName.Capacity;
          hr = assemblyName.GetDisplayName(sbDisplayName, ref iLen, 0xA7);
          if (hr < 0) {
            System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
          }

          // clean up
          assemblyName = null;

          string assemblyFullDisplayName = sbDisplayName.ToString();

          string name = GetProductNameFromAssembly(assemblyFullDisplayName, false);
          if (name != null)
          {
            return name;
          }

        } else {
          finished = true;
        }
      }
      return null;
    }

    public string GetProductNameFromAssembly(string assembly, bool isFileName)
    {
      AppDomain domain = null;
      try
      {
        AppDomainSetup setup = new AppDomainSetup();
        setup.ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        setup.ApplicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
        setup.LoaderOptimization = LoaderOptimization.MultiDomainHost;
        
        // create the temporary domain
        domain = AppDomain.CreateDomain("temp", null, setup);
        
        // get the type from the domain
        System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        DomainAssemblyLoader loader = (DomainAssemblyLoader)domain.CreateInstanceAndUnwrap(executingAssembly.FullName, typeof(DomainAssemblyLoader).FullName);

        return loader.RemoteGetProductNameFromAssembly(assembly, isFileName);
      }
      finally
      {
        if (domain != null)
        {
          AppDomain.Unload(domain);
        }
      }
    }
  }

  [Serializable]
  public class DomainAssemblyLoader : MarshalByRefObject
  {
    static DomainAssemblyLoader()
    {
      AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);
    }

    static System.Reflection.Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
    {
      return System.Reflection.Assembly.ReflectionOnlyLoad(args.Name);
    }

    public string RemoteGetProductNameFromAssembly(string assembly, bool isFileName)
    {
      System.Reflection.Assembly a;

      if (isFileName)
      {
        a = System.Reflection.Assembly.ReflectionOnlyLoadFrom(assembly);
      }
      else
      {
        a = System.Reflection.Assembly.ReflectionOnlyLoad(assembly);
      }      

      try
      {
        foreach (System.Reflection.CustomAttributeData v in System.Reflection.CustomAttributeData.GetCustomAttributes(a))
        {
          if (v.Constructor.DeclaringType.FullName.Equals("SyreVan.Library.LicenseManager.SyreVanProductAttribute"))
          {
            System.Reflection.CustomAttributeTypedArgument str = v.ConstructorArguments[0];
            return (string)str.Value;
          }
        }
      }
      catch (Exception)
      {
      }
      return null;
    }
  }
}
