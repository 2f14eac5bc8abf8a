using System.IO;
using System.Reflection;
using ESRI.ArcGIS.AppCore.Widgets;
using Xunit;

namespace Dashboard.Tests
{
    public class SignInDialogsTests
    {
        // A refused sign-in signs out, and App.OnSignedOut removes the add-ins before any were loaded: an installed
        // add-in's folder is removed, and one that isn't there is reported. The add-in container that another test
        // may have built is put aside for the test, so it runs as before the add-ins load.
        [Fact]
        public void AddInRemovedBeforeAddInsLoad_RemovesItsFolder_AndReportsNoneLeft()
        {
            var container = typeof(AddInHelper).GetField("_container", BindingFlags.Static | BindingFlags.NonPublic);
            var loaded = container.GetValue(null);
            container.SetValue(null, null);
            var folder = AddInHelper.InstallFolder + "\\test-add-in";
            Directory.CreateDirectory(folder);
            try
            {
                Assert.True(AddInHelper.Remove("test-add-in"));
                Assert.False(Directory.Exists(folder));

                Assert.False(AddInHelper.Remove("test-add-in"));
            }
            finally
            {
                container.SetValue(null, loaded);
            }
        }
    }
}
