using System.Collections.Generic;
using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// A widget of an add-in, whose object is also the element the view shows; the host's own
    /// widgets are given to add-ins as it too.
    /// </summary>
    public interface IWidget
    {
        string Id { get; set; }

        string Caption { get; set; }

        void OnActivated();

        void OnDeactivated();

        bool CanConfigure { get; }

        bool Configure(Window owner, IList<DataSource> dataSources);

        /// <summary>
        /// The ids of the data sources the widget is given through OnRefresh and OnRemove; null
        /// or empty when it uses none.
        /// </summary>
        string[] DataSourceIds { get; }

        void OnRefresh(DataSource dataSource);

        void OnRemove(DataSource dataSource);

        /// <summary>
        /// The id of the map widget the widget works with, or null.
        /// </summary>
        string MapWidgetId { get; }
    }
}
