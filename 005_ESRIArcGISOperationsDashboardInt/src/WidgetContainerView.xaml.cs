using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.OperationsDashboard.Internal;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Frames one widget with its caption, alert indicator, configure and remove. It sits in the
    /// program, beside the view model's namespace, since configure and remove are the program's
    /// operation view's jobs.
    /// </summary>
    internal partial class WidgetContainerView : UserControl
    {
        public WidgetContainerView()
        {
            InitializeComponent();
        }

        // A click anywhere in the frame tells that the user has seen the alert.
        private void Frame_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((WidgetContainerViewModel)DataContext).IsAlertIndicatorVisible = false;
        }

        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.Operation.Configure(((WidgetContainerViewModel)DataContext).Widget);
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.Operation.Remove((WidgetContainerViewModel)DataContext);
        }
    }
}
