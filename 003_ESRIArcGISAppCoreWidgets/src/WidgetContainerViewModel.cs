/*
 * View model that holds one widget view model for display in an operation view, plus a flag for
 * its alert indicator.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Hosts one widget in an operation view.
    /// </summary>
    internal class WidgetContainerViewModel : ViewModel
    {
        private bool _isAlertIndicatorVisible;

        public WidgetContainerViewModel(WidgetViewModel widget, OperationViewModel operationView)
        {
            Widget = widget;
        }

        public WidgetViewModel Widget { get; private set; }

        public bool IsAlertIndicatorVisible
        {
            get { return _isAlertIndicatorVisible; }
            // Goes through SetProperty, so a bound view is told when to show or hide the
            // indicator.
            set { SetProperty(ref _isAlertIndicatorVisible, value, "IsAlertIndicatorVisible"); }
        }
    }
}
