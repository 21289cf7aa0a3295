// Stand-in for the Nevron WinForms diagram view: paints the document with GDI+, selects, moves and pans with the mouse and raises node events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Nevron.Collections;
using Nevron.Diagram.WinForm.Commands;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;

namespace Nevron.Diagram.WinForm
{
    public static class NDWFR
    {
        public const string ToolSelector = "Selector";
        public const string ToolMove = "Move";
        public const string ToolPan = "Pan";

        public static readonly ImageList ImageListAction = CreateImageList(20);
        public static readonly ImageList ImageListFormat = CreateImageList(20);
        public static readonly ImageList ImageListHelp = CreateImageList(4);

        // blank 16x16 images in place of the library's icons
        static ImageList CreateImageList(int count)
        {
            var list = new ImageList();
            list.ImageSize = new Size(16, 16);
            for (int i = 0; i < count; i++)
            {
                list.Images.Add(new Bitmap(16, 16));
            }
            return list;
        }
    }

    public class NTool
    {
        internal NTool(string name, bool enabled)
        {
            Name = name;
            Enabled = enabled;
        }

        public string Name { get; private set; }
        public bool Enabled { get; set; }
    }

    public class NMoveTool : NTool
    {
        internal NMoveTool() : base(NDWFR.ToolMove, true)
        {
            AllowDuplication = true;
        }

        /// <summary>
        /// When set, moving a shape with Ctrl held leaves the shape in place and moves a copy; this
        /// stand-in has no shape copies, so it always moves the shape itself.
        /// </summary>
        public bool AllowDuplication { get; set; }
    }

    public class NToolCollection
    {
        readonly List<NTool> tools = new List<NTool>
        {
            new NTool(NDWFR.ToolSelector, true),
            new NMoveTool(),
            new NTool(NDWFR.ToolPan, false)
        };

        public NTool GetToolByName(string name)
        {
            return tools.FirstOrDefault(t => t.Name == name);
        }

        public void EnableTools(params string[] names)
        {
            foreach (var tool in tools.Where(t => names.Contains(t.Name))) tool.Enabled = true;
        }

        public void DisableTools(params string[] names)
        {
            foreach (var tool in tools.Where(t => names.Contains(t.Name))) tool.Enabled = false;
        }
    }

    public class NController
    {
        internal NController()
        {
            Tools = new NToolCollection();
        }

        public NToolCollection Tools { get; private set; }
        public NTool ActiveTool { get; internal set; }
    }

    public class NSelection
    {
        readonly NView view;

        internal NSelection(NView view)
        {
            this.view = view;
            Nodes = new NNodeList();
        }

        public NNodeList Nodes { get; private set; }

        public NNode FirstNode
        {
            get { return Nodes.Count > 0 ? Nodes[0] : null; }
        }

        internal void SingleSelect(NNode node)
        {
            Nodes.Clear();
            Nodes.Add(node);
            view.Invalidate();
        }

        internal void DeselectAll()
        {
            Nodes.Clear();
            view.Invalidate();
        }
    }

    public class NGlobalVisibility
    {
        readonly Control view;
        bool showPorts = true;

        internal NGlobalVisibility(Control view)
        {
            this.view = view;
        }

        public bool ShowPorts
        {
            get { return showPorts; }
            set { showPorts = value; view.Invalidate(); }
        }
    }

    public abstract class NView : ScrollableControl
    {
        protected NView()
        {
            Selection = new NSelection(this);
        }

        public NSelection Selection { get; private set; }
    }

    public class NDrawingView : NView
    {
        NDrawingDocument document;
        NShape moving;
        Point lastMouse;

        public NDrawingView()
        {
            AutoScroll = true;
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
            SetStyle(ControlStyles.Selectable, true);
            GlobalVisibility = new NGlobalVisibility(this);
            Controller = new NController();
        }

        public NBinaryState DesignTimeState { get; set; }
        public NGlobalVisibility GlobalVisibility { get; private set; }
        public NController Controller { get; private set; }
        internal NDiagramCommandBarsManager CommandBarsManager { get; set; }

        public NDrawingDocument Document
        {
            get { return document; }
            set
            {
                if (document != null) document.Views.Remove(this);
                document = value;
                if (document != null) document.Views.Add(this);
                UpdateScrollSize();
                Invalidate();
            }
        }

        internal void UpdateScrollSize()
        {
            if (document == null) return;
            AutoScrollMinSize = Size.Ceiling(document.Bounds.Size);
        }

        IEnumerable<NShape> Shapes
        {
            get { return document == null ? Enumerable.Empty<NShape>() : document.Layers.SelectMany(l => l.Shapes); }
        }

        PointF ToDocument(Point point)
        {
            return new PointF(point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y);
        }

