using System;
using System.IO;
using Microsoft.Win32;

namespace SyreVan.Library.LicenseManager.Tests
{
  /// <summary>
  /// Moves Mono's registry into a fresh temp folder before its first use, laid out as a Windows
  /// machine after the 32-bit installer stored a licence: a 64-bit process finds the SollaRo key
  /// under Wow6432Node, where Windows redirects the installer's writes.
  /// </summary>
  internal static class TestRegistry
  {
    public static readonly string SollaRoKey = IntPtr.Size == 8 ? @"SOFTWARE\Wow6432Node\SollaRo" : @"SOFTWARE\SollaRo";

    static TestRegistry()
    {
      string path = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(path);
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", path);
      Registry.LocalMachine.CreateSubKey(SollaRoKey).Close();
    }

    public static void Use() { }
  }
}
