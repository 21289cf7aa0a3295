using System;
using System.Runtime.Serialization;

namespace SyreVan.Library.LicenseManager
{
  /// <summary>
  /// The exception that is thrown when a license key cannot be found
  /// or is not valid.
  /// </summary>
  [Serializable]
  public class HedgehogLicenseException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="HedgehogLicenseException"/>
    /// class with the specified serialization info and
    /// context.
    /// </summary>
    protected HedgehogLicenseException(SerializationInfo info, StreamingContext ctx)
      : base(info, ctx) { }

    public HedgehogLicenseException() 
      : base() { }

    public HedgehogLicenseException(string message)
      : base(message) { }

    public HedgehogLicenseException(string message, Exception ex)
      : base(message, ex) { }
  }
}
