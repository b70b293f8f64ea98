/*
 * Deserialises the panel's device-information JSON into GAFWupdate.MyFWInfoData and checks that
 * each field is mapped from its lower-case key.
 */
using GallaRo;
using Newtonsoft.Json;
using Xunit;

namespace ZEUS_CAST.Tests
{
    public class GAFWupdateTests
    {
        // The panel's 201 answer as AdvSetupTheme and the LCD page read it.
        [Fact]
        public void DeviceInfo_ReadsFields_AndAbsentSpaceLogoTimeoutAreMinusOne()
        {
            // A full answer maps each lower-case key onto its property, sn onto SN included.
            GAFWupdate.MyFWInfoData full = JsonConvert.DeserializeObject<GAFWupdate.MyFWInfoData>(
                "{\"version\":{\"app\":\"1.2.3\",\"firmware\":\"4.5\",\"hardware\":\"B\"},\"brightness\":80,\"degree\":90,\"space\":2048,\"logo\":2,\"timeout\":0,\"sn\":\"X1\"}");
            Assert.Equal("1.2.3", full.Version.App);
            Assert.Equal(80, full.Brightness);
            Assert.Equal(90, full.Degree);
            Assert.Equal(2048, full.Space);
            Assert.Equal(2, full.Logo);
            Assert.Equal(0, full.Timeout);
            Assert.Equal("X1", full.SN);

            // With only version.app present, the absent space, logo and timeout come back as -1,
            // which tells them apart from a real 0, and the absent firmware string as null.
            GAFWupdate.MyFWInfoData bare = JsonConvert.DeserializeObject<GAFWupdate.MyFWInfoData>("{\"version\":{\"app\":\"1.0\"}}");
            Assert.Equal(-1, bare.Space);
            Assert.Equal(-1, bare.Logo);
            Assert.Equal(-1, bare.Timeout);
            Assert.Null(bare.Version.Firmware);
        }
    }
}
