/*
 * Holds a list of fields with two lookups. Lookup by name matches case-insensitively and returns
 * the field's value, and lookup by ID returns the Field itself. Both scan the list in order and
 * return the first match, or null when nothing matches.
 */
namespace SollaRo.SitecoreCommon.Data.Fields
{
    using System;
    using System.Collections.Generic;

    public class FieldCollection : List<Field>
    {

        public string this[string name]
        {
            get
            {
                foreach (Field f in this)
                {
                    // Comparing lower-cased copies makes "Title" and "title" equal. A null name
                    // argument throws.
                    if (f.Name.ToLower() == name.ToLower())
                    {
                        return f.Value;
                    }
                }
                return null;
            }
        }


        public Field this[Guid id]
        {
            get
            {
                foreach (Field f in this)
                {
                    // Reading f.ID throws for a field without a valid id, so every field scanned
                    // before a match must have one.
                    if (f.ID == id)
                    {
                        return f;
                    }
                }
                return null;
            }

        }
    }
}
