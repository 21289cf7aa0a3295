/*
 * Marks a property as computed from another property, named by string, so managed changes to that
 * source also notify this property; a property can carry several of these to list several sources.
 */
using System;

namespace SollaRo.Controls.Support
{
    [System.AttributeUsage(System.AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public sealed class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(string property)
        {
            Property = property;
        }


        public String Property
        {
            get;
            private set;
        }
    }
}
