/*
 * Lets the host run an add-in IFeatureAction as one of its own feature actions. Each call hands
 * the action the public facade of the host's data source, which FacadeFactory.Instance keeps one
 * per source. Configure finds the owner's window through DialogManager before forwarding the call.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.OperationsDashboard.Adapters
{
    /// <summary>
    /// Lets the host run an add-in IFeatureAction on a feature of one of its data sources.
    /// </summary>
    class FeatureActionAdapter : AppCore.Widgets.IFeatureActionAdapter
    {
        private readonly IFeatureAction _action;

        public FeatureActionAdapter(IFeatureAction action)
        {
            _action = action;
        }

        public object Action
        {
            get { return _action; }
        }

        public bool CanExecute(AppCore.Widgets.DataSource dataSource, Graphic feature)
        {
            // FindDataSource gives the same facade each time for the same source, so the action
            // sees one object across CanExecute and Execute.
            return _action.CanExecute(FacadeFactory.Instance.FindDataSource(dataSource), feature);
        }

        public void Execute(AppCore.Widgets.DataSource dataSource, Graphic feature)
        {
            _action.Execute(FacadeFactory.Instance.FindDataSource(dataSource), feature);
        }

        public bool CanConfigure
        {
            get { return _action.CanConfigure; }
        }

        public bool Configure(ViewModel owner)
        {
            // The add-in gets the window that shows the owner view model.
            return _action.Configure(DialogManager.FindWindow(owner));
        }
    }
}
