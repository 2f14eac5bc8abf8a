using System.Linq;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Controls
{
    /// <summary>
    /// The dock site of a desktop view: shows the widget docked at the root of the view's layout.
    /// </summary>
    class SplitContainer : Grid
    {
        public SplitContainer()
        {
            DataContextChanged += (s, e) => ShowDockedWidget();
        }

        private void ShowDockedWidget()
        {
            Children.Clear();
            var operation = DataContext as DesktopOperationViewModel;
            var root = operation == null ? null : operation.Layout.Root as WidgetDockingContent;
            var widget = root == null ? null : operation.Widgets.FirstOrDefault(w => w.Id == root.WidgetId);
            if (widget != null)
                Children.Add(ViewLocator.LocateAndBind(widget));
        }
    }
}
