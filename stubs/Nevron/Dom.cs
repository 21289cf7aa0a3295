// Stand-in for the Nevron DOM: the node base class, the node list and the node event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Nevron.Dom
{
    public abstract class NNode
    {
        Guid uniqueId = Guid.NewGuid();

        public virtual Guid UniqueId { get { return uniqueId; } set { uniqueId = value; } }
        public string Name { get; set; }
        public object Tag { get; set; }
    }

    public class NNodeMouseEventArgs : EventArgs
    {
        public NNodeMouseEventArgs(NNode node, MouseEventArgs mouse)
        {
            Node = node;
            Button = mouse.Button;
        }

        public NNode Node { get; private set; }
        public MouseButtons Button { get; private set; }
    }

    public class NNodeKeyEventArgs : EventArgs
    {
        public NNodeKeyEventArgs(NNode node, Keys keyCode)
        {
            Node = node;
            KeyCode = keyCode;
        }

        public NNode Node { get; private set; }
        public Keys KeyCode { get; private set; }
    }

    public class NNodeViewEventArgs : EventArgs
    {
        public NNodeViewEventArgs(NNode node, object view)
        {
            Node = node;
            View = view;
        }

        public NNode Node { get; private set; }
        public object View { get; private set; }
    }

    public class NChildNodeEventArgs : EventArgs
    {
        public NChildNodeEventArgs(NNode parent, NNode child)
        {
            Parent = parent;
            Child = child;
        }

        public NNode Parent { get; private set; }
        public NNode Child { get; private set; }
    }

    public class NConnectionEventArgs : EventArgs
    {
        public NConnectionEventArgs(Guid uniqueId1, Guid uniqueId2, object document)
        {
            UniqueId1 = uniqueId1;
            UniqueId2 = uniqueId2;
            Document = document;
        }

        public Guid UniqueId1 { get; private set; }
        public Guid UniqueId2 { get; private set; }
        public object Document { get; private set; }
    }

    public delegate void NodeMouseEventHandler(NNodeMouseEventArgs args);
    public delegate void NodeKeyEventHandler(NNodeKeyEventArgs args);
    public delegate void NodeViewEventHandler(NNodeViewEventArgs args);
    public delegate void ChildNodeEventHandler(NChildNodeEventArgs args);
    public delegate void ConnectionEventHandler(NConnectionEventArgs args);
}

namespace Nevron.Collections
{
    using Nevron.Dom;

    public class NNodeList : IEnumerable
    {
        readonly List<NNode> items = new List<NNode>();

        public int Count { get { return items.Count; } }

        public NNode this[int index] { get { return items[index]; } }

        public void Add(NNode node)
        {
            items.Add(node);
        }

        public bool AddNoDuplicates(NNode node)
        {
            if (node == null || items.Contains(node)) return false;
            items.Add(node);
            return true;
        }

        public void AddRangeNoDuplicates(NNodeList nodes)
        {
            foreach (NNode node in nodes)
            {
                AddNoDuplicates(node);
            }
        }

        internal void Clear()
        {
            items.Clear();
        }

        internal bool Contains(NNode node)
        {
            return items.Contains(node);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
