using RalneLio;
using Xunit;

namespace RalneLio.Tests
{
    public class CommandTests
    {
        [Fact]
        public void IeeeRoundTrip()
        {
            Assert.Equal(12.5f, CommandDef.TMS2IEEE(CommandDef.IEEE2TMS(12.5f)));
        }
    }
}
