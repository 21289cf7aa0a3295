// Stands in for the Sitecore API: Sitecore.Data.ID, Version and TemplateIDs.
using System;

namespace Sitecore.Data
{
    public class ID
    {
        private readonly Guid _guid;

        public ID(Guid guid)
        {
            _guid = guid;
        }

        public ID(string id) : this(new Guid(id))
        {
        }

        public static ID Null { get; } = new ID(Guid.Empty);

        public static ID NewID
        {
            get { return new ID(Guid.NewGuid()); }
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        public bool IsNull
        {
            get { return _guid == Guid.Empty; }
        }

        public Guid ToGuid()
        {
            return _guid;
        }

        public static ID Parse(string value)
        {
            return new ID(value);
        }

        public static bool TryParse(string value, out ID result)
        {
            Guid guid;
            if (value != null && Guid.TryParse(value.Trim(), out guid))
            {
                result = new ID(guid);
                return true;
            }
            result = Null;
            return false;
        }

        public static bool IsID(string value)
        {
            Guid guid;
            return value != null && Guid.TryParse(value.Trim(), out guid);
        }

        public override bool Equals(object obj)
        {
            ID other = obj as ID;
            return !ReferenceEquals(other, null) && other._guid == _guid;
        }

        public override int GetHashCode()
        {
            return _guid.GetHashCode();
        }

        public override string ToString()
        {
            return _guid.ToString("B").ToUpperInvariant();
        }

        public static bool operator ==(ID a, ID b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a._guid == b._guid;
        }

        public static bool operator !=(ID a, ID b)
        {
            return !(a == b);
        }
    }

    public class Version
    {
        public Version(int number)
        {
            Number = number;
        }

        public int Number { get; private set; }

        /// <summary>Asks for the newest version of a language.</summary>
        public static Version Latest { get; } = new Version(0);

        public static Version First { get; } = new Version(1);

        public static Version Parse(int number)
        {
            return new Version(number);
        }

        public static Version Parse(string value)
        {
            int number;
            if (string.IsNullOrEmpty(value) || !int.TryParse(value, out number))
            {
                return Latest;
            }
            return new Version(number);
        }

        public override bool Equals(object obj)
        {
            Version other = obj as Version;
            return !ReferenceEquals(other, null) && other.Number == Number;
        }

        public override int GetHashCode()
        {
            return Number;
        }

        public override string ToString()
        {
            return Number.ToString();
        }

        public static bool operator ==(Version a, Version b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.Number == b.Number;
        }

        public static bool operator !=(Version a, Version b)
        {
            return !(a == b);
        }
    }

    public static class TemplateIDs
    {
        public static readonly ID Template = new ID("{AB86861A-6030-46C5-B394-E8F99E8B87DB}");
        public static readonly ID TemplateSection = new ID("{E269FBB5-3750-427A-9149-7AA950B49301}");
        public static readonly ID TemplateField = new ID("{455A3E98-A627-4B40-8035-E683A0331AC7}");
        public static readonly ID StandardTemplate = new ID("{1930BBEB-7805-471A-A3BE-4858AC7CF696}");
        public static readonly ID Folder = new ID("{A87A00B1-E6DB-45AB-8B54-636FEC3B5523}");
    }

    public static class FieldIDs
    {
        public static readonly ID Revision = new ID("{8CDC337E-A112-42FB-BBB4-4143751E123F}");
        public static readonly ID Updated = new ID("{D9CF14B1-FA16-4BA6-9288-E8A174D4D522}");
        public static readonly ID UpdatedBy = new ID("{BADD9CF9-53E0-4D0C-BCC0-2D784C282F6A}");
        public static readonly ID Created = new ID("{25BED78C-4957-4165-998A-CA1B52F67497}");
        public static readonly ID Sortorder = new ID("{BA3F86A2-4A1C-4D78-B63D-91C2779C1B5E}");
        public static readonly ID Icon = new ID("{06D5295C-ED2F-4A54-9BF2-26228D113318}");
        public static readonly ID DisplayName = new ID("{B5E02AD9-D56F-4C41-A065-A133DB87BDEB}");
        public static readonly ID BaseTemplate = new ID("{12C33F3F-86C5-43A5-AEB4-5598CEC45116}");
        public static readonly ID StandardValues = new ID("{F7D48A55-2158-4F02-9356-756654404F73}");
        public static readonly ID Source = new ID("{1B86697D-60CA-4D80-83FB-7555A2E6CE1C}");
        public static readonly ID Style = new ID("{A791F095-2521-4B4D-BEF9-21DDA221F608}");
    }

    public static class TemplateFieldIDs
    {
        public static readonly ID Type = new ID("{AB162CC0-DC80-4ABF-8871-998EE5D7BA32}");
        public static readonly ID Shared = new ID("{BE351A73-FCB0-4213-93FA-C302D8AB4F51}");
        public static readonly ID Unversioned = new ID("{39847666-389D-409B-95BD-F2016F11EED5}");
        public static readonly ID Source = new ID("{1EB8AE32-E190-44A6-968D-ED904C794EBF}");
        public static readonly ID Blob = new ID("{FF8A2D01-8A77-4F1B-A966-65806993CD31}");
    }

    public static class ItemIDs
    {
        public static readonly ID RootID = new ID("{11111111-1111-1111-1111-111111111111}");
    }
}
