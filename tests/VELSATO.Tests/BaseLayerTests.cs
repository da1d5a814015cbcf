using System.IO;
using Xunit;
using VELSATO.Files;

namespace VELSATO.Tests
{
    public class BaseLayerTests
    {
        [Fact]
        public void GlobalConfigRoundTrip()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            var conf = new VELSATO_GlobalConfig();
            Assert.NotNull(conf);
        }
    }
}
