// Stand-in for Nevron.GraphicsCore: stroke and fill styles turned into GDI+ pens and brushes.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Nevron.GraphicsCore
{
    public enum LinePattern
    {
        Solid,
        Dash,
        DashDot
    }

    public class NStrokeStyle
    {
        public NStrokeStyle(float width, Color color, LinePattern pattern)
        {
            Width = width;
            Color = color;
            Pattern = pattern;
        }

        public float Width { get; private set; }
        public Color Color { get; private set; }
        public LinePattern Pattern { get; private set; }

        internal Pen CreatePen()
        {
            var pen = new Pen(Color, Width);
            switch (Pattern)
            {
                case LinePattern.Dash: pen.DashStyle = DashStyle.Dash; break;
                case LinePattern.DashDot: pen.DashStyle = DashStyle.DashDot; break;
            }
            return pen;
        }
    }

    public class NColorFillStyle
    {
        public NColorFillStyle(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    public struct NSizeL
    {
        public NSizeL(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
