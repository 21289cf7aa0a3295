/*
 * Declares four internal state values; Default is zero, so unset fields hold Default.
 */
namespace SollaRo.SitecoreCommon.Diagrammer
{
    internal enum ShapeSelectedState
    {
        Default,
        Selected,
        Base,
        Derived
    }
}
