using Xunit;

namespace LorreZo.Tests
{
    public class StartTests
    {
        [Fact]
        public void Civil3D2014LoadsSilentlyAndOtherHostsAreRefused()
        {
            var ok = new Host("19.1", civil3d: true);
            Assert.True(ok.Loaded);
            Assert.DoesNotContain("Warning", ok.Output);

            foreach (var refused in new[] { new Host("18.2", civil3d: true), new Host("19.1", civil3d: false) })
            {
                Assert.False(refused.Loaded);
                Assert.Contains("Warning: Cannot load SmartC3DBase191.dll. It was written for Civil 3D 2014.", refused.Output);
            }
        }
    }
}
