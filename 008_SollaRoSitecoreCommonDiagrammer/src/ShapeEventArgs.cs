/*
 * Event payload pairing a template with diagram data; only this assembly sets them.
 */
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreCommon.Diagrammer
{
    public class ShapeEventArgs
    {
        public TemplateItem Template { get; internal set; }

        public object DiagramData { get; internal set; }
    }
}
