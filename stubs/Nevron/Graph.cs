// Stand-in for Nevron filters, graph data structures and the orthogonal graph layout over diagram shapes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.Collections;
using Nevron.Diagram.DataStructures;

namespace Nevron.Diagram.Filters
{
    public class NFilter
    {
        readonly Func<object, bool> predicate;

        internal NFilter(Func<object, bool> predicate)
        {
            this.predicate = predicate;
        }

        public bool Filter(object obj)
        {
            return predicate(obj);
        }
    }

    public static class NFilters
    {
        public static readonly NFilter TypeNShape = new NFilter(o => o is NShape);
        public static readonly NFilter Shape2D = new NFilter(o => o is NShape && ((NShape)o).ShapeType == ShapeType.Shape2D);
    }
}

namespace Nevron.Diagram.DataStructures
{
    public class NGraphVertex
    {
        public NGraphVertex()
        {
            OutgoingEdges = new NGraphEdgeList();
            IncomingEdges = new NGraphEdgeList();
        }

        public NGraphEdgeList OutgoingEdges { get; private set; }
        public NGraphEdgeList IncomingEdges { get; private set; }

        public NGraphVertexList SuccessorVertices
        {
            get
            {
                var list = new NGraphVertexList();
                list.AddRange(OutgoingEdges.Select(e => e.ToVertex).Distinct());
                return list;
            }
        }

        public NGraphVertexList PredecessorVertices
        {
            get
            {
                var list = new NGraphVertexList();
                list.AddRange(IncomingEdges.Select(e => e.FromVertex).Distinct());
                return list;
            }
        }
    }

    public class NGraphEdge
    {
        public NGraphVertex FromVertex { get; internal set; }
        public NGraphVertex ToVertex { get; internal set; }
    }

    public class NGraphVertexList : List<NGraphVertex>
    {
    }

    public class NGraphEdgeList : List<NGraphEdge>
    {
    }

    public class NGraphPartFactory
    {
        internal NGraphVertex CreateVertex()
        {
            return new NGraphVertex();
        }

        internal NGraphEdge CreateEdge(NGraphVertex from, NGraphVertex to)
        {
            var edge = new NGraphEdge { FromVertex = from, ToVertex = to };
            from.OutgoingEdges.Add(edge);
            to.IncomingEdges.Add(edge);
            return edge;
        }
    }

    /// <summary>
    /// Sees 2D shapes as vertices and connectors with both ends attached as edges.
    /// </summary>
    public class NShapeGraphAdapter
    {
        internal IEnumerable<NRoutableConnector> GetEdges(NShape shape)
        {
            return shape.Connectors.Where(c => c.FromShape != null && c.ToShape != null && c.Layer != null);
        }
    }

    public class NObjectGraphPartMap
    {
        internal readonly Dictionary<object, object> PartFromObject = new Dictionary<object, object>();
        internal readonly Dictionary<object, object> ObjectFromPart = new Dictionary<object, object>();

        internal void Map(object obj, object part)
        {
            PartFromObject[obj] = part;
            ObjectFromPart[part] = obj;
        }

        public object GetPartFromObject(object obj)
        {
            object part;
            return obj != null && PartFromObject.TryGetValue(obj, out part) ? part : null;
        }

        public object GetObjectFromPart(object part)
        {
            object obj;
            return part != null && ObjectFromPart.TryGetValue(part, out obj) ? obj : null;
        }
    }

    public class NGraphBuilder
    {
        readonly NShapeGraphAdapter adapter;
        readonly NGraphPartFactory factory;

        public NGraphBuilder(NShapeGraphAdapter adapter, NGraphPartFactory factory)
        {
            this.adapter = adapter;
            this.factory = factory;
        }

