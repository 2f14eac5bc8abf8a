using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// Helpers of the widgets and their dialogs.
    /// </summary>
    internal static class Util
    {
        /// <summary>
        /// The view models of the saved actions; actions nothing wraps are left out.
        /// </summary>
        public static List<FeatureActionViewModel> FindFeatureActions(IEnumerable<FeatureAction> featureActions)
        {
            if (featureActions == null)
                return new List<FeatureActionViewModel>();
            return featureActions.Select(FeatureActionViewModel.Create).Where(action => action != null).ToList();
        }

        /// <summary>
        /// A widget's extensions from its actions and its click action: custom actions give their
        /// adapter's action, add-in actions their add-in id.
        /// </summary>
        public static object[] GetExtensions(IEnumerable<FeatureAction> featureActions, FeatureAction clickFeatureAction)
        {
            var actions = (featureActions ?? new List<FeatureAction>()).ToList();
            if (clickFeatureAction != null)
                actions.Add(clickFeatureAction);

            return actions.Select(fa => fa is CustomAction ? ((CustomAction)fa).Adapter.Action
                : fa is AddinAction ? ((AddinAction)fa).AddinId : (object)fa).ToArray();
        }

        /// <summary>
        /// The widgets that consume the data source.
        /// </summary>
        public static IList<WidgetViewModel> GetDependentWidgets(DataSource dataSource, IEnumerable<WidgetViewModel> widgets)
        {
            return widgets.Where(widget => widget.IsDataSourceConsumer && widget.ConsumesDataSource(dataSource.Id)).ToList();
        }

        /// <summary>
        /// The other widgets that consume a data source the widget provides.
        /// </summary>
        public static IList<WidgetViewModel> GetDependentWidgets(WidgetViewModel widget, IEnumerable<WidgetViewModel> widgets)
        {
            if (!widget.IsDataSourceProvider || widget.DataSources == null)
                return new List<WidgetViewModel>();
            return widget.DataSources
                .SelectMany(dataSource => GetDependentWidgets(dataSource, widgets))
                .Where(dependent => dependent != widget)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Runs the action once on the UI thread after the delay.
        /// </summary>
        public static void DelayedCallback(int milliseconds, Action action)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }

        public static bool IsNameUnique<T>(string name, IEnumerable<T> items, Func<T, string> getName, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            return !items.Any(item => string.Equals(getName(item), name, comparison));
        }

        /// <summary>
        /// The base name, or the base name with the first number from 2 that makes it unique, e.g.
        /// "New Query 2".
        /// </summary>
        public static string GenerateUniqueName<T>(string baseName, IEnumerable<T> items, Func<T, string> getName, bool ignoreCase)
        {
            var name = baseName;
            for (var i = 2; !IsNameUnique(name, items, getName, ignoreCase); i++)
                name = baseName + " " + i;
            return name;
        }
    }
}
