using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Custom;
using Xunit;

namespace Dashboard.Tests
{
    // The chart widgets (their models keep WPF colours), the query parameters (a WPF value converter) and add-in
    // widgets (configured with a Window) can't be loaded under Mono, which has no PresentationCore or PresentationFramework.
    public class WidgetViewModelTests
    {
        [Fact]
        public void CustomWidgetWhoseAddInIsMissingConsumesNoDataSource()
        {
            // A saved custom widget whose add-in type is missing is read into a widget with no adapter (Mono
            // can't run the read itself: it starts the add-in composition, which loads WPF).
            var widget = new CustomWidgetViewModel(new CustomWidget { Id = "w1" });

            // As the operation view asks each widget when a data source is updated.
            Assert.False(widget.ConsumesDataSource("source"));
        }
    }
}
