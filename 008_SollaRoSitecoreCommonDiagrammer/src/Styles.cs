/*
 * Shared stroke and arrowhead styles for diagram shapes and connectors: solid black by default,
 * thicker dashed black for selected shapes, blue dash-dot for base templates and green dash-dot
 * for derived ones.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace SollaRo.SitecoreCommon.Diagrammer
{
    internal static class Styles
    {
        /// <summary>
        /// These fields aren't readonly, so reassigning one affects every later reader.
        /// </summary>
        internal static NStrokeStyle ShapeDefaultStrokeStyle = new NStrokeStyle(1f, Color.Black, LinePattern.Solid);
        internal static NStrokeStyle ShapeSelectedStrokeStyle = new NStrokeStyle(2f, Color.Black, LinePattern.Dash);
        internal static NStrokeStyle ShapeBaseStrokeStyle = new NStrokeStyle(1f, Color.Blue, LinePattern.DashDot);
        internal static NStrokeStyle ShapeDerivedStrokeStyle = new NStrokeStyle(1f, Color.Green, LinePattern.DashDot);

        internal static NStrokeStyle EdgeDefaultLineStyle = new NStrokeStyle(1f, Color.Black, LinePattern.Solid);
        internal static NStrokeStyle EdgeBaseLineStyle = new NStrokeStyle(1f, Color.Blue, LinePattern.DashDot);
        internal static NStrokeStyle EdgeDerivedLineStyle = new NStrokeStyle(1f, Color.Green, LinePattern.DashDot);

        /// <summary>
        /// Both arrowheads are 8x8 with a white fill and use EdgeDefaultLineStyle as their outline,
        /// so they stay solid black whatever the edge style is; the end is a diamond and the start
        /// an arrow.
        /// </summary>
        internal static NArrowheadStyle ConnectorEndStyle = new NArrowheadStyle(ArrowheadShape.Diamond,
            string.Empty, new NSizeL(8, 8), new NColorFillStyle(Color.White), EdgeDefaultLineStyle);
        internal static NArrowheadStyle ConnectorStartStyle = new NArrowheadStyle(ArrowheadShape.Arrow,
            string.Empty, new NSizeL(8, 8), new NColorFillStyle(Color.White), EdgeDefaultLineStyle);
    }
}
