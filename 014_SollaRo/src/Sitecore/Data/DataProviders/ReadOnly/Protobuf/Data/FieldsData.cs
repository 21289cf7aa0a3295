/*
 * Maps field IDs to field values for one language version.
 */
using System;
using System.Collections.Generic;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    public class FieldsData : Dictionary<Guid, string>
    {
    }
}
