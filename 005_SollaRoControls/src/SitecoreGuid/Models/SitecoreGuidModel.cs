/*
 * Holds a GUID and its resolved path as change-notifying values; the GUID starts as Guid.Empty and
 * the path as null until the lookup completes.
 */
using System;
using SollaRo.Controls.Support;

namespace SollaRo.Controls.SitecoreGuid.Models
{
    public class SitecoreGuidModel : AutoBindingObject
    {
        // Constructor
        public SitecoreGuidModel()
        {
        }

        // Public Properties
        public Guid GuidValue
        {
            get { return GetManagedValue<Guid>("GuidValue"); }
            set { SetManagedValue("GuidValue", value); }
        }
        public string SitecorePath
        {
            get { return GetManagedValue<string>("SitecorePath"); }
            set { SetManagedValue("SitecorePath", value); }
        }
    }
}
