/*
 * Builds a new list of every product subkey under the vendor registry key, copying each one's Key
 * and Owner values as written by SyreVanLicenseProvider; missing values stay null.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace SyreVan.Library.LicenseManager
{
  public static class SyreVanLicensedProducts
  {
    public static List<LicensedProductInfo> LicensedProductList
    {
      get
      {
        List<LicensedProductInfo> list = new List<LicensedProductInfo>();
        using (RegistryKey sw = Registry.LocalMachine.OpenSubKey(SyreVanLicenseProvider.SOFTWARE_KEY_NAME, false))
        {
          // Unlike OpenProductKey, this always opens the plain vendor name, with no switch for
          // 64-bit processes.
          using (RegistryKey hkSW = sw.OpenSubKey(SyreVanLicenseProvider.SOLLARO_KEY_NAME, false))
          {
            // A missing vendor key yields an empty list, not an error.
            if (hkSW != null)
            {
              foreach (string name in hkSW.GetSubKeyNames())
              {
                LicensedProductInfo li = new LicensedProductInfo();
                li.Name = name;
                using (RegistryKey prod = hkSW.OpenSubKey(name, false))
                {
                  li.Key = (string)prod.GetValue(SyreVanLicenseProvider.KEY_VALUE_NAME);
                  li.Owner = (string)prod.GetValue(SyreVanLicenseProvider.OWNER_VALUE_NAME);
                }
                list.Add(li);
              }
            }
          }
        }
        return list;
      }
    }
  }

  public class LicensedProductInfo
  {
    public string Name;
    public string Owner;
    public string Key;
  }
}