        /// <summary>
        /// Builds the graph of everything connected to the given shape or connector.
        /// </summary>
        public void BuildGraph(NShape start, out NObjectGraphPartMap map)
        {
            map = new NObjectGraphPartMap();
            var pending = new Queue<NShape>();
            var connector = start as NRoutableConnector;
            if (connector != null)
            {
                if (connector.FromShape != null) pending.Enqueue(connector.FromShape);
                if (connector.ToShape != null) pending.Enqueue(connector.ToShape);
            }
            else
            {
                pending.Enqueue(start);
            }

            while (pending.Count > 0)
            {
                var shape = pending.Dequeue();
                if (map.GetPartFromObject(shape) != null) continue;
                map.Map(shape, factory.CreateVertex());
                foreach (var edge in adapter.GetEdges(shape))
                {
                    pending.Enqueue(edge.FromShape == shape ? edge.ToShape : edge.FromShape);
                }
            }

            foreach (var shape in map.PartFromObject.Keys.Cast<NShape>().ToList())
            {
                foreach (var edge in adapter.GetEdges(shape).Where(e => e.FromShape == shape))
                {
                    if (map.GetPartFromObject(edge) != null) continue;
                    var to = (NGraphVertex)map.GetPartFromObject(edge.ToShape);
                    map.Map(edge, factory.CreateEdge((NGraphVertex)map.GetPartFromObject(shape), to));
                }
            }
        }
    }
}

namespace Nevron.Diagram.Layout
{
    public enum GridCellSizeMode
    {
        LargestShape
    }

    public class NLayoutContext
    {
        public NShapeGraphAdapter GraphAdapter { get; set; }
        public NShapeBodyAdapter BodyAdapter { get; set; }
        public NDrawingBodyContainerAdapter BodyContainerAdapter { get; set; }
    }

    public class NShapeBodyAdapter
    {
        public NShapeBodyAdapter(NDrawingDocument document)
        {
        }

        internal SizeF GetSize(NShape shape)
        {
            return shape.Bounds.Size;
        }

        internal void SetLocation(NShape shape, PointF location)
        {
            shape.Bounds = new RectangleF(location, shape.Bounds.Size);
        }
    }

    public class NDrawingBodyContainerAdapter
    {
        public NDrawingBodyContainerAdapter(NDrawingDocument document)
        {
        }

        internal PointF Origin { get { return new PointF(20, 20); } }
    }

    /// <summary>
    /// Places the shapes on a grid of rows: shapes without successors (bases) in the top row, every
    /// other shape one row below its lowest successor.
    /// </summary>
    public class NOrthogonalGraphLayout
    {
        public bool Compact { get; set; }
        public bool MultiThreaded { get; set; }
        public GridCellSizeMode GridCellSizeMode { get; set; }

        public void Layout(NNodeList shapes, NLayoutContext context)
        {
            var vertices = shapes.Cast<NShape>().ToList();
            if (vertices.Count == 0) return;
            var set = new HashSet<NShape>(vertices);
            Func<NShape, IEnumerable<NShape>> successors = s => context.GraphAdapter.GetEdges(s)
                .Where(e => e.FromShape == s && set.Contains(e.ToShape) && e.ToShape != s).Select(e => e.ToShape);

            var rank = new Dictionary<NShape, int>();
            var visiting = new HashSet<NShape>();
            Func<NShape, int> rankOf = null;
            rankOf = s =>
            {
                int r;
                if (rank.TryGetValue(s, out r)) return r;
                if (!visiting.Add(s)) return 0;
                r = successors(s).Select(t => rankOf(t) + 1).DefaultIfEmpty(0).Max();
                visiting.Remove(s);
                rank[s] = r;
                return r;
            };
            vertices.ForEach(s => rankOf(s));

            var bodies = context.BodyAdapter;
            var cell = new SizeF(vertices.Max(s => bodies.GetSize(s).Width), vertices.Max(s => bodies.GetSize(s).Height));
            var gap = Compact ? 30f : 60f;
            var origin = context.BodyContainerAdapter.Origin;
            var column = new Dictionary<NShape, float>();

            foreach (var row in vertices.GroupBy(s => rank[s]).OrderBy(g => g.Key))
            {
                // order a row by the mean column of its successors, so connectors cross less
                var ordered = row.OrderBy(s => successors(s).Where(column.ContainsKey).Select(t => column[t]).DefaultIfEmpty(float.MaxValue).Average())
                    .ThenBy(s => s.Name).ToList();
                for (int i = 0; i < ordered.Count; i++)
                {
                    var size = bodies.GetSize(ordered[i]);
                    column[ordered[i]] = i;
                    bodies.SetLocation(ordered[i], new PointF(
                        origin.X + i * (cell.Width + gap) + (cell.Width - size.Width) / 2,
                        origin.Y + row.Key * (cell.Height + gap)));
                }
            }
        }
    }
}
