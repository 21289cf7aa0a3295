/*
 * Maps a version number to that version's field values for one language.
 */
using System.Collections.Generic;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    public class VersionsData : Dictionary<int, FieldsData>
    {
    }
}
