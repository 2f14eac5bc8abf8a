/*
 * Code-behind of the chart point style: a left click on a slice or bar runs its click action, and
 * a menu item runs its feature action.
 */
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart
{
    /// <summary>
    /// The style of the pie chart's slices and the bar chart's bars.
    /// </summary>
    internal partial class ChartDataPoints
    {
        public ChartDataPoints()
        {
            InitializeComponent();
        }

        private void DataPoint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((ChartDataElementViewModel)((FrameworkElement)sender).DataContext).Click();
        }

        private void FeatureAction_Click(object sender, RoutedEventArgs e)
        {
            var element = (ChartDataElementViewModel)((FrameworkElement)sender).DataContext;
            // The item's action comes from the clicked source's DataContext; anything else gives
            // null, which ExecuteAction ignores.
            element.ExecuteAction(((FrameworkElement)e.OriginalSource).DataContext as FeatureActionViewModel);
        }
    }
}
