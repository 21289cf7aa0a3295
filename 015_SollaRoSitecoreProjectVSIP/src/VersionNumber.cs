/*
 * Holds a two-part major.minor version built from numbers or text, and orders two versions by
 * major part first, then minor.
 */
namespace SollaRo.SitecoreProject.VSIP
{
    using System;

    /// <summary>
    /// take care of the compare of version number
    /// </summary>
    public class VersionNumber
    {
        public int Major { get; set; }
        public int Minor { get; set; }

        public VersionNumber(int major, int minor)
        {
            this.Major = major;
            this.Minor = minor;
        }

        /// <summary>
        /// Only the first two dot-separated parts are read, so "4.5.1" becomes 4.5; fewer than two
        /// parts or a non-numeric part throws.
        /// </summary>
        public VersionNumber(string number)
        {
            var set = number.Split('.');
            this.Major = int.Parse(set[0]);
            this.Minor = int.Parse(set[1]);
        }

        /// <summary>
        /// Parts compare as integers, not as a decimal fraction: 1.10 &gt; 1.9 is true because
        /// minor 10 exceeds 9, and equal versions make both &gt; and &lt; false.
        /// </summary>
        public static bool operator >(VersionNumber x, VersionNumber y)
        {
            if (x.Major > y.Major)
            {
                return true;
            }

            if (x.Major == y.Major && x.Minor > y.Minor)
            {
                return true;
            }

            return false;
        }

        public static bool operator <(VersionNumber x, VersionNumber y)
        {
            if (x.Major < y.Major)
            {
                return true;
            }

            if (x.Major == y.Major && x.Minor < y.Minor)
            {
                return true;
            }

            return false;
        }
        
        public override string ToString()
        {
            return string.Format("{0}.{1}", this.Major, this.Minor);
        }

        /// <summary>
        /// Two instances are equal when both parts match; since == is not overloaded, == between
        /// two instances still compares references.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            VersionNumber other = obj as VersionNumber;
            if ((object)other == null)
            {
                return false;
            }

            return (this.Major == other.Major) && (this.Minor == other.Minor);
        }

        public bool Equals(VersionNumber other)
        {
            if ((object)other == null)
            {
                return false;
            }

            return (this.Major == other.Major) && (this.Minor == other.Minor);
        }

        public override int GetHashCode()
        {
            return this.Major ^ this.Minor;
        }

        /// <summary>
        /// Wraps the string constructor so malformed or null input yields null instead of an
        /// exception; callers must check the result.
        /// </summary>
        public static VersionNumber Parse(string number)
        {
            VersionNumber version = null;
            try
            {
                version = new VersionNumber(number);
            }
            catch
            { }

            return version;
        }
    }
}
