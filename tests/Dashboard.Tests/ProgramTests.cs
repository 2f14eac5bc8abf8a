using Xunit;

namespace Dashboard.Tests
{
    // Most of part 005 cannot load under Mono: OperationViewModel has a WPF field, the save panel keeps
    // ImageSource fields and a tablet panel slot subscribes to the main view model on construction.
    public class ProgramTests
    {
        [Fact]
        public void CommandLineOptionsAreFoundByWholeName()
        {
            var util = AppCore.Type("Infrastructure.Common.Util");
            var args = new[] { "/addinpathx:D:\\y", "/addinpath:C:\\x", "/debugUrl" };

            Assert.Equal("C:\\x", AppCore.Call(util, "GetCommandLineOption", "addinpath", args));
            Assert.Equal("", AppCore.Call(util, "GetCommandLineOption", "debugurl", args));
            Assert.Null(AppCore.Call(util, "GetCommandLineOption", "addinpat", args));
            Assert.Null(AppCore.Call(util, "GetCommandLineOption", "open", args));
        }
    }
}
