using System.Diagnostics.CodeAnalysis;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
}
