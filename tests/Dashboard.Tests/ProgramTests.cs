using Xunit;

namespace Dashboard.Tests
{
    // Most of part 005 cannot load under Mono: OperationViewModel has a WPF field, the save panel keeps
    // ImageSource fields and a tablet panel slot subscribes to the main view model on construction.
    public class ProgramTests
    {
        [Fact]
        public void CommandLineOptionsNotGivenReadAsAbsent()
        {
            var util = AppCore.Type("Infrastructure.Common.Util");

            Assert.False((bool)AppCore.Call(util, "HasCommandLineOption", "debugUrl"));
            Assert.Null(AppCore.Call(util, "GetCommandLineOption", "open"));
        }
    }
}
