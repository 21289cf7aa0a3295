/*
 * Per-shape tag that links a diagram shape to its template and tracks its selection state.
 */
using System;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreCommon.Diagrammer
{
    [Serializable]
    internal class ShapeTag : ICloneable
    {
        public TemplateItem DataSource;

        public ShapeTag()
        {
            this.State = ShapeSelectedState.Default;
        }
        public ShapeTag(TemplateItem item)
        {
            this.DataSource = item;
            this.State = ShapeSelectedState.Default;
        }

        public ShapeSelectedState State { get; set; }

        /// <summary>
        /// The clone shares the same TemplateItem reference, but its State is reset to Default
        /// rather than copied.
        /// </summary>
        public object Clone()
        {
            ShapeTag clone = new ShapeTag();
            clone.DataSource = this.DataSource;
            return clone;
        }
    }
}
