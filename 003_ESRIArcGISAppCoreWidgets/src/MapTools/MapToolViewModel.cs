/*
 * Abstract base for map tool view models: it pairs a MapTool model with the map widget the tool
 * acts on and gives subclasses no-op defaults for Activate and Deactivate and a default of no
 * configuration.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.Client.Toolkit.DataSources;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools {
    internal abstract class MapToolViewModel : ViewModel {
        private MapWidgetViewModel _mapWidget;

        /// <summary>
        /// Tool is set before MapWidget because the MapWidget setter is virtual and an override
        /// runs during this constructor, where it may read Tool.
        /// </summary>
        protected MapToolViewModel(MapWidgetViewModel mapWidget, MapTool tool) {
            Tool = tool;
            MapWidget = mapWidget;
        }

        public MapTool Tool { get; protected set; }

        public virtual MapWidgetViewModel MapWidget {
            get {
                return _mapWidget;
            }
            set {
                SetProperty(ref _mapWidget, value, "MapWidget");
            }
        }

        /// <summary>
        /// Attaches the tool to the defined MapWidget.
        /// </summary>
        public virtual void Activate() {
        }

        /// <summary>
        /// Detaches the tool from the MapWidget.
        /// </summary>
        public virtual void Deactivate() {
        }

        /// <summary>
        /// By default a tool reports no configuration, and Configure returns true without showing
        /// anything.
        /// </summary>
        public virtual bool CanConfigure {
            get {
                return false;
            }
        }

        public virtual bool Configure(ViewModel owner) {
            return true;
        }
    }
}
