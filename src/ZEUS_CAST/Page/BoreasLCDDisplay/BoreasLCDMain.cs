using GASerialControl;
using ZEUS_CAST.Page.ChioneLCDDisplay;

namespace ZEUS_CAST.Page.BoreasLCDDisplay
{
    /// <summary>
    /// The BOREAS LCD (272x480) page (Style 2).
    /// </summary>
    public class BoreasLCDMain : LCDMain
    {
        public BoreasLCDMain(SerialMessenger messenger, Main main) : base(messenger, main, 2, "BoreasLCDMain")
        {
        }
    }
}
