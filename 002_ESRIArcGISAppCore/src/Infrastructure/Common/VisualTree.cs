/*
 * Searches a WPF element tree by type, either upward through parents or downward through visual
 * children. Parent lookup prefers the visual parent and falls back to FrameworkElement.Parent.
 * Child lookups walk depth-first with an explicit stack instead of recursion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal static class VisualTree
    {
        /// <summary>
        /// Tests only ancestors, never the starting item. The recursion ends with null once no
        /// parent is found: a null parent fails the type test, and the next call returns null at
        /// once.
        /// </summary>
        public static T GetParentOfType<T>(DependencyObject item) where T : class
        {
            if (item == null)
                return null;

            DependencyObject parent = VisualTreeHelper.GetParent(item);
            if (parent == null)
            {
                // An element with no visual parent is followed through its logical Parent instead.
                var elem = item as FrameworkElement;
                if (elem != null)
                {
                    parent = elem.Parent;
                }
            }

            if (typeof(T).IsInstanceOfType(parent))
                return parent as T;
            else
                return GetParentOfType<T>(parent);
        }

        /// <summary>
        /// The starting item is tested first, so it is returned when it already matches.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject item) where T : class
        {
            if (item == null)
                return null;

            Stack<DependencyObject> stack = new Stack<DependencyObject>();
            stack.Push(item);
            while (stack.Count > 0)
            {
                item = stack.Pop();

                if (typeof(T).IsInstanceOfType(item))
                    return item as T;

                // Pushing children last to first makes the first child pop next, giving a preorder
                // search in child order. For children A and B, the whole subtree of A is searched
                // before B.
                for (int i = VisualTreeHelper.GetChildrenCount(item) - 1; i >= 0; i--)
                    stack.Push(VisualTreeHelper.GetChild(item, i));
            }
            return null;
        }

        /// <summary>
        /// Uses the same walk as GetChildOfType but collects every match in preorder, including the
        /// starting item.
        /// </summary>
        public static IEnumerable<T> GetChildrenOfType<T>(DependencyObject item) where T : class
        {
            List<T> items = new List<T>();
            Stack<DependencyObject> stack = new Stack<DependencyObject>();
            stack.Push(item);
            while (stack.Count > 0)
            {
                item = stack.Pop();

                if (typeof(T).IsInstanceOfType(item))
                    items.Add(item as T);

                for (int i = VisualTreeHelper.GetChildrenCount(item) - 1; i >= 0; i--)
                    stack.Push(VisualTreeHelper.GetChild(item, i));
            }
            return items;
        }
    }
}
