using System;
using System.ComponentModel;

namespace SyreVan.Library.LicenseManager
{
	/// <summary>
	/// <c>License</c> subclass that stores the license key and owner (key holder)
	/// members
	/// </summary>
	public class SyreVanLicense : License
	{
    // members
    private string _userKey;
    private string _productOwner;

		/// <summary>
		/// Retrieves the user key
		/// </summary>
		public override string LicenseKey
		{
			get { return _userKey;	}
		}
		/// <summary>
		/// Retrieves product ownership
		/// </summary>
		public string ProductOwner
		{
			get { return _productOwner;	}
		}
    /// <summary>
    /// Indicates a trial date or not.
    /// </summary>
    public bool Trial { get; set; }
    /// <summary>
    /// Expiration date for a trial key
    /// </summary>
    public DateTime TrialExpires { get; set; }

    public sealed override void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

		/// <summary>
		/// Creates a <c>License</c> type using a product Owner and user key.
		/// </summary>
		/// <param name="productOwner"></param>
		/// <param name="userKey"></param>
		/// <remarks>
    /// This construct could possibly be changed to internal but setting it to public just 
    /// in case for now.
		/// </remarks>
		public SyreVanLicense(string productOwner, string userKey)
		{
      // store key and product
      _userKey = userKey;
      _productOwner = productOwner;
		}

	}
}
