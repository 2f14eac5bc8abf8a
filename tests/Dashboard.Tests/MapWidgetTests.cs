using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using Xunit;

namespace Dashboard.Tests
{
    public class MapWidgetTests
    {
        // The toolbar dialog offers the saved tool kinds that are exported as map tools, each under
        // its display name; a tool left unexported cannot be put on the toolbar. (The dialog itself
        // and the add-in catalog it composes need WPF, which Mono lacks.)
        [Fact]
        public void ToolbarDialogOffersEveryToolTheToolbarCanShowByName()
        {
            var offered = typeof(MapTool).GetCustomAttributes<KnownTypeAttribute>().Select(k => k.Type)
                .Where(t => t.GetCustomAttribute<ExportMapToolAttribute>() != null).OrderBy(t => t.Name).ToList();

            Assert.Equal(
                new[] { typeof(BasemapGalleryTool), typeof(BookmarksTool), typeof(ClearSelectionTool), typeof(DirectionsTool), typeof(LayerFilteringTool), typeof(MeasureTool), typeof(PlaceFinderTool), typeof(SelectTool) },
                offered);
            Assert.All(offered, t => Assert.False(string.IsNullOrEmpty(t.GetCustomAttribute<ExportMapToolAttribute>().DisplayName)));
        }
    }
}
