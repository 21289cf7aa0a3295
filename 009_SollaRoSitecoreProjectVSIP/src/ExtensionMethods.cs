/*
 * Helpers shared across the package. They cover setting a control property from any thread,
 * listing a hierarchy node's direct children, looking up a Sitecore item by id through the project
 * cache, and lazy sequence helpers for wrapping, side effects and a union with a caller-supplied
 * equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

using SollaRo.SitecoreProject.Proxies;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP
{
    // Extension methods would normally go inside of a static class inside of a namespace;
    public static class ExtensionMethods
    {
        delegate void SetPropertyThreadSafeDelegate<TResult>(Control instance, Expression<Func<TResult>> property, TResult value);
        public static void SetPropertyThreadSafe<TResult>(this Control instance, Expression<Func<TResult>> property, TResult value)
        {
            // The lambda must be a plain property access such as () => label.Text; the property
            // must also exist on the control's runtime type with the same name and type.
            var propertyInfo = (property.Body as MemberExpression).Member as PropertyInfo;

            if (propertyInfo == null ||
                !propertyInfo.ReflectedType.IsAssignableFrom(instance.GetType()) ||
                instance.GetType().GetProperty(propertyInfo.Name, propertyInfo.PropertyType) == null)
            {
                throw new ArgumentException("The lambda expression 'property' must reference a valid property on this Control.");
            }

            // Off the UI thread, Invoke re-enters this method on the control's thread, where the
            // else branch sets the value.
            if (instance.InvokeRequired)
            {
                instance.Invoke(new SetPropertyThreadSafeDelegate<TResult>(SetPropertyThreadSafe), new object[] { instance, property, value });
            }
            else
            {
                instance.GetType().InvokeMember(propertyInfo.Name, BindingFlags.SetProperty, null, instance, new object[] { value });
            }
        }

        public static List<HierarchyNode> GetChildNodes(this HierarchyNode node)
        {
            List<HierarchyNode> result = new List<HierarchyNode>();

            // Follows the sibling chain from FirstChild; a node with no children yields an empty
            // list.
            for (HierarchyNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                result.Add(child);
            }

            return result;
        }

        public static SitecoreItemNode FindSitecoreItem(this ProjectNode node, Guid itemId)
        {
            // Precondition: node must be a SitecoreProjectNode, whose cache does the lookup.
            var project = node as SitecoreProjectNode;
            return project.Cache.SitecoreCache.GetItemNode(itemId);
        }

        public static IEnumerable<T> ToEnumerable<T>(this T target)
        {
            return new[] { target };
        }

        public static IEnumerable<T> Action<T>(this IEnumerable<T> targets, Action<T> action)
        {
            // Lazy: the action runs only as items are enumerated, once per item for each
            // enumeration.
            foreach (var target in targets)
            {
                action(target);
                yield return target;
            }
        }

        public static IEnumerable<T> Union<T>(this IEnumerable<T> list1, IEnumerable<T> list2, Func<T, T, bool> compare)
        {
            var result = new List<T>();
            // All of list1 is yielded, including its own duplicates. A list2 item is yielded only
            // if compare matches no item already seen, so list1 {1,1} and list2 {1,2,2} give
            // 1,1,2.
            foreach (var item in list1)
            {
                result.Add(item);
                yield return item;
            }

            foreach (var item in list2)
            {
                if (!result.Any(x => compare(x, item)))
                {
                    result.Add(item);
                    yield return item;
                }
            }
        }
    }
}
