using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Custom;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.List;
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

        [Fact]
        public void ListNamesTheAddInsOfItsActionsForTheSavedView()
        {
            var list = new ListWidgetViewModel(new ListWidget
            {
                FeatureActions = new List<FeatureAction> { new AddinAction { AddinId = "addin1" } },
                DoubleClickFeatureAction = new AddinAction { AddinId = "addin2" }
            });

            // The operation view takes each string extension as an add-in id of the saved view.
            Assert.Equal(new object[] { "addin1", "addin2" }, list.Extensions);
        }

        // The add widget dialog's entry for a built-in widget, in a view with no data source and no map.
        private static WidgetItemViewModel Item(Type widget)
        {
            var container = new CompositionContainer(new TypeCatalog(widget));
            return new WidgetItemViewModel(container.GetExports<object, IWidgetMetadata>("ESRI.ArcGIS.OperationsDashboard.Widget").Single(), false, false);
        }

        [Fact]
        public void WidgetsThatNeedNoDataSourceAreAddedToAViewWithoutOneAndProvidersComeFirst()
        {
            Assert.True(Item(typeof(DescriptionWidget)).CanAdd);
            Assert.False(Item(typeof(ListWidget)).CanAdd);
            Assert.Equal(WidgetItemViewModel.WidgetItemPriority.High, Item(typeof(MapWidget)).SortPriority);
            Assert.Equal(WidgetItemViewModel.WidgetItemPriority.Low, Item(typeof(QueryWidget)).SortPriority);
        }
    }
}
