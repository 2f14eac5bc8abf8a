/*
 * Tree view that marks each item container it prepares with the attached IsRootNode flag, letting
 * styles and triggers tell its top-level items apart. Nested TreeViewItems prepare their own child
 * containers, so those keep the default false.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class RootTreeView : TreeView
    {
        public static readonly DependencyProperty IsRootNodeProperty =
            DependencyProperty.RegisterAttached(
            "IsRootNode", typeof(bool), typeof(RootTreeView), new UIPropertyMetadata(false));

        public static bool GetIsRootNode(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRootNodeProperty);
        }

        public static void SetIsRootNode(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRootNodeProperty, value);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The flag is set before the base preparation runs, so it is already in place when the
            // container's style is applied.
            SetIsRootNode(element, true);
            base.PrepareContainerForItemOverride(element, item);
        }
    }
}
