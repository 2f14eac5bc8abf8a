using System.Windows;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// Something done with a feature the user picked in a widget.
    /// </summary>
    public interface IFeatureAction
    {
        bool CanConfigure { get; }

        bool Configure(Window owner);

        bool CanExecute(DataSource dataSource, Graphic feature);

        void Execute(DataSource dataSource, Graphic feature);
    }
}
