using System.Collections.ObjectModel;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// The features a map popup shows; a feature refreshed out of the map is removed from it.
    /// </summary>
    internal class FeaturePopupResult : ObservableCollection<Graphic>
    {
    }
}
