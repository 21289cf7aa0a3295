/*
 * Reads, writes and removes license keys stored as Owner and Key values in a per-product subkey
 * under a vendor key in HKLM\SOFTWARE. GetLicense takes the product name from
 * ILicensedApplicationNameProvider or else the assembly's SyreVanProductAttribute, takes key and
 * owner from ILicenseKeyProvider or else the registry, and passes them to Validator.IsValid.
 * AddLicense and RemoveLicense share OpenProductKey with it. Throughout GetLicense,
 * allowExceptions chooses between throwing LicenseException and returning null.
 */
using System;
using System.ComponentModel;
using System.Security;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;


namespace SyreVan.Library.LicenseManager
{
	/// <summary>
	/// Custom <c>License Provider</c> for obtaining and validating licenses
  /// written to the Windows registry.
	/// </summary>  
  public class SyreVanLicenseProvider : LicenseProvider
	{
    #region Private Members
    internal const string SOLLARO_KEY_NAME = "SollaRo";
    /// <summary>
    /// Used instead of SOLLARO_KEY_NAME when the process is 64-bit, so it reaches the vendor key
    /// under the 32-bit registry view.
    /// </summary>
    internal const string SOLLARO_KEY_NAME_64 = @"Wow6432Node\SollaRo";
    internal const string SOFTWARE_KEY_NAME = "SOFTWARE";
    internal const string OWNER_VALUE_NAME = "Owner";
    internal const string KEY_VALUE_NAME = "Key";
    #endregion

    #region LicenseProvider Overrides
    /// <summary>
    /// Returns the <c>License</c> for the component type indicated. This version
    /// returns a <c>SyreVanLicense</c> to determine validity.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="type"></param>
    /// <param name="instance"></param>
    /// <param name="allowExceptions"></param>
    /// <returns></returns>
		public override License GetLicense(LicenseContext context, 
      Type type, object instance, bool allowExceptions)
		{
		  // Every exception from this block, including the LicenseException for a missing product
		  // name, is caught below and reported with the MSG_LicenseException text or as null.
		  try
		  {
        // A null context or instance skips the lookup and ends in the invalid-license outcome at
        // the bottom.
        if (context != null && instance != null)
        {
          string productName = null;

          // The interface takes precedence over the assembly attribute when both are present.
          ILicensedApplicationNameProvider copn = instance as ILicensedApplicationNameProvider;
          if (copn != null)
          {
            productName = copn.LicensedApplicationName;
          }
          else
          {
            // read the product name from the attribute
            object[] producAttributes = 
              instance.GetType().Assembly.GetCustomAttributes(typeof(SyreVanProductAttribute), false);

            if (producAttributes.Length > 0)
            {
              SyreVanProductAttribute hda = producAttributes[0] as SyreVanProductAttribute;
              if (hda != null)
                productName = hda.ProductName;
            }
          }

          if (productName == null) {
            if (allowExceptions)
              throw new LicenseException(type, instance, 
                Strings.MSG_LicenseAttributeMissing);
            else
              return null;
          }

          // The license is returned only when key and owner are both non-null and
          // Validator.IsValid accepts them; a false result falls through to MSG_InvalidLicense.
          SyreVanLicense license;

          // check to see if the license key could be immediately readable
          if ((instance as ILicenseKeyProvider) != null)
          {
            LicenseKeyInfo info = ((ILicenseKeyProvider)instance).GetLicenseKeyInfo();

            // read the key and owner
            license = new SyreVanLicense(info.Owner, info.Key);
          }
          else
          {
            // open the existing product and return the license
            using (RegistryKey prod = OpenProductKey(productName, false))
            {
              // read the key and owner
              license = new SyreVanLicense((string)prod.GetValue(OWNER_VALUE_NAME), (string)prod.GetValue(KEY_VALUE_NAME));
            }
          }

          // validate the key
          if (license.LicenseKey != null && license.ProductOwner != null && Validator.IsValid(license, productName))
            return license;
        }
		  }
		  catch(Exception lex)
		  {
        if (allowExceptions)
          throw new LicenseException(type, instance, 
            String.Format(System.Globalization.CultureInfo.CurrentCulture,
            Strings.MSG_LicenseException, lex.Message));
        else
          return null;
		  }
      
      if (allowExceptions)
        throw new LicenseException(type, instance, 
          Strings.MSG_InvalidLicense);
      else
        return null;
    }
    #endregion

    public static void AddLicense(string productOwner, string userKey, string productName)
    {
      using (RegistryKey prodKey = OpenProductKey(productName, true))
      {
        prodKey.SetValue(OWNER_VALUE_NAME, productOwner);
        prodKey.SetValue(KEY_VALUE_NAME, userKey);
      }
    }

    /// <summary>
    /// Opening writable creates an empty product subkey if none exists; each DeleteValue has its
    /// own try, so a missing Owner value still lets Key be deleted and a repeat call is harmless.
    /// </summary>
    public static void RemoveLicense(string productName)
    {
      using (RegistryKey prodKey = OpenProductKey(productName, true))
      {
        try
        {
          prodKey.DeleteValue(OWNER_VALUE_NAME);
        }
        catch (ArgumentException) { }

        try
        {
          prodKey.DeleteValue(KEY_VALUE_NAME);
        }
        catch (ArgumentException) { }  
      }
    }

    /// <summary>
    /// Returns an open key the caller must dispose; it stays open after hd and lm are disposed. In
    /// read mode a missing vendor or product key ends in HedgehogLicenseException, since
    /// CreateSubKey on the read-only SOFTWARE handle fails.
    /// </summary>
    private static RegistryKey OpenProductKey(string productName, bool writable)
    {
      try
      {
        RegistryKey product;
        
        // open HKLM
        using (RegistryKey lm = Registry.LocalMachine.OpenSubKey(SOFTWARE_KEY_NAME, writable))
        {
          // open existing product
          string keyName = SOLLARO_KEY_NAME;
          if (IntPtr.Size == 8)
          {
            keyName = SOLLARO_KEY_NAME_64;
          }
          RegistryKey hd = lm.OpenSubKey(keyName, writable);
          if (hd == null)
          {
            hd = lm.CreateSubKey(SOLLARO_KEY_NAME);
          }

          // add the new License key
          using(hd)
          {
            RegistryKey result = hd.OpenSubKey(productName, writable);
            if ((result == null) && writable)
            {
              result = hd.CreateSubKey(productName);
            }
            product = result;
          }
        }
        
        if (product != null)
          return product;
        else
          throw new HedgehogLicenseException("Can't find product key");
      }
      catch (Exception ex)
      {
        // This also catches the exception thrown just above, so every failure reaches callers as
        // HedgehogLicenseException with the same message and the cause as inner exception.
        throw new HedgehogLicenseException("Can't find product key", ex);
      }
    }
	}
}
