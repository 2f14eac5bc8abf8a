using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Xunit;

namespace Dashboard.Tests
{
    // The views are WPF types, which Mono can't load: their names are read from the assemblies' metadata.
    public class ViewsTests
    {
        private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(ViewsTests).Assembly.CodeBase).LocalPath);

        private static HashSet<string> TypeNames(params string[] files)
        {
            var names = new HashSet<string>();
            foreach (var file in files)
                using (var pe = new PEReader(File.OpenRead(Path.Combine(Bin, file))))
                {
                    var md = pe.GetMetadataReader();
                    foreach (var handle in md.TypeDefinitions)
                    {
                        var type = md.GetTypeDefinition(handle);
                        names.Add(md.GetString(type.Namespace) + "." + md.GetString(type.Name));
                    }
                }
            return names;
        }

        // Each view model that the program's jobs show (window content, backstage panel, operation view
        // parts, dialogs) has the view ViewLocator looks for: its full name less "Model", in any assembly.
        [Fact]
        public void ViewModelsTheProgramShowsHaveTheirViews()
        {
            var names = TypeNames("ESRI.ArcGIS.AppCore.dll", "ESRI.ArcGIS.AppCore.Widgets.dll", "OperationsDashboard.exe");
            var shown = new[]
            {
                "ESRI.ArcGIS.OperationsDashboard.Internal.MainViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Backstage.BackstageViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Backstage.OpenPanelViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Backstage.NewPanelViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Backstage.SharePanelViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Backstage.SharePeoplePanelViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Backstage.PortalItemDetailsViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs.AboutDialogViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs.LoadOperationViewDialogViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs.WarningDialogViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs.RefreshSettingsDialogViewModel",
                "ESRI.ArcGIS.OperationsDashboard.Internal.MenuBarViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.WidgetContainerViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.Dialogs.PromptToSaveDialogViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.Dialogs.ProgressDialogViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.Dialogs.DependentWidgetsDialogViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.Widgets.Query.QueryParameterViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector.DataSourceSelectorViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.Widgets.Description.Config.DescriptionDialogViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config.HighlightActionDialogViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Dialogs.ChooseRecipientDialogViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin.AddinWidgetToolbarViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.ContentBrowserDialogViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.MyContentViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.RecentViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.GroupsViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.SearchResultsViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.ItemViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.MoreItemsViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.ItemOverviewViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.ItemDetailsViewModel",
                "ESRI.ArcGIS.AppCore.Widgets.ContentBrowser.ItemDetailsDialogViewModel",
            };

            Assert.Equal(new string[0], shown.Where(vm => !names.Contains(vm)));
            Assert.Equal(new string[0], shown.Select(vm => vm.Substring(0, vm.Length - "Model".Length)).Where(view => !names.Contains(view)));
        }

        // App.InstallRuntime looks for the runtime folder beside the exe before the licence is set.
        [Fact]
        public void TheBuildPutsTheRuntimeFolderBesideTheProgram()
        {
            var configuration = new DirectoryInfo(Bin).Parent.Name;
            var root = new DirectoryInfo(Bin);
            while (!File.Exists(Path.Combine(root.FullName, "Dashboard.sln")))
                root = root.Parent;

            Assert.True(Directory.Exists(Path.Combine(root.FullName, "005_ESRIArcGISOperationsDashboardInt", "src", "bin",
                configuration, "net48", "ArcGISRuntime10.2.5")));
        }

        // A portalUrl in the program's config turns off the portal choice and the /portalUrl option.
        [Fact]
        public void TheProgramsConfigLeavesThePortalToChoose()
        {
            var settings = ConfigurationManager.OpenExeConfiguration(Path.Combine(Bin, "OperationsDashboard.exe")).AppSettings.Settings;

            Assert.NotNull(settings["termsOfUse"]);
            Assert.Null(settings["portalUrl"]);
        }
    }
}
