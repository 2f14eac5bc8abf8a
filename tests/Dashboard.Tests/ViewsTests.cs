/*
 * Checks rules of the built program without loading its types: every view model it shows has a
 * matching view, the runtime folder sits where the program looks for it, and the config leaves the
 * portal to choose. ViewModelNames reads type names straight from each assembly's metadata with
 * PEReader. It fills a set of all type names while returning the view-model candidates. The first
 * test removes NotShown from those candidates and checks that each remaining name, less Model, is
 * in the set. All three tests find the program's files in Bin, the folder holding the test
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Xunit;

namespace Dashboard.Tests
{
    // The views are WPF types, which Mono can't load: their names are read from the assemblies' metadata.
    public class ViewsTests
    {
        /// <summary>
        /// CodeBase is a file URI; LocalPath turns it into a file path, and its directory is where
        /// the program's built files are looked up.
        /// </summary>
        private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(ViewsTests).Assembly.CodeBase).LocalPath);

        // The view models of the program's assemblies: "Namespace.Name" of each top-level class that isn't abstract.
        private static List<string> ViewModelNames(HashSet<string> names, params string[] files)
        {
            var viewModels = new List<string>();
            foreach (var file in files)
                using (var pe = new PEReader(File.OpenRead(Path.Combine(Bin, file))))
                {
                    var md = pe.GetMetadataReader();
                    // Every type definition goes into names, so a view is found in any of the
                    // listed assemblies, not only in the one holding its view model.
                    foreach (var handle in md.TypeDefinitions)
                    {
                        var type = md.GetTypeDefinition(handle);
                        // Names take the same namespace-dot-name form as the strings in NotShown,
                        // so the two can be compared directly.
                        var name = md.GetString(type.Namespace) + "." + md.GetString(type.Name);
                        names.Add(name);
                        // A nil declaring type means the type is top-level. Interfaces carry the
                        // Abstract flag in metadata, so an interface ending in ViewModel is
                        // skipped as well.
                        if (name.EndsWith("ViewModel") && type.GetDeclaringType().IsNil && (type.Attributes & TypeAttributes.Abstract) == 0)
                            viewModels.Add(name);
                    }
                }
            return viewModels;
        }

        // The view models that no code shows through ViewLocator: a list's items drawn by its ItemTemplate, the feature
        // actions (menu entries), and the bases whose subclasses are shown.
        private static readonly string[] NotShown =
        {
            // bases
            "ESRI.ArcGIS.AppCore.Infrastructure.Framework.ViewModel",
            "ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure.MeasureViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram.HistogramChartViewModel",
            // feature actions
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.AddinActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.CustomActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.DirectionsFromActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.DirectionsToActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.FollowActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.HighlightActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.PanToActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.SelectActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.SendToChatActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.ShowPopupActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.ZoomToActionViewModel",
            // list items
            "ESRI.ArcGIS.AppCore.ContentBrowser.PortalFolderViewModel",
            "ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Dialogs.CoordinateNotationViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Dialogs.DataSourceViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Dialogs.DependentWidgetViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Dialogs.FeatureServiceDataLayerViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Dialogs.WidgetItemViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Dialogs.ChooseRecipientViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering.QueryCollectionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering.QueryViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder.Config.CoordinateNotationItemViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder.PlaceFinderGraphicResultViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder.PlaceFinderLocationResultViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom.OccupantViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChooseContactViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History.ChatFeatureActionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars.PendingGraphicViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.CustomDataSourceViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.DataSourceViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.GroupDataLayerViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.LayerViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.MapViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.ServiceDataViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.WidgetViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FeatureActionListItemViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FeaturePanels.FeatureViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FeaturePanels.MediaViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FieldViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config.FieldInfoViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config.FieldListViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config.TitleAndDescriptionViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator.Config.IndicatorPreviewViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.List.ListItemViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config.MapDynamicMapServiceViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config.MapFeatureLayerViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config.ToolItemViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart.ChartDataElementViewModel",
            "ESRI.ArcGIS.AppCore.Widgets.Widgets.Query.QueryViewModel",
            "ESRI.ArcGIS.OperationsDashboard.Internal.Backstage.ReferencedItemViewModel",
            "ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs.WarningItemViewModel",
            "ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels.TabletPanelElementViewModel",
        };

        // Each view model that the program shows (window content, backstage panel, operation view parts, widgets,
        // dialogs) has the view ViewLocator looks for: its full name less "Model", in any assembly.
        [Fact]
        public void ViewModelsTheProgramShowsHaveTheirViews()
        {
            // names is filled as a side effect of reading the assemblies, and afterwards it is
            // searched for the views.
            var names = new HashSet<string>();
            // Except also drops duplicate names, since it yields distinct values.
            var shown = ViewModelNames(names, "ESRI.ArcGIS.AppCore.dll", "ESRI.ArcGIS.AppCore.Widgets.dll", "OperationsDashboard.exe",
                "ESRI.ArcGIS.OperationsDashboard.dll").Except(NotShown).ToList();

            // This guards against a read that finds nothing: without a known view model among
            // those shown, an empty list would pass the next check.
            Assert.Contains("ESRI.ArcGIS.OperationsDashboard.Internal.DesktopOperationViewModel", shown);
            // Cutting Model from the end gives the view's name, so DesktopOperationViewModel gives
            // DesktopOperationView. Comparing with an empty array makes a failure list every view
            // model whose view is missing.
            Assert.Equal(new string[0], shown.Select(vm => vm.Substring(0, vm.Length - "Model".Length)).Where(view => !names.Contains(view)));
        }

        // App.InstallRuntime looks for the runtime folder beside the exe before the licence is set.
        [Fact]
        public void TheBuildPutsTheRuntimeFolderBesideTheProgram()
        {
            // Bin's parent names the build configuration, so bin/Debug/net48 gives Debug, and the
            // expected path follows the same configuration.
            var configuration = new DirectoryInfo(Bin).Parent.Name;
            var root = new DirectoryInfo(Bin);
            // Walks up from Bin to the folder holding Dashboard.sln; if none is found, Parent
            // becomes null and the loop throws.
            while (!File.Exists(Path.Combine(root.FullName, "Dashboard.sln")))
                root = root.Parent;

            // The runtime folder is expected in the program project's own bin output, for the same
            // configuration and net48, rather than in the test's Bin.
            Assert.True(Directory.Exists(Path.Combine(root.FullName, "005_ESRIArcGISOperationsDashboardInt", "src", "bin",
                configuration, "net48", "ArcGISRuntime10.2.5")));
        }

        // A portalUrl in the program's config turns off the portal choice and the /portalUrl option.
        [Fact]
        public void TheProgramsConfigLeavesThePortalToChoose()
        {
            // Given the exe's path, OpenExeConfiguration reads the .exe.config file beside it in
            // Bin.
            var settings = ConfigurationManager.OpenExeConfiguration(Path.Combine(Bin, "OperationsDashboard.exe")).AppSettings.Settings;

            // A present termsOfUse shows the right config file was read, so the missing portalUrl
            // is a real absence and not an empty config.
            Assert.NotNull(settings["termsOfUse"]);
            Assert.Null(settings["portalUrl"]);
        }
    }
}
