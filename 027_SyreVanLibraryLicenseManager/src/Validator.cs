using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;

namespace SyreVan.Library.LicenseManager
{
  /// <summary>
  /// This class encapsulates the logic used to validate 
  /// runtime license keys.
  /// </summary>
  public static class Validator
  {
    // This is the translation string used to generate product keys.
    // the ordering of characters was done purposely as well as the specific
    // in our MAGIC XOR masks and initial key hash algorithm
    private static string _xlat = "abc1pqrstdefnm09z76ghxjkly5432uv";

    //const values to be used for key challenge
    private const int MAGIC_1 = 0x2E7DBEA4;	//779992740 dec
    private const int MAGIC_2 = 0x76543218;	//1,985,229,336 dec

    /// <summary>
    /// Validates a <c>License</c> against a given product key.
    /// </summary>
    /// <param name="lic"></param>
    /// <param name="product"></param>
    /// <returns></returns>
    /// <remarks>
    /// Given an initial license and and product name we concat for an initial hash
    /// and compute it using MD5.  The hash is folded into a checksum starting from
    /// MAGIC_1 and xor'ed with the two halves of the 14 character user key; the
    /// result must match MAGIC_2.
    /// </remarks>
    public static bool IsValid(SyreVanLicense lic, string product)
		{
      if (lic == null || product == null)
        throw new ArgumentNullException(Strings.MSG_LicenseObjectNull);

      // create an intial string for hashing
			string key = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}|{1}*", 
        lic.ProductOwner.ToLower(System.Globalization.CultureInfo.CurrentCulture).Replace(" ", ""), product);

			//  Compute an initial hash key to work with
      using (MD5 CryptoProvider = new MD5CryptoServiceProvider())
      {
        Int32 checksum = BytesToKey(CryptoProvider.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key)));

        // convert and split the user key into parts
        KeyInfo keyInfo = GetUserKey(lic.LicenseKey);
				int compKeyDen = keyInfo.FirstHalf ^ keyInfo.SecondHalf;

        // determine if it is a date key
        if (keyInfo.IsDateKey)
        {
          lic.Trial = true;
          TimeSpan span = new TimeSpan(0, keyInfo.FirstHalf, 0);
          DateTime expires = DateTime.Parse("1/1/2000").Add(span);
          lic.TrialExpires = expires;
          if (DateTime.Now.CompareTo(expires) > 0)
          {
            throw new HedgehogLicenseException(Strings.MSG_ExpiredLicenseKey);
          }
        }
        else
        {
          lic.Trial = false;
        }

        return (checksum ^ compKeyDen) == MAGIC_2;
      }
		}

    /// <summary>
    /// Obtains two Int32 parts from a user key.
    /// </summary>
    /// <param name="userKey"></param>
    /// <returns></returns>
    /// <remarks>
    /// Given a key of 14 chars (dashes and spaces removed) we convert each
    /// char using a translation string (_xlat) into a 5 bit value.
    /// 
    /// At this point we convert into a resulting key of two Int32 values which
    /// will later be used to determine validity (FirstHalf / SecondHalf)
    /// </remarks>
    private static KeyInfo GetUserKey(string userKey)
    {
      if (userKey == null)
        throw new HedgehogLicenseException("Invalid User Key");

      userKey = userKey.ToLower(System.Globalization.CultureInfo.CurrentCulture).Replace("-"," ").Replace(" ", "");
      // verify the length is correct
      if (userKey.Length != 14)
        throw new HedgehogLicenseException(Strings.MSG_InvalidUserKey);

      byte[] chars = new byte[14];
      Int32 i = 0;

      // convert the key into a collection of int's
      // based on our translation table.
      foreach (char tk in userKey.ToCharArray())
      {
        Int32 pos = _xlat.IndexOf(tk);  // is there an associated char in the translation table
        if (pos == -1)				// nope, invalid key
          throw new HedgehogLicenseException(Strings.MSG_InvalidUserKey);

        chars[i++] = (byte)pos;
      }

      // create/determine initial key values
      KeyInfo info = new KeyInfo();

      if ((chars[0] & 0x10) == 0x10)
      {
        info.IsDateKey = true;
      }

      int keyLo = 0, keyHi = 0;
      const System.Int32 loopCount = 7;

      for (Int32 ii = 0; ii != loopCount; ii++)
      {
        keyLo <<= 5;
        keyHi <<= 5;
        keyLo |= chars[(ii * 2)];
        keyHi |= chars[(ii * 2) + 1];
      }

      info.FirstHalf = keyLo;
      info.SecondHalf = keyHi;

      return info;
    }

    public static Int32 BytesToKey(byte[] hashValue)
    {
      Int32 ChkSum = MAGIC_1;
      
      for (Int32 ii = 0; ii != (hashValue.Length - 4); ii++)
      {
        ChkSum ^= hashValue[ii] | (hashValue[ii+1] << 8) | (hashValue[ii+2] << 16) | (hashValue[ii+3] << 24);
      }
      return ChkSum;
    }

    internal struct KeyInfo
    {
      public Int32 FirstHalf;
      public Int32 SecondHalf;
      public bool IsDateKey;
    }
  }
}