        /// <summary>
        /// The topmost 2D shape under the point, else a connector under it, else null.
        /// </summary>
        internal NShape HitTest(Point point)
        {
            var p = ToDocument(point);
            var shapes = Shapes.Reverse().ToList();
            return shapes.FirstOrDefault(s => s.ShapeType == ShapeType.Shape2D && s.HitTest(p))
                ?? shapes.FirstOrDefault(s => s.ShapeType == ShapeType.Shape1D && s.HitTest(p));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (document == null) return;
            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            var shapes = Shapes.ToList();
            foreach (var shape in shapes.Where(s => s.ShapeType == ShapeType.Shape1D))
            {
                shape.Paint(g, GlobalVisibility.ShowPorts);
            }
            foreach (var shape in shapes.Where(s => s.ShapeType == ShapeType.Shape2D))
            {
                shape.Paint(g, GlobalVisibility.ShowPorts);
            }
            foreach (NShape shape in Selection.Nodes)
            {
                var r = shape.ShapeType == ShapeType.Shape2D ? shape.Bounds : RectangleF.Empty;
                if (r.IsEmpty) continue;
                r.Inflate(3, 3);
                using (var pen = new Pen(Color.DodgerBlue, 1f) { DashStyle = DashStyle.Dot })
                {
                    g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            lastMouse = e.Location;
            if (document == null || e.Button != MouseButtons.Left) return;
            if (Controller.Tools.GetToolByName(NDWFR.ToolPan).Enabled)
            {
                Controller.ActiveTool = Controller.Tools.GetToolByName(NDWFR.ToolPan);
                return;
            }
            if (!Controller.Tools.GetToolByName(NDWFR.ToolSelector).Enabled) return;
            var node = HitTest(e.Location);
            if (node != null)
            {
                Selection.SingleSelect(node);
            }
            else
            {
                Selection.DeselectAll();
            }
            if (node != null && node.ShapeType == ShapeType.Shape2D && Controller.Tools.GetToolByName(NDWFR.ToolMove).Enabled)
            {
                moving = node;
                Controller.ActiveTool = Controller.Tools.GetToolByName(NDWFR.ToolMove);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var dx = e.X - lastMouse.X;
            var dy = e.Y - lastMouse.Y;
            lastMouse = e.Location;
            if (Controller.ActiveTool == null) return;
            if (Controller.ActiveTool.Name == NDWFR.ToolPan)
            {
                AutoScrollPosition = new Point(-AutoScrollPosition.X - dx, -AutoScrollPosition.Y - dy);
            }
            else if (moving != null)
            {
                moving.Bounds = new RectangleF(moving.Bounds.X + dx, moving.Bounds.Y + dy, moving.Bounds.Width, moving.Bounds.Height);
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Controller.ActiveTool = null;
            moving = null;
            if (document == null) return;
            var node = HitTest(e.Location);
            document.EventSinkService.OnNodeMouseUp(new NNodeMouseEventArgs((NNode)node ?? document, e));
            if (e.Button == MouseButtons.Right && CommandBarsManager != null && CommandBarsManager.ContextMenuBuilder != null)
            {
                var menu = CommandBarsManager.ContextMenuBuilder.BuildContextMenu((object)node ?? document);
                if (menu != null && menu.Commands.Count > 0)
                {
                    menu.Show(this, e.Location);
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (document == null) return;
            var node = HitTest(e.Location);
            document.EventSinkService.OnNodeDoubleClick(new NNodeViewEventArgs((NNode)node ?? document, this));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (document == null) return;
            document.EventSinkService.OnNodeKeyDown(new NNodeKeyEventArgs(Selection.FirstNode ?? document, e.KeyCode));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (document == null) return;
            document.EventSinkService.OnNodeKeyUp(new NNodeKeyEventArgs(Selection.FirstNode ?? document, e.KeyCode));
        }
    }

    public class NPanAndZoomControl : Control
    {
        public uint LargeZoomChangeFactor { get; set; }
        public NDrawingView MasterView { get; set; }
    }

    public class NDiagramStatusBar : NStatusBar
    {
        public NDiagramStatusBar()
        {
            MeasurementUnitPanel = new NStatusBarPanel { Name = "MeasurementUnitPanel", Text = "Pixel", AutoSize = StatusBarPanelAutoSize.Contents };
            ControlPanel = new NStatusBarPanel { Name = "ControlPanel", Text = "Ctrl", AutoSize = StatusBarPanelAutoSize.Contents };
            ShiftPanel = new NStatusBarPanel { Name = "ShiftPanel", Text = "Shift", AutoSize = StatusBarPanelAutoSize.Contents };
            Panels.Add(MeasurementUnitPanel);
            Panels.Add(ControlPanel);
            Panels.Add(ShiftPanel);
        }

        public NDrawingView View { get; set; }
        public NStatusBarPanel MeasurementUnitPanel { get; private set; }
        public NStatusBarPanel ControlPanel { get; private set; }
        public NStatusBarPanel ShiftPanel { get; private set; }
    }
}
