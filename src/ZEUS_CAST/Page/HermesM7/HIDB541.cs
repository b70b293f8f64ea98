using GallaRo;

namespace ZEUS_CAST.Page.HermesM7
{
    /// <summary>
    /// The mouse's wired side (PID B541) over HID, with the firmware version its USB listing gave.
    /// </summary>
    public class HIDB541 : HidTool
    {
        public int FirmwareVer_H;
        public int FirmwareVer_L;

        public HIDB541(string FileName, HookHidToMain hookHidToMain, int VerH, int VerL)
        {
            Create_AD(FileName);
            this.hookHidToMain = hookHidToMain;
            FirmwareVer_H = VerH;
            FirmwareVer_L = VerL;
        }
    }
}
