/*
 * Checks small helper classes against the running machine: drive usage, network rate text, a
 * Celsius-to-Fahrenheit conversion, the language-change event and the HID device scan. Several
 * results depend on the host's drives, network and USB devices, so the assertions check ranges and
 * formats rather than exact values.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using ZEUS_CAST.Class;
using ZEUS_CAST.Lang;
using ZEUS_CAST.Usb;

namespace ZEUS_CAST.Tests
{
    public class ClassTests
    {
        [Fact]
        public void DriveInfo_GivesEachReadyDriveWithItsUsedPercent()
        {
            Class_DriveInfo drives = new Class_DriveInfo();
            // Updata returns the drive count; GetNo(i) then selects one drive, setting the Name
            // and Load checked below.
            int count = drives.Updata();

            Assert.True(count > 0);
            for (int i = 0; i < count; i++)
            {
                drives.GetNo(i);
                DriveInfo drive = new DriveInfo(drives.Name);
                // Only ready drives are expected in the list.
                Assert.True(drive.IsReady);
                Assert.InRange(drives.Load, 0, 100);
                // Home draws the free part of its 280-wide bar from Load.
                Assert.InRange(280 - 280 * drives.Load / 100, 0, 280);
            }
        }

        [Fact]
        public void MonitorNetwork_FirstCallIsZeroThenARate()
        {
            MonitorNetwork network = new MonitorNetwork();

            // The first call is expected to give 0 Mbps for both; after 50 ms a second call must
            // give a whole or one-decimal Mbps figure.
            network.GetNet();
            Assert.Equal("0 Mbps", network.UpSpeed);
            Assert.Equal("0 Mbps", network.DownSpeed);

            Thread.Sleep(50);
            network.GetNet();
            Assert.Matches(new Regex(@"^\d+(\.\d)? Mbps$"), network.UpSpeed);
            Assert.Matches(new Regex(@"^\d+(\.\d)? Mbps$"), network.DownSpeed);
        }

        [Fact]
        public void Temperature_cTofTruncatesTowardZero()
        {
            Class_Temperature temperature = new Class_Temperature();

            // The expected values match c * 9 / 5 in integer arithmetic plus 32: 37 * 9 / 5 is 66,
            // giving 98, and -3 * 9 / 5 is -5, giving 27.
            Assert.Equal(212, temperature.cTof(100));
            Assert.Equal(98, temperature.cTof(37));
            Assert.Equal(27, temperature.cTof(-3));
        }

        [Fact]
        public void ChangeInfoClick_ReachesItsSubscriber()
        {
            string got = null;
            ChangeInfoClick.LanguageChangeHandler handler = code => got = code;
            ChangeInfoClick.OnLanguageChange += handler;
            try
            {
                ChangeInfoClick.ChangeLanguagePublish("zh-TW");
            }
            finally
            {
                // The event is static, so the handler is removed even if publishing throws,
                // keeping it from reaching later tests.
                ChangeInfoClick.OnLanguageChange -= handler;
            }
            Assert.Equal("zh-TW", got);
        }

        [Fact]
        public void UsbOnline_FindRescansInsteadOfAdding()
        {
            USB_Online online = new USB_Online();

            // Two calls must give the same count, so Find rebuilds ListHIDPorts rather than
            // appending; each PID must be four upper-case hex digits.
            online.Find();
            int count = online.ListHIDPorts.Count;
            online.Find();

            Assert.Equal(count, online.ListHIDPorts.Count);
            foreach (USB_Online.HIDPort port in online.ListHIDPorts)
            {
                Assert.Matches(new Regex("^[0-9A-F]{4}$"), port.PID);
            }
        }
    }
}
