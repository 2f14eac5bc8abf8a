using System;
using System.Linq;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    // Finds the view of a view model by name (FooViewModel -> FooView, in the view model's
    // namespace) and makes the view model its DataContext.
    public static class ViewLocator
    {
        public static FrameworkElement LocateAndBind(object viewModel)
        {
            var vmType = viewModel.GetType();
            var viewName = vmType.FullName.Substring(0, vmType.FullName.Length - "Model".Length);
            var viewType = vmType.Assembly.GetType(viewName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(viewName)).FirstOrDefault(t => t != null);
            if (viewType == null)
                throw new InvalidOperationException("No view found for " + vmType.FullName);
            var view = (FrameworkElement)Activator.CreateInstance(viewType, true);
            view.DataContext = viewModel;
            return view;
        }
    }
}
