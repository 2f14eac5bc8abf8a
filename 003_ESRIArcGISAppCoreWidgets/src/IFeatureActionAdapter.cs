using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Adapts a plugged in feature action
    /// </summary>
    internal interface IFeatureActionAdapter
    {
        /// <summary>
        /// The wrapped plug-in object, left untyped.
        /// </summary>
        object Action { get; }

        /// <summary>
        /// CanExecute is evaluated per feature and data source, so an action can be offered for
        /// some features and not others.
        /// </summary>
        bool CanExecute(DataSource dataSource, Graphic feature);

        void Execute(DataSource dataSource, Graphic feature);

        bool CanConfigure { get; }

        /// <summary>
        /// Configure is only meaningful when CanConfigure is true.
        /// </summary>
        bool Configure(ViewModel owner);
    }

    /// <summary>
    /// Metadata exported with a feature action
    /// </summary>
    public interface IFeatureActionMetadata
    {
        /// <summary>
        /// DefaultValue attributes give MEF metadata a value when an export does not declare one.
        /// </summary>
        string DisplayName { get; }

        [DefaultValue(null)]
        string Description { get; }

        [DefaultValue(null)]
        string ImagePath { get; }
    }
}
