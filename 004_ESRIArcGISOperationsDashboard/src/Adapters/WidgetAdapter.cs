/*
 * Wraps an add-in IWidget so the host can drive it through AppCore's IWidgetAdapter. Identity,
 * caption, activation and configuration calls pass straight through to the widget. The widget
 * object is also the visual, so it appears on screen only if it is a FrameworkElement. Wherever
 * the host hands over its own DataSource objects, each one is swapped for the facade that
 * FacadeFactory.Instance.FindDataSource returns, so the add-in only ever sees the public type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Adapters
{
    /// <summary>
    /// Lets the host treat an add-in IWidget as one of its own widgets; data sources are handed
    /// over as their public facades.
    /// </summary>
    class WidgetAdapter : AppCore.Widgets.IWidgetAdapter
    {
        public WidgetAdapter(IWidget widget)
        {
            Widget = widget;
        }

        public IWidget Widget { get; private set; }

        public string Id
        {
            get { return Widget.Id; }
            set { Widget.Id = value; }
        }

        public string Caption
        {
            get { return Widget.Caption; }
            set { Widget.Caption = value; }
        }

        public FrameworkElement Visual
        {
            // Null when the widget is not a FrameworkElement, because the as-cast gives null
            // instead of throwing.
            get { return Widget as FrameworkElement; }
        }

        public void Activate()
        {
            Widget.OnActivated();
        }

        public void Deactivate()
        {
            Widget.OnDeactivated();
        }

        public bool CanConfigure
        {
            get { return Widget.CanConfigure; }
        }

        public bool Configure(ViewModel owner, IList<AppCore.Widgets.DataSource> dataSources)
        {
            // The owner view model is turned into its window for the widget's dialog. The host's
            // list is mapped item by item, in order, into a new list of facades.
            return Widget.Configure(DialogManager.FindWindow(owner), dataSources.Select(FacadeFactory.Instance.FindDataSource).ToList());
        }

        public bool IsDataSourceConsumer
        {
            // A null id array and an empty one from the widget both mean the widget consumes no
            // data.
            get { return DataSourceIds != null && DataSourceIds.Length > 0; }
        }

        public string[] DataSourceIds
        {
            get { return Widget.DataSourceIds; }
        }

        public void DataSourceUpdated(AppCore.Widgets.DataSource dataSource)
        {
            Widget.OnRefresh(FacadeFactory.Instance.FindDataSource(dataSource));
        }

        public void DataSourceRemoved(AppCore.Widgets.DataSource dataSource)
        {
            Widget.OnRemove(FacadeFactory.Instance.FindDataSource(dataSource));
        }

        public string MapConsumer
        {
            get { return Widget.MapWidgetId; }
        }
    }
}
