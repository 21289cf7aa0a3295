/*
 * Turns an item id into the item's content path for display; null when the id is unknown.
 */
using System;

namespace SollaRo.Controls.FieldEditor.Contracts
{
    public interface IGuidResolver
    {
        string GetGuidPath(Guid guid);
    }
}
