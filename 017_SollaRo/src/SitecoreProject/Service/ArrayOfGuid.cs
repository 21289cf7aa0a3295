using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// A list of item IDs
    /// </summary>
    public class ArrayOfGuid : List<Guid>
    {
    }
}
