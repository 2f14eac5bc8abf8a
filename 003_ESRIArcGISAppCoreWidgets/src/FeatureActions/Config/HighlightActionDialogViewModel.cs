/*
 * Holds the update-extent choice for a highlight action while its dialog is open. The constructor
 * copies the action's current UpdateExtent, and the setter raises change notification through
 * SetProperty.
 */
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config
{
    using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

    internal class HighlightActionDialogViewModel : DialogViewModel
    {
        private UpdateExtentType _updateExtent;

        public HighlightActionDialogViewModel(HighlightAction action)
        {
            UpdateExtent = action.UpdateExtent;
        }

        public UpdateExtentType UpdateExtent
        {
            get { return _updateExtent; }
            set { SetProperty(ref _updateExtent, value, "UpdateExtent"); }
        }

        public UpdateExtentType[] UpdateExtentTypes
        {
            get
            {
                // A new array is built on each read, in the order None, Pan, Zoom.
                return new[] {UpdateExtentType.None, UpdateExtentType.Pan, UpdateExtentType.Zoom};
            }
        }
    }
}
