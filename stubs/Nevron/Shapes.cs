// Stand-in for the Nevron shapes: UML boxes listing members and routable connectors, painted with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Nevron.Diagram.Shapes;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    public enum ShapeType
    {
        Shape1D,
        Shape2D
    }

    [Flags]
    public enum AbilitiesMask
    {
        MoveReparent = 1,
        Edit = 2,
        Drag = 4,
        Drop = 8,
        ToolContextMenu = 16,
        TransformRotate90 = 32,
        TransformMirrorVertical = 64,
        TransformMirrorHorizontal = 128,
        AllAbilities = 255
    }

    public class NAbilities
    {
        public NAbilities(AbilitiesMask mask)
        {
            Mask = mask;
        }

        public AbilitiesMask Mask { get; private set; }

        public void Difference(AbilitiesMask mask)
        {
            Mask &= ~mask;
        }
    }

    public enum ArrowheadShape
    {
        Arrow,
        Diamond
    }

    public class NArrowheadStyle
    {
        public NArrowheadStyle(ArrowheadShape shape, string customShapeName, NSizeL size, NColorFillStyle fillStyle, NStrokeStyle strokeStyle)
        {
            Shape = shape;
            Size = size;
            FillStyle = fillStyle;
            StrokeStyle = strokeStyle;
        }

        public ArrowheadShape Shape { get; private set; }
        public NSizeL Size { get; private set; }
        public NColorFillStyle FillStyle { get; private set; }
        public NStrokeStyle StrokeStyle { get; private set; }

        internal void Paint(Graphics g, PointF tip, PointF from)
        {
            var dx = tip.X - from.X;
            var dy = tip.Y - from.Y;
            var length = (float)Math.Sqrt(dx * dx + dy * dy);
            if (length < 0.01f) return;
            dx /= length;
            dy /= length;
            // unit vector pointing back along the line and its normal
            var bx = -dx;
            var by = -dy;
            var half = Size.Height / 2f;
            PointF[] points;
            if (Shape == ArrowheadShape.Diamond)
            {
                points = new[]
                {
                    tip,
                    new PointF(tip.X + bx * Size.Width / 2 - by * half, tip.Y + by * Size.Width / 2 + bx * half),
                    new PointF(tip.X + bx * Size.Width, tip.Y + by * Size.Width),
                    new PointF(tip.X + bx * Size.Width / 2 + by * half, tip.Y + by * Size.Width / 2 - bx * half)
                };
            }
            else
            {
                points = new[]
                {
                    tip,
                    new PointF(tip.X + bx * Size.Width - by * half, tip.Y + by * Size.Width + bx * half),
                    new PointF(tip.X + bx * Size.Width + by * half, tip.Y + by * Size.Width - bx * half)
                };
            }
            using (var brush = new SolidBrush(FillStyle != null ? FillStyle.Color : Color.White))
            using (var pen = StrokeStyle != null ? StrokeStyle.CreatePen() : new Pen(Color.Black))
            {
                g.FillPolygon(brush, points);
                g.DrawPolygon(pen, points);
            }
        }
    }

    public class NStyle
    {
        public NStrokeStyle StrokeStyle { get; set; }
        internal NArrowheadStyle StartArrowheadStyle { get; set; }
        internal NArrowheadStyle EndArrowheadStyle { get; set; }

        public static void SetStartArrowheadStyle(NShape node, NArrowheadStyle style)
        {
            node.Style.StartArrowheadStyle = style;
        }

        public static void SetEndArrowheadStyle(NShape node, NArrowheadStyle style)
        {
            node.Style.EndArrowheadStyle = style;
        }
    }

    public abstract class NShape : NNode
    {
        NStyle style;
        internal readonly List<NRoutableConnector> Connectors = new List<NRoutableConnector>();

        public abstract ShapeType ShapeType { get; }
        public string Text { get; set; }
        public NAbilities Protection { get; set; }
        public RectangleF Bounds { get; set; }
        internal NLayer Layer { get; set; }

        public NStyle Style
        {
            get { return style ?? (style = new NStyle()); }
        }

        public NDrawingDocument Document
        {
            get { return Layer != null ? Layer.Document : null; }
        }

        internal Pen CreatePen()
        {
            return Style.StrokeStyle != null ? Style.StrokeStyle.CreatePen() : new Pen(Color.Black, 1f);
        }

        internal abstract void Paint(Graphics g, bool showPorts);
        internal abstract bool HitTest(PointF point);
    }

    public enum MemberVisibility
    {
        Public
    }

    public enum MemberFormatStyle
    {
        DisplayBothIconAndDisplayName
    }

    public class NUmlProperty : NNode
    {
        public NUmlProperty(MemberVisibility visibility, string type, string name, bool isStatic, bool isAbstract)
        {
            Visibility = visibility;
            Type = type;
            Name = name;
            IsStatic = isStatic;
            IsAbstract = isAbstract;
        }

        public MemberVisibility Visibility { get; private set; }
        public string Type { get; private set; }
        public bool IsStatic { get; private set; }
        public bool IsAbstract { get; private set; }

        internal string DisplayName
        {
            get { return string.IsNullOrEmpty(Type) ? Name : Name + " : " + Type; }
        }
    }

    public class NUmlShape : NShape
    {
        const float Padding = 6f;
        const float IconSize = 8f;
        static readonly Font TitleFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        static readonly Font MemberFont = SystemFonts.DefaultFont;
        static readonly Font CaptionFont = new Font(SystemFonts.DefaultFont.FontFamily, SystemFonts.DefaultFont.Size - 1f, FontStyle.Italic);
        int updateCount;

        public NUmlShape()
        {
            AutoGenerateUniqueNames = true;
            Properties = new NUmlPropertyCollection(this);
            Bounds = new RectangleF(0, 0, 100, 40);
        }

        public override ShapeType ShapeType { get { return ShapeType.Shape2D; } }
        public bool AutoGenerateUniqueNames { get; set; }
        public MemberFormatStyle MemberFormatStyle { get; set; }
        public NUmlPropertyCollection Properties { get; private set; }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0) updateCount--;
            if (updateCount == 0)
            {
                Measure();
                if (Document != null) Document.SmartRefreshAllViews();
            }
        }

        float IconWidth { get { return IconSize + 4; } }

        void Measure()
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
            {
                var title = g.MeasureString(Text ?? Name ?? "", TitleFont);
                var width = title.Width;
                var height = title.Height + 2 * Padding;
                if (Properties.Count > 0 || !string.IsNullOrEmpty(Properties.Name))
                {
                    var caption = g.MeasureString(Properties.Name ?? "", CaptionFont);
                    width = Math.Max(width, caption.Width);
                    height += caption.Height + Padding;
                }
                foreach (var property in Properties)
                {
                    var size = g.MeasureString(property.DisplayName, MemberFont);
                    width = Math.Max(width, size.Width + IconWidth);
                    height += size.Height;
                }
                Bounds = new RectangleF(Bounds.Location, new SizeF((float)Math.Ceiling(width + 2 * Padding), (float)Math.Ceiling(height)));
            }
        }

        internal override void Paint(Graphics g, bool showPorts)
        {
            var r = Bounds;
            using (var pen = CreatePen())
            {
                g.FillRectangle(Brushes.White, r);
                var title = g.MeasureString(Text ?? Name ?? "", TitleFont);
                var titleHeight = title.Height + 2 * Padding;
                using (var header = new SolidBrush(Color.FromArgb(230, 236, 248)))
                {
                    g.FillRectangle(header, r.X, r.Y, r.Width, titleHeight);
                }
                g.DrawString(Text ?? Name ?? "", TitleFont, Brushes.Black, r.X + (r.Width - title.Width) / 2, r.Y + Padding);
                var y = r.Y + titleHeight;
                if (Properties.Count > 0 || !string.IsNullOrEmpty(Properties.Name))
                {
                    g.DrawLine(pen, r.X, y, r.Right, y);
                    y += Padding / 2;
                    g.DrawString(Properties.Name ?? "", CaptionFont, Brushes.DimGray, r.X + Padding, y);
                    y += g.MeasureString(Properties.Name ?? "", CaptionFont).Height + Padding / 2;
                }
                foreach (var property in Properties)
                {
                    var height = g.MeasureString(property.DisplayName, MemberFont).Height;
                    g.FillRectangle(Brushes.SeaGreen, r.X + Padding, y + (height - IconSize) / 2, IconSize, IconSize);
                    g.DrawString(property.DisplayName, MemberFont, Brushes.Black, r.X + Padding + IconWidth, y);
                    y += height;
                }
                g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
            }
            if (showPorts)
            {
                var center = new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
                foreach (var port in new[] { new PointF(center.X, r.Top), new PointF(center.X, r.Bottom), new PointF(r.Left, center.Y), new PointF(r.Right, center.Y) })
                {
                    g.DrawLine(Pens.Blue, port.X - 3, port.Y - 3, port.X + 3, port.Y + 3);
                    g.DrawLine(Pens.Blue, port.X - 3, port.Y + 3, port.X + 3, port.Y - 3);
                }
            }
        }

        internal override bool HitTest(PointF point)
        {
            return Bounds.Contains(point);
        }
    }

    public enum RoutableConnectorType
    {
        DynamicCurve
    }

    public class NRoutableConnector : NShape
    {
        NShape fromShape;
        NShape toShape;

        public NRoutableConnector(RoutableConnectorType connectorType)
        {
            ConnectorType = connectorType;
        }

        public RoutableConnectorType ConnectorType { get; private set; }
        public override ShapeType ShapeType { get { return ShapeType.Shape1D; } }

        public NShape FromShape
        {
            get { return fromShape; }
            set { Attach(ref fromShape, value); }
        }

        public NShape ToShape
        {
            get { return toShape; }
            set { Attach(ref toShape, value); }
        }

        void Attach(ref NShape end, NShape shape)
        {
            if (end != null) end.Connectors.Remove(this);
            end = shape;
            if (end != null) end.Connectors.Add(this);
            if (Document != null) Document.SmartRefreshAllViews();
        }

        static PointF Center(RectangleF r)
        {
            return new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        // the point where the line from the centre of r towards target leaves r
        static PointF Clip(RectangleF r, PointF target)
        {
            var c = Center(r);
            var dx = target.X - c.X;
            var dy = target.Y - c.Y;
            if (Math.Abs(dx) < 0.01f && Math.Abs(dy) < 0.01f) return c;
            var tx = Math.Abs(dx) < 0.01f ? float.MaxValue : (r.Width / 2) / Math.Abs(dx);
            var ty = Math.Abs(dy) < 0.01f ? float.MaxValue : (r.Height / 2) / Math.Abs(dy);
            var t = Math.Min(tx, ty);
            return new PointF(c.X + dx * t, c.Y + dy * t);
        }

        // start, two control points and end of the connector
        internal PointF[] GetPoints()
        {
            if (fromShape == null || toShape == null) return null;
            var start = Clip(fromShape.Bounds, Center(toShape.Bounds));
            var end = Clip(toShape.Bounds, Center(fromShape.Bounds));
            if (Math.Abs(end.Y - start.Y) < 1f)
            {
                return new[] { start, start, end, end };
            }
            var half = (end.Y - start.Y) / 2;
            return new[] { start, new PointF(start.X, start.Y + half), new PointF(end.X, end.Y - half), end };
        }

        static PointF Direction(PointF[] p, bool atEnd)
        {
            // the neighbouring control point, or the other end when the control point coincides
            if (atEnd) return p[2] != p[3] ? p[2] : p[0];
            return p[1] != p[0] ? p[1] : p[3];
        }

        internal override void Paint(Graphics g, bool showPorts)
        {
            var p = GetPoints();
            if (p == null) return;
            using (var pen = CreatePen())
            {
                g.DrawBezier(pen, p[0], p[1], p[2], p[3]);
            }
            if (Style.StartArrowheadStyle != null) Style.StartArrowheadStyle.Paint(g, p[0], Direction(p, false));
            if (Style.EndArrowheadStyle != null) Style.EndArrowheadStyle.Paint(g, p[3], Direction(p, true));
        }

        internal override bool HitTest(PointF point)
        {
            var p = GetPoints();
            if (p == null) return false;
            using (var path = new GraphicsPath())
            using (var pen = new Pen(Color.Black, 8f))
            {
                path.AddBezier(p[0], p[1], p[2], p[3]);
                return path.IsOutlineVisible(point, pen);
            }
        }
    }
}

namespace Nevron.Diagram.Shapes
{
    public class NUmlPropertyCollection : IEnumerable<NUmlProperty>
    {
        readonly NUmlShape owner;
        readonly List<NUmlProperty> properties = new List<NUmlProperty>();

        internal NUmlPropertyCollection(NUmlShape owner)
        {
            this.owner = owner;
        }

        public string Name { get; set; }

        public int Count { get { return properties.Count; } }

        public void AddChild(NUmlProperty property)
        {
            if (owner.AutoGenerateUniqueNames)
            {
                var name = property.Name;
                for (int i = 2; properties.Any(p => p.Name == property.Name); i++)
                {
                    property.Name = name + i;
                }
            }
            properties.Add(property);
        }

        public IEnumerator<NUmlProperty> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
