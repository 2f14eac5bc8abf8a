using ESRI.ArcGIS.AppCore.Widgets;
using Xunit;

namespace Dashboard.Tests
{
    public class SignInDialogsTests
    {
        // A refused sign-in signs out, and App.OnSignedOut removes the add-ins before any were loaded.
        [Fact]
        public void AddInRemovedBeforeAddInsLoadReportsNoFolder()
        {
            Assert.False(AddInHelper.Remove("no-such-add-in"));
        }
    }
}
