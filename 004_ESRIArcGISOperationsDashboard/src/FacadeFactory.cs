using System.Runtime.CompilerServices;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Custom;
using ESRI.ArcGIS.OperationsDashboard.Adapters;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// Gives the public face of the host's widgets, data sources and feature actions.
    /// </summary>
    class FacadeFactory
    {
        private readonly ConditionalWeakTable<AppCore.Widgets.DataSource, DataSource> _dataSources =
            new ConditionalWeakTable<AppCore.Widgets.DataSource, DataSource>();
        private readonly ConditionalWeakTable<WidgetViewModel, IWidget> _widgets =
            new ConditionalWeakTable<WidgetViewModel, IWidget>();

        public static readonly FacadeFactory Instance = new FacadeFactory();

        /// <summary>
        /// One facade per data source, so the same source always gives the same object.
        /// </summary>
        public DataSource FindDataSource(AppCore.Widgets.DataSource dataSource)
        {
            return _dataSources.GetValue(dataSource, ds => new DataSource(ds));
        }

        /// <summary>
        /// The add-in widget a custom widget hosts; for any other widget, one facade per widget,
        /// so the same widget always gives the same object.
        /// </summary>
        public IWidget FindWidget(WidgetViewModel widget)
        {
            var custom = widget as CustomWidgetViewModel;
            var adapter = custom == null ? null : custom.CustomWidget.Adapter as WidgetAdapter;
            return adapter == null ? _widgets.GetValue(widget, w => new HostWidget(w)) : adapter.Widget;
        }

        /// <summary>
        /// The add-in action of a custom action, or a public wrapper of a built-in one; null for
        /// kinds the add-in interface has no class for.
        /// </summary>
        public IFeatureAction FindFeatureAction(FeatureActionViewModel wrapper)
        {
            var custom = wrapper.Action as CustomAction;
            if (custom != null)
                return custom.Adapter == null ? null : custom.Adapter.Action as IFeatureAction;
            switch (wrapper)
            {
                case DirectionsFromActionViewModel a: return new DirectionsFromFeatureAction(a);
                case DirectionsToActionViewModel a: return new DirectionsToFeatureAction(a);
                case FollowActionViewModel a: return new FollowFeatureAction(a);
                case HighlightActionViewModel a: return new HighlightFeatureAction(a);
                case PanToActionViewModel a: return new PanToFeatureAction(a);
                case SelectActionViewModel a: return new SelectFeatureAction(a);
                case SendToChatActionViewModel a: return new SendToChatFeatureAction(a);
                case ShowPopupActionViewModel a: return new ShowPopupFeatureAction(a);
                case ZoomToActionViewModel a: return new ZoomToFeatureAction(a);
                default: return null;
            }
        }
    }
}
