// Stand-in for the Nevron drawing document: layers of shapes, update batching, node events and views to refresh.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.Collections;
using Nevron.Diagram.Filters;
using Nevron.Diagram.WinForm;
using Nevron.Dom;

namespace Nevron.Diagram
{
    [Serializable]
    public class NBinaryState
    {
    }

    public class NDrawingDocument : NNode
    {
        int initCount;
        int updateCount;
        internal readonly List<NDrawingView> Views = new List<NDrawingView>();

        public NDrawingDocument()
        {
            Layers = new NLayerCollection(this);
            EventSinkService = new NEventSinkService();
            var layer = new NLayer();
            Layers.AddChild(layer);
            ActiveLayerUniqueId = layer.UniqueId;
        }

        public NBinaryState DesignTimeState { get; set; }
        public NLayerCollection Layers { get; private set; }
        public Guid ActiveLayerUniqueId { get; set; }
        public NEventSinkService EventSinkService { get; private set; }
        internal RectangleF Bounds { get; private set; }

        public NLayer ActiveLayer
        {
            get { return Layers.FirstOrDefault(l => l.UniqueId == ActiveLayerUniqueId); }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            SmartRefreshAllViews();
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0) updateCount--;
            SmartRefreshAllViews();
        }

        public void SmartRefreshAllViews()
        {
            if (initCount > 0 || updateCount > 0) return;
            foreach (var view in Views)
            {
                view.Invalidate();
            }
        }

        public void SizeToContent()
        {
            var shapes = Layers.SelectMany(l => l.Shapes).Where(s => s.ShapeType == ShapeType.Shape2D).ToList();
            var bounds = shapes.Count == 0 ? RectangleF.Empty : shapes.Select(s => s.Bounds).Aggregate(RectangleF.Union);
            Bounds = new RectangleF(0, 0, bounds.Right + 20, bounds.Bottom + 20);
            foreach (var view in Views)
            {
                view.UpdateScrollSize();
            }
            SmartRefreshAllViews();
        }
    }

    public class NLayerCollection : List<NLayer>
    {
        readonly NDrawingDocument document;

        internal NLayerCollection(NDrawingDocument document)
        {
            this.document = document;
        }

        public void AddChild(NLayer layer)
        {
            layer.Document = document;
            Add(layer);
        }
    }

    public class NLayer : NNode
    {
        readonly List<NShape> shapes = new List<NShape>();

        public NLayer()
        {
            AutoGenerateUniqueNames = true;
        }

        public bool AutoGenerateUniqueNames { get; set; }
        internal NDrawingDocument Document { get; set; }
        internal IEnumerable<NShape> Shapes { get { return shapes; } }

        public void AddChild(NShape shape)
        {
            if (AutoGenerateUniqueNames)
            {
                var name = string.IsNullOrEmpty(shape.Name) ? shape.GetType().Name.Substring(1) : shape.Name;
                var candidate = name;
                for (int i = 2; shapes.Any(s => s.Name == candidate); i++)
                {
                    candidate = name + i;
                }
                shape.Name = candidate;
            }
            shape.Layer = this;
            shapes.Add(shape);
            if (Document != null) Document.SmartRefreshAllViews();
        }

        public void RemoveAllChildren()
        {
            foreach (var shape in shapes.ToArray())
            {
                shapes.Remove(shape);
                shape.Layer = null;
                var connector = shape as NRoutableConnector;
                if (connector != null && Document != null)
                {
                    foreach (var end in new[] { connector.FromShape, connector.ToShape }.Where(e => e != null))
                    {
                        Document.EventSinkService.OnDisconnected(new NConnectionEventArgs(connector.UniqueId, end.UniqueId, Document));
                    }
                }
                if (Document != null) Document.EventSinkService.OnNodeRemoved(new NChildNodeEventArgs(this, shape));
            }
            foreach (var view in Document != null ? Document.Views : new List<NDrawingView>())
            {
                view.Selection.DeselectAll();
            }
            if (Document != null) Document.SmartRefreshAllViews();
        }

        public NNodeList Children(NFilter filter)
        {
            var list = new NNodeList();
            foreach (var shape in shapes.Where(s => filter == null || filter.Filter(s)))
            {
                list.Add(shape);
            }
            return list;
        }
    }

    public class NEventSinkService
    {
        public event NodeMouseEventHandler NodeMouseUp;
        public event NodeKeyEventHandler NodeKeyDown;
        public event NodeKeyEventHandler NodeKeyUp;
        public event ChildNodeEventHandler NodeRemoved;
        public event ConnectionEventHandler Disconnected;
        public event NodeViewEventHandler NodeDoubleClick;

        internal void OnNodeMouseUp(NNodeMouseEventArgs args) { if (NodeMouseUp != null) NodeMouseUp(args); }
        internal void OnNodeKeyDown(NNodeKeyEventArgs args) { if (NodeKeyDown != null) NodeKeyDown(args); }
        internal void OnNodeKeyUp(NNodeKeyEventArgs args) { if (NodeKeyUp != null) NodeKeyUp(args); }
        internal void OnNodeRemoved(NChildNodeEventArgs args) { if (NodeRemoved != null) NodeRemoved(args); }
        internal void OnDisconnected(NConnectionEventArgs args) { if (Disconnected != null) Disconnected(args); }
        internal void OnNodeDoubleClick(NNodeViewEventArgs args) { if (NodeDoubleClick != null) NodeDoubleClick(args); }
    }
}
