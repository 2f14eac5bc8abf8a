using System.ComponentModel;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Adapts a plugged in map tool
    /// </summary>
    internal interface IMapToolAdapter
    {
        /// <summary>
        /// The element the host places in the toolbar.
        /// </summary>
        FrameworkElement Visual { get; }

        /// <summary>
        /// The map the tool operates on, set by the host.
        /// </summary>
        MapWidgetViewModel MapWidget { get; set; }

        void Activate();

        void Deactivate();

        bool CanConfigure { get; }

        /// <summary>
        /// Configure is only meaningful when CanConfigure is true.
        /// </summary>
        bool Configure(ViewModel owner);
    }

    /// <summary>
    /// Metadata exported with a map tool
    /// </summary>
    public interface IMapToolMetadata
    {
        /// <summary>
        /// Description and ImagePath default to null when an export leaves them out.
        /// </summary>
        string DisplayName { get; }

        [DefaultValue(null)]
        string Description { get; }

        [DefaultValue(null)]
        string ImagePath { get; }
    }

    /// <summary>
    /// Adapts a map toolbar
    /// </summary>
    internal interface IMapToolbarAdapter
    {
        void Activate();

        void Deactivate();

        FrameworkElement Visual { get; }
    }
}
