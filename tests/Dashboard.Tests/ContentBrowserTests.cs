using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.ContentBrowser;
using ESRI.ArcGIS.Client.Portal;
using Xunit;

namespace Dashboard.Tests
{
    [Collection("Portal")]
    public class ContentBrowserTests
    {
        // The test portal, and the tester's content: a web map and a feature service in the root folder.
        private static string Answer(System.Net.HttpListenerRequest request, string body, string url)
        {
            switch (request.Url.AbsolutePath.TrimEnd('/'))
            {
                case "/sharing/rest/content/users/tester":
                    return "{\"folders\":[],\"items\":[{\"id\":\"map1\",\"title\":\"City map\",\"type\":\"Web Map\",\"owner\":\"tester\",\"description\":\"Streets and parks\"}," +
                        "{\"id\":\"fs1\",\"title\":\"Parcels\",\"type\":\"Feature Service\",\"owner\":\"tester\"}]}";
                case "/sharing/rest/community/users/tester/tags":
                    return "{\"tags\":[]}";
                case "/sharing/rest/community/users/tester":
                    return "{\"username\":\"tester\",\"groups\":[]}";
                case "/sharing/rest/search":
                    return "{\"total\":1,\"start\":1,\"num\":1,\"nextStart\":-1,\"results\":[{\"id\":\"map1\",\"title\":\"City map\",\"type\":\"Web Map\",\"owner\":\"tester\"}]}";
            }
            return TestPortal.Answer(request, body, url);
        }

        // Choosing a web map as the map dialog does: My content lists the user's web maps, the list's selection shows in
        // the item details (their description view follows it), and a double-click on one (the list's
        // ItemViewModel.Open) chooses it and closes the browser with OK.
        [Fact]
        public async Task MyContent_ListsTheUsersWebMaps_TheSelectionShowsInTheDetails_ADoubleClickChoosesOne()
        {
            PortalListener listener = null;
            using (listener = new PortalListener((request, body, response) => Answer(request, body, listener.Url)))
            {
                TestPortal.Use(listener);
                Assert.True(await Portal.SignIn("tester", "secret", false));

                var dialog = new ContentBrowserDialogViewModel(ItemType.WebMap);
                var myContent = Assert.IsType<MyContentViewModel>(dialog.ActivePanel);
                for (var i = 0; i < 100 && myContent.Items == null; i++)
                    await Task.Delay(50);

                var item = Assert.IsType<ItemViewModel>(Assert.Single(myContent.Items));
                var changed = new System.Collections.Concurrent.ConcurrentQueue<string>();
                dialog.ItemDetails.PropertyChanged += (s, e) => changed.Enqueue(e.PropertyName);
                myContent.SelectedItem = item;
                item.Open();

                Assert.Contains("Description", changed);
                Assert.Equal("Streets and parks", dialog.ItemDetails.Description);
                // The details look up the item's folder (the user's root, named after its owner) before the portal goes.
                for (var i = 0; i < 100 && dialog.ItemDetails.FolderName == null; i++)
                    await Task.Delay(50);
                Assert.Equal("tester", dialog.ItemDetails.FolderName);

                Assert.True(dialog.DialogResult);
                Assert.Equal("map1", dialog.SelectedItem.Id);
            }
        }

        // A search by a user who is in no group: the portal's results are listed, and no "my groups" filter (it would
        // hold no group) is offered.
        [Fact]
        public async Task Search_ListsThePortalsResults_AndOffersNoGroupFilterToAUserInNoGroup()
        {
            PortalListener listener = null;
            using (listener = new PortalListener((request, body, response) => Answer(request, body, listener.Url)))
            {
                TestPortal.Use(listener);
                Assert.True(await Portal.SignIn("tester", "secret", false));

                var dialog = new ContentBrowserDialogViewModel(ItemType.WebMap) { SearchText = "city" };
                dialog.Search();
                var search = Assert.IsType<SearchResultsViewModel>(dialog.ActivePanel);
                for (var i = 0; i < 100 && search.Items == null; i++)
                    await Task.Delay(50);

                Assert.Equal("map1", Assert.IsType<ItemViewModel>(Assert.Single(search.Items)).Item.Id);
                Assert.DoesNotContain(search.FilterOptions, f => f.Caption == ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources.ResultsFromMyGroups);
            }
        }
    }
}
