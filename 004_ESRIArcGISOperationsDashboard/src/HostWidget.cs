using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// The public face of one of the host's own widgets; data sources are passed in as the ones
    /// their facades wrap.
    /// </summary>
    class HostWidget : IWidget
    {
        private readonly WidgetViewModel _widget;

        public HostWidget(WidgetViewModel widget)
        {
            _widget = widget;
        }

        public string Id
        {
            get { return _widget.Id; }
            set { _widget.Widget.Id = value; }
        }

        public string Caption
        {
            get { return _widget.Caption; }
            set { _widget.Caption = value; }
        }

        public void OnActivated()
        {
            _widget.Activate();
        }

        public void OnDeactivated()
        {
            _widget.Deactivate();
        }

        public bool CanConfigure
        {
            get { return _widget.CanConfigure; }
        }

        // As for a feature action, the owner window's view model is passed on.
        public bool Configure(Window owner, IList<DataSource> dataSources)
        {
            return _widget.Configure(owner == null ? null : owner.DataContext as ESRI.ArcGIS.AppCore.Infrastructure.Framework.ViewModel, dataSources.Select(d => d.InternalDataSource).ToList());
        }

        public string[] DataSourceIds
        {
            get { return _widget.DataSourceIds; }
        }

        public void OnRefresh(DataSource dataSource)
        {
            _widget.DataSourceUpdated(dataSource.InternalDataSource);
        }

        public void OnRemove(DataSource dataSource)
        {
            _widget.DataSourceRemoved(dataSource.InternalDataSource);
        }

        public string MapWidgetId
        {
            get { return _widget.MapConsumer; }
        }
    }
}
