/*
 * Static helpers for a Visual Studio project extension. They set a WinForms control property from
 * any thread by marshalling the call to the control's UI thread, list a hierarchy node's direct
 * children, look up an item by id in the project's cache, and provide small lazy sequence helpers
 * whose work runs only as results are enumerated.
 */
namespace SollaRo.SitecoreProject.VSIP
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Web;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.Project;

    public static class ExtensionMethods
    {
        private delegate void SetPropertyThreadSafeDelegate<TResult>(Control instance, Expression<Func<TResult>> property, TResult value);

        public static void SetPropertyThreadSafe<TResult>(this Control instance, Expression<Func<TResult>> property, TResult value)
        {
            // The direct cast throws if the lambda body is not a member access, such as a method
            // call.
            var propertyInfo = ((MemberExpression)property.Body).Member as PropertyInfo;

            if (propertyInfo == null ||
                !propertyInfo.ReflectedType.IsAssignableFrom(instance.GetType()) ||
                instance.GetType().GetProperty(propertyInfo.Name, propertyInfo.PropertyType) == null)
            {
                throw new ArgumentException("The lambda expression 'property' must reference a valid property on this Control.");
            }

            if (instance.InvokeRequired)
            {
                // Re-enters this same method on the control's UI thread; Invoke blocks the caller
                // until the property is set.
                instance.Invoke(new SetPropertyThreadSafeDelegate<TResult>(SetPropertyThreadSafe), new object[] { instance, property, value });
            }
            else
            {
                instance.GetType().InvokeMember(propertyInfo.Name, BindingFlags.SetProperty, null, instance, new object[] { value });
            }
        }


        public static List<HierarchyNode> GetChildNodes(this HierarchyNode node)
        {
            var result = new List<HierarchyNode>();
            // Follows the FirstChild/NextSibling chain, so only direct children are returned; a
            // childless node gives an empty list.
            HierarchyNode child = node.FirstChild;

            while (child != null)
            {
                result.Add(child);
                child = child.NextSibling;
            }
            return result;
        }

        public static SitecoreItemNode FindSitecoreItem(this ProjectNode node, Guid itemId)
        {
            var scNode = node as SitecoreProjectNode;
            return scNode.Cache.SitecoreCache.GetItemNode(itemId);
        }

        public static IEnumerable<T> ToEnumerable<T>(this T target)
        {
            return new[] { target };
        }

        /// <summary>
        /// The action runs only as each item is enumerated, and runs again on every re-enumeration.
        /// </summary>
        public static IEnumerable<T> Action<T>(this IEnumerable<T> targets, Action<T> action)
        {
            foreach (T current in targets)
            {
                action(current);
                yield return current;
            }
        }

        /// <summary>
        /// Every item of list1 is kept, duplicates included. A list2 item is yielded only if
        /// compare is false against every item kept so far. For example, equality with {1,1} and
        /// {1,2,2} yields 1,1,2.
        /// </summary>
        public static IEnumerable<T> Union<T>(this IEnumerable<T> list1, IEnumerable<T> list2, Func<T, T, bool> compare)
        {
            var combinedList = new List<T>();

            foreach (var item in list1)
            {
                combinedList.Add(item);
                yield return item;
            }

            var compositeCompare = compare;
            foreach (T item in list2)
            {
                if (!combinedList.Any(x => compositeCompare(x, item)))
                {
                    combinedList.Add(item);
                    yield return item;
                }
            }
        }
    }
}
