using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config
{
    /// <summary>
    /// A layer field with its popup settings (label, visibility) in the feature details dialog.
    /// </summary>
    internal class FieldInfoViewModel : ViewModel
    {
        public FieldInfoViewModel(Field field, FieldInfo fieldInfo)
        {
            Field = field;
            FieldInfo = fieldInfo;
        }

        public Field Field { get; private set; }

        public FieldInfo FieldInfo { get; private set; }
    }
}
