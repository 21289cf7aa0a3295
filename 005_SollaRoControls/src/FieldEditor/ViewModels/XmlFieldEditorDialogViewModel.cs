/*
 * Turns two XML field values into aligned lines. Each element gives a line for its start
 * ("<name"), one per attribute, one for the end of its start tag (">" or "/>"), the lines of its
 * child nodes and, when it has children, its end tag. Those lines are the element line's
 * Children, so copying an element copies all of it. Child nodes of the two sides are paired by
 * name and id (or uid) in order; unpaired ones get one-sided lines. On accept the text of the
 * remaining lines is joined back into the two values.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.Controls.FieldEditor.Contracts;
using SollaRo.Controls.FieldEditor.Models;

#endregion

namespace SollaRo.Controls.FieldEditor.ViewModels
{
    public class XmlFieldEditorDialogViewModel : FieldEditorDialogViewModel
    {
        #region MemberVariables
        private IGuidResolver _guidResolver;
        #endregion

        #region Constructor
        public XmlFieldEditorDialogViewModel(IGuidResolver guidResolver, string leftContent, string rightContent)
        {
            _guidResolver = guidResolver;
            LeftContent = leftContent;
            RightContent = rightContent;
            AllowMouseHighlight = true;
            PopulateFieldLines();
        }
        #endregion

        #region Methods
        private void PopulateFieldLines()
        {
            var left = string.IsNullOrEmpty(LeftContent) ? null : XDocument.Parse(LeftContent).Root;
            var right = string.IsNullOrEmpty(RightContent) ? null : XDocument.Parse(RightContent).Root;

            if (left != null && right != null && NodeKey(left) != NodeKey(right))
            {
                AddNode(null, left, null, 0);
                AddNode(null, null, right, 0);
            }
            else
            {
                AddNode(null, left, right, 0);
            }
        }

        private void AddNode(XmlFieldLineViewModel parent, XNode left, XNode right, int indent)
        {
            var leftElement = left as XElement;
            var rightElement = right as XElement;
            if (leftElement == null && rightElement == null)
            {
                AddLine(parent, NodeText(left), NodeText(right), indent, false, false);
                return;
            }

            var line = AddLine(parent, leftElement != null ? "<" + ElementName(leftElement) : null, rightElement != null ? "<" + ElementName(rightElement) : null, indent, false, false);

            var leftAttributes = leftElement != null ? leftElement.Attributes().ToList() : new List<XAttribute>();
            var rightAttributes = rightElement != null ? rightElement.Attributes().ToList() : new List<XAttribute>();
            foreach (var name in leftAttributes.Select(a => a.Name).Union(rightAttributes.Select(a => a.Name)))
            {
                var leftAttribute = leftAttributes.FirstOrDefault(a => a.Name == name);
                var rightAttribute = rightAttributes.FirstOrDefault(a => a.Name == name);
                AddLine(line, leftAttribute != null ? " " + leftAttribute : null, rightAttribute != null ? " " + rightAttribute : null, indent + 1, true, false);
            }

            AddLine(line, StartTagEnd(leftElement), StartTagEnd(rightElement), indent, false, false);

            var leftNodes = leftElement != null ? leftElement.Nodes().ToList() : new List<XNode>();
            var rightNodes = rightElement != null ? rightElement.Nodes().ToList() : new List<XNode>();
            foreach (var pair in AlignNodes(leftNodes, rightNodes))
            {
                AddNode(line, pair.Key, pair.Value, indent + 1);
            }

            AddLine(line, EndTag(leftElement), EndTag(rightElement), indent, false, true);

            line.Model.IsSame = line.Model.LeftText == line.Model.RightText && line.Children.All(c => c.Model.IsSame);
        }

        private XmlFieldLineViewModel AddLine(XmlFieldLineViewModel parent, string leftText, string rightText, int indent, bool isAttribute, bool isCloseElement)
        {
            if (leftText == null && rightText == null)
            {
                return null;
            }

            var fieldLine = new XmlFieldLineViewModel(_guidResolver)
                            {
                                Parent = parent,
                                Indent = indent,
                                Model = new XmlFieldLineModel
                                        {
                                            LeftText = leftText,
                                            RightText = rightText,
                                            IsSame = leftText == rightText,
                                            IsAttribute = isAttribute,
                                            IsCloseElement = isCloseElement,
                                            CanMove = !(leftText == "/>" && rightText == "/>"),
                                            LeftReadOnly = LeftReadOnly,
                                            RightReadOnly = RightReadOnly
                                        }
                            };
            fieldLine.ParseModelXml();
            fieldLine.DeleteItemLink += FieldLine_DeleteItemLink;
            fieldLine.EvaluateParentStatus += FieldLine_EvaluateParentStatus;
            if (parent != null)
            {
                parent.Children.Add(fieldLine);
            }
            FieldLines.Add(fieldLine);
            return fieldLine;
        }

        /// <summary>
        /// Pairs the child nodes of both sides along their longest common run of keys, keeping the
        /// order of each side; a node without a partner is paired with null.
        /// </summary>
        private static List<KeyValuePair<XNode, XNode>> AlignNodes(List<XNode> left, List<XNode> right)
        {
            var common = new int[left.Count + 1, right.Count + 1];
            for (int l = left.Count - 1; l >= 0; l--)
            {
                for (int r = right.Count - 1; r >= 0; r--)
                {
                    common[l, r] = NodeKey(left[l]) == NodeKey(right[r]) ? common[l + 1, r + 1] + 1 : Math.Max(common[l + 1, r], common[l, r + 1]);
                }
            }

            var pairs = new List<KeyValuePair<XNode, XNode>>();
            int leftPos = 0;
            int rightPos = 0;
            while (leftPos < left.Count || rightPos < right.Count)
            {
                if (leftPos < left.Count && rightPos < right.Count && NodeKey(left[leftPos]) == NodeKey(right[rightPos]))
                {
                    pairs.Add(new KeyValuePair<XNode, XNode>(left[leftPos++], right[rightPos++]));
                }
                else if (rightPos == right.Count || (leftPos < left.Count && common[leftPos + 1, rightPos] >= common[leftPos, rightPos + 1]))
                {
                    pairs.Add(new KeyValuePair<XNode, XNode>(left[leftPos++], null));
                }
                else
                {
                    pairs.Add(new KeyValuePair<XNode, XNode>(null, right[rightPos++]));
                }
            }
            return pairs;
        }

        private static string NodeKey(XNode node)
        {
            var element = node as XElement;
            if (element == null)
            {
                return "#" + NodeText(node);
            }
            var id = element.Attribute("uid") ?? element.Attribute("id");
            return element.Name + (id != null ? "|" + id.Value.ToUpperInvariant() : string.Empty);
        }

        private static string NodeText(XNode node)
        {
            return node != null ? node.ToString(SaveOptions.DisableFormatting) : null;
        }

        private static string ElementName(XElement element)
        {
            var prefix = element.GetPrefixOfNamespace(element.Name.Namespace);
            return string.IsNullOrEmpty(prefix) ? element.Name.LocalName : prefix + ":" + element.Name.LocalName;
        }

        private static string StartTagEnd(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            return element.Nodes().Any() ? ">" : "/>";
        }

        private static string EndTag(XElement element)
        {
            if (element == null || !element.Nodes().Any())
            {
                return null;
            }
            return "</" + ElementName(element) + ">";
        }

        /// <summary>
        /// Removes the line and all lines under it, on both sides.
        /// </summary>
        private void FieldLine_DeleteItemLink(object sender, EventArgs e)
        {
            var fieldLine = sender as XmlFieldLineViewModel;
            if (fieldLine == null)
            {
                return;
            }
            if (fieldLine.Parent != null)
            {
                fieldLine.Parent.Children.Remove(fieldLine);
            }
            RemoveLines(fieldLine);
        }

        private void RemoveLines(XmlFieldLineViewModel fieldLine)
        {
            FieldLines.Remove(fieldLine);
            foreach (var child in fieldLine.Children)
            {
                RemoveLines(child);
            }
        }

        private void FieldLine_EvaluateParentStatus(object sender, EventArgs e)
        {
            var fieldLine = sender as XmlFieldLineViewModel;
            var parent = fieldLine != null ? fieldLine.Parent : null;
            while (parent != null)
            {
                parent.Model.IsSame = parent.Model.LeftText == parent.Model.RightText && parent.Children.All(c => c.Model.IsSame);
                parent = parent.Parent;
            }
        }

        protected override void UpdateModelContent()
        {
            var lines = FieldLines.OfType<XmlFieldLineViewModel>().ToList();
            LeftContent = string.Concat(lines.Select(fl => fl.Model.LeftText));
            RightContent = string.Concat(lines.Select(fl => fl.Model.RightText));
        }
        #endregion
    }
}
