using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// The open operation view as the widgets see it. The program derives the working view model
    /// from it and sets Instance.
    /// </summary>
    internal abstract class OperationViewModel : ViewModel
    {
        private bool _modified;

        public static OperationViewModel Instance { get; protected set; }

        public AddinsHostViewModel AddinsHost { get; protected set; }

        public ObservableCollection<WidgetContainerViewModel> WidgetContainers { get; protected set; }

        public abstract IEnumerable<WidgetViewModel> Widgets { get; }

        public abstract ObservableCollection<DataSource> StandaloneDataSources { get; protected set; }

        public abstract PortalItemViewModel ContentItem { get; protected set; }

        public abstract int Interval { get; set; }

        public abstract IntervalType IntervalType { get; set; }

        public abstract IEnumerable<string> AddInIds { get; }

        public abstract bool IsConfiguring { get; set; }

        public abstract bool IsInitialized { get; protected set; }

        public bool Modified
        {
            get { return _modified; }
            set { SetProperty(ref _modified, value, "Modified"); }
        }

        /// <summary>
        /// Where the user last clicked on a map, in map coordinates.
        /// </summary>
        public MapPoint LastClickLocation { get; set; }

        public abstract void NotifyDataSourceUpdated(DataSource dataSource);

        public abstract void NotifyDataSourceRemoved(DataSource dataSource);

        public abstract IList<DataSource> GetDataSources();

        public abstract void UpdateDataSource(DataSource dataSource);

        public abstract DataSource FindDataSource(string id);

        public abstract WidgetViewModel FindWidget(string id);

        /// <summary>
        /// Flags the container of the widget so that its view draws the user's attention to it.
        /// </summary>
        public void ShowAlertIndicator(WidgetViewModel widget)
        {
            var container = WidgetContainers.FirstOrDefault(c => c.Widget == widget);
            if (container != null)
                container.IsAlertIndicatorVisible = true;
        }
    }
}
