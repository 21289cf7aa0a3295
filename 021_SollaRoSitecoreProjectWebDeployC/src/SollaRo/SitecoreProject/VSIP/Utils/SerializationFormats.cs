/*
 * Names the two serialization formats; YML takes value 1 implicitly.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public enum SerializationFormats
    {
        Item = 0,
        YML
    }
}
