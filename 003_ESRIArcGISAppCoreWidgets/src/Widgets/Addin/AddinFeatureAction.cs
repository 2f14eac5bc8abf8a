using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin
{
    /// <summary>
    /// A feature action as the web add-in sees it: its id, to run it back, and the name to show.
    /// </summary>
    internal class AddinFeatureAction
    {
        public AddinFeatureAction(FeatureAction action)
        {
            id = action.Id;
            name = action.GetDisplayName();
        }

        public string id { get; private set; }

        public string name { get; private set; }
    }
}
