/*
 * Describes one section's fields as serializable name and type pairs, where two pairs are equal
 * when both strings match exactly.
 */
using System;

namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// A list of field names and types for a given section
    /// </summary>
    [Serializable]
    public class SitecoreFieldList
    {
        public string SectionName { get; set; }
        public FieldAndType[] FieldsInSection { get; set; }

        [Serializable]
        public class FieldAndType : IEquatable<FieldAndType>
        {
            internal string FieldIdentifier;
            internal string TypeIdentifier;

            public string FieldName
            {
                get { return FieldIdentifier; }
                set { FieldIdentifier = value; }
            }

            public string TypeName
            {
                get { return TypeIdentifier; }
                set { TypeIdentifier = value; }
            }

            /// <summary>
            /// Comparison is ordinal and case-sensitive, so Title and title differ; a null argument
            /// or one that is not a FieldAndType gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                var fieldAndType = obj as FieldAndType;
                return fieldAndType != null && (this.FieldName == fieldAndType.FieldName && this.TypeName == fieldAndType.TypeName);
            }

            /// <summary>
            /// Both names must be non-null here, as GetHashCode is called on each; with XOR, a pair
            /// and its swap, such as (Title, Text) and (Text, Title), share a hash, but Equals
            /// still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                return this.FieldName.GetHashCode() ^ this.TypeName.GetHashCode();
            }

            public bool Equals(FieldAndType other)
            {
                return other != null && (this.FieldName == other.FieldName && this.TypeName == other.TypeName);
            }
        }
    }
}
