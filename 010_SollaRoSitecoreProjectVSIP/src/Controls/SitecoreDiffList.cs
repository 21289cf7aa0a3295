using System;
using System.Drawing;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// Owner-drawn list of field differences between the project's item (left) and Sitecore's (right).
    /// Rows that differ are highlighted; with merge controls shown, each differing row carries a merge
    /// button that raises the field's OnMergeClick, and the row's Merge state draws an arrow.
    /// </summary>
    public class SitecoreDiffList : ListBox
    {
        public enum MergeState
        {
            None,
            ToSitecore,
            ToTDS
        }

        public class SitecoreDiffField
        {
            public int Indent { get; set; }
            public string Label { get; set; }
            public string Language { get; set; }
            public int? Version { get; set; }
            public Guid Id { get; set; }
            public string LeftValue { get; set; }
            public string RightValue { get; set; }
            public bool Special { get; set; }
            public MergeState Merge { get; set; }
            internal IDiffListItemPair Item { get; set; }

            public event EventHandler OnMergeClick;

            public bool IsDifferent
            {
                get { return !Special && (LeftValue ?? string.Empty) != (RightValue ?? string.Empty); }
            }

            internal void RaiseMergeClick()
            {
                var handler = OnMergeClick;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            public override string ToString()
            {
                return Label;
            }
        }

        private const int MergeButtonWidth = 16;
        private int _hoverIndex = -1;

        public SitecoreDiffList()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            ShowMergeControls = true;
        }

        public bool ShowMergeControls { get; set; }

        public void AddDiffItem(SitecoreDiffField field)
        {
            Items.Add(field);
        }

        public void ResetMouseHover()
        {
            if (_hoverIndex != -1)
            {
                _hoverIndex = -1;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = IndexFromPoint(e.Location);
            if (index != _hoverIndex)
            {
                _hoverIndex = index;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            ResetMouseHover();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!ShowMergeControls)
            {
                return;
            }
            int index = IndexFromPoint(e.Location);
            if (index < 0 || index >= Items.Count)
            {
                return;
            }
            var field = Items[index] as SitecoreDiffField;
            if (field != null && field.IsDifferent && e.X >= ClientSize.Width - MergeButtonWidth)
            {
                field.RaiseMergeClick();
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                return;
            }
            var field = Items[e.Index] as SitecoreDiffField;
            if (field == null)
            {
                base.OnDrawItem(e);
                return;
            }

            Color back = field.Special ? SystemColors.ControlLight : (field.IsDifferent ? Color.MistyRose : BackColor);
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                back = SystemColors.Highlight;
            }
            else if (e.Index == _hoverIndex)
            {
                back = ControlPaint.Light(back);
            }

            using (var backBrush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(backBrush, e.Bounds);
            }

            int mergeWidth = ShowMergeControls ? MergeButtonWidth : 0;
            int indent = field.Indent * 8;
            int width = e.Bounds.Width - mergeWidth;
            int labelWidth = width / 4;
            int valueWidth = (width - labelWidth) / 2;
            var textColor = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? SystemColors.HighlightText : ForeColor;
            var font = field.Special ? new Font(Font, FontStyle.Bold) : Font;
            try
            {
                var flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
                TextRenderer.DrawText(e.Graphics, field.Label, font, new Rectangle(e.Bounds.X + indent, e.Bounds.Y, labelWidth - indent, e.Bounds.Height), textColor, flags);
                if (!field.Special)
                {
                    TextRenderer.DrawText(e.Graphics, field.LeftValue, font, new Rectangle(e.Bounds.X + labelWidth, e.Bounds.Y, valueWidth, e.Bounds.Height), textColor, flags);
                    TextRenderer.DrawText(e.Graphics, field.RightValue, font, new Rectangle(e.Bounds.X + labelWidth + valueWidth, e.Bounds.Y, valueWidth, e.Bounds.Height), textColor, flags);
                }
                if (mergeWidth > 0 && field.IsDifferent)
                {
                    string arrow = field.Merge == MergeState.ToSitecore ? "\u2192" : (field.Merge == MergeState.ToTDS ? "\u2190" : "\u2194");
                    TextRenderer.DrawText(e.Graphics, arrow, font, new Rectangle(e.Bounds.Right - mergeWidth, e.Bounds.Y, mergeWidth, e.Bounds.Height), textColor, flags | TextFormatFlags.HorizontalCenter);
                }
            }
            finally
            {
                if (!ReferenceEquals(font, Font))
                {
                    font.Dispose();
                }
            }
            e.DrawFocusRectangle();
        }
    }
}
