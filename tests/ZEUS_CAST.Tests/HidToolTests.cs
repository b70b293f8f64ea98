/*
 * Checks HidTool's check-byte calculation on two nine-byte reports and its write-then-read round
 * trip of a User.Control settings file.
 */
using System.IO;
using CHIONE_CAST_LITE.Note;
using GallaRo;
using Xunit;

namespace ZEUS_CAST.Tests
{
    public class HidToolTests
    {
        [Fact]
        public void SCE_GivesUSB_30HsFixedCheckByte()
        {
            // Nine bytes with only bytes 1 and 8 set; the expected result equals the value already
            // in byte 8.
            byte[] report = { 0, 48, 0, 0, 0, 0, 0, 0, 207 };
            Assert.Equal(207, new HidTool().SCE(report));
        }

        [Fact]
        public void SCE_LeavesByte8Out_SoStopThreadsSecondSendKeepsIt()
        {
            HidTool tool = new HidTool();
            byte[] array = { 0, 97, 0, 0, 0, 0, 0, 0, 0 };
            // Storing the result in byte 8 and computing again gives the same value, so byte 8
            // does not feed into it.
            array[8] = tool.SCE(array);
            Assert.Equal(0x9E, array[8]);
            array[8] = tool.SCE(array);
            Assert.Equal(0x9E, array[8]);
        }

        [Fact]
        public void FileWriteThenFileRead_RoundTripsUserSettings_AndMissingFileGivesNull()
        {
            // A random temporary name keeps runs apart; the file is deleted before the final check
            // reads the same path again and expects null.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".uo");
            User.Control c = new User.Control() { Scale = true, FanSpeedSwich = true, FanSpeedRPM = 1800, PumpSpeedRPM = 2300, PumpSpeedName = "Pump" };
            Assert.True(HidTool.FileWrite(path, c));
            User.Control back = HidTool.FileRead<User.Control>(path);
            File.Delete(path);

            // PumpSpeedSwich was never set, so it must come back false.
            Assert.True(back.Scale && back.FanSpeedSwich && !back.PumpSpeedSwich);
            Assert.Equal(1800, back.FanSpeedRPM);
            Assert.Equal(2300, back.PumpSpeedRPM);
            Assert.Equal("Pump", back.PumpSpeedName);
            Assert.Null(HidTool.FileRead<User.Control>(path));
        }
    }
}
