namespace ESRI.ArcGIS.AppCore.Widgets.Resources.Localization { static class StringResources { } }
namespace ESRI.ArcGIS.AppCore.Widgets.Resources { static class AppResources { } static class DialogResources { } }
namespace ESRI.ArcGIS.AppCore.Widgets.Properties { }
namespace ESRI.ArcGIS.AppCore.Resources.Localization { static class StringResources { } }
namespace ESRI.ArcGIS.AppCore.Resources { static class ResourceData { } }
