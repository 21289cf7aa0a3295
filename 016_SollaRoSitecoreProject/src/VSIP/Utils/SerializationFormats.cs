/*
 * Enumerates the two serialization formats, Item and YML, as values.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public enum SerializationFormats
    {
        Item,

        YML,
    }
}
