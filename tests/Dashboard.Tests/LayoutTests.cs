/*
 * Checks reading and saving of dashboard layouts and data-source types through the AppCore
 * helpers. The first test reads a desktop layout whose root is a split container holding a widget
 * and a nested container, plus one floating window. It then compares the resulting object tree and
 * the saved JSON. The second test asks the serializer's ResolveType which type each saved type
 * name selects.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using Xunit;

namespace Dashboard.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void DesktopLayoutWithAContainerRootIsReadBackWholeAndSavedAsRead()
        {
            const string json = "{\"version\":\"1.2\",\"desktopLayout\":{\"root\":{\"type\":\"container\",\"orientation\":\"horizontal\",\"sizes\":[2,1],"
                + "\"children\":[{\"type\":\"widget\",\"widgetId\":\"map\"},{\"type\":\"container\",\"orientation\":\"vertical\",\"sizes\":[1,1],"
                + "\"children\":[{\"type\":\"widget\",\"widgetId\":\"list\"},{\"type\":\"widget\",\"widgetId\":\"gauge\"}]}]},"
                + "\"windows\":[{\"position\":\"10,20\",\"size\":\"400,400\",\"content\":{\"type\":\"widget\",\"widgetId\":\"chart\"}}]}}";

            // Only read.Layout is saved, so the saved text is the layout object alone, without the
            // version or the desktopLayout wrapper, as the expected string shows.
            var read = (OperationView)AppCore.ReadObject(typeof(OperationView), json);
            var saved = AppCore.SaveObject(read.Layout);

            // A node of type container becomes a SplitContainerDockingContent and a widget node
            // becomes a WidgetDockingContent; orientation strings map to the enum, and sizes map
            // to doubles, so [2,1] becomes 2.0 and 1.0.
            var root = Assert.IsType<SplitContainerDockingContent>(read.Layout.Root);
            Assert.Equal(SplitContainerOrientation.Horizontal, root.Orientation);
            Assert.Equal(new[] { 2.0, 1.0 }, root.Sizes);
            Assert.Equal("map", Assert.IsType<WidgetDockingContent>(root.Children[0]).WidgetId);
            var column = Assert.IsType<SplitContainerDockingContent>(root.Children[1]);
            Assert.Equal(SplitContainerOrientation.Vertical, column.Orientation);
            Assert.Equal("gauge", Assert.IsType<WidgetDockingContent>(column.Children[1]).WidgetId);
            Assert.Equal("chart", ((WidgetDockingContent)read.Layout.Windows[0].Layout).WidgetId);
            // The expected text fixes the saved key order: each node writes its own properties
            // before its type key, and the window keeps its position and size strings unchanged.
            Assert.Equal("{\"root\":{\"orientation\":\"horizontal\",\"children\":[{\"widgetId\":\"map\",\"type\":\"widget\"},{\"orientation\":\"vertical\",\"children\":["
                + "{\"widgetId\":\"list\",\"type\":\"widget\"},{\"widgetId\":\"gauge\",\"type\":\"widget\"}],\"sizes\":[1,1],\"type\":\"container\"}],\"sizes\":[2,1],\"type\":\"container\"},"
                + "\"windows\":[{\"position\":\"10,20\",\"size\":\"400,400\",\"content\":{\"widgetId\":\"chart\",\"type\":\"widget\"}}]}", saved);
        }

        [Fact]
        public void SelectionDataSourceIsReadAsItsOwnTypeBesideAFeatureLayerSource()
        {
            // Mono can't build a FeatureSelectionDataSource (its thumbnail is a PresentationCore
            // image), so the test stops at the type the reader picks for each saved "type".
            var selection = AppCore.Call(typeof(JsonSerializer), "ResolveType", typeof(DataSource), new Dictionary<string, object> { { "type", "selectionDataSource" } });
            // ResolveType is called by name through AppCore.Call, with the base type and the saved
            // object's fields, here only its type key.
            var featureLayer = AppCore.Call(typeof(JsonSerializer), "ResolveType", typeof(DataSource), new Dictionary<string, object> { { "type", "featureLayerDataSource" } });

            Assert.Equal(typeof(FeatureSelectionDataSource), selection);
            Assert.Equal(typeof(FeatureLayerDataSource), featureLayer);
        }
    }
}
