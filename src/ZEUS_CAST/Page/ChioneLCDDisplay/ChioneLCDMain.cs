using GASerialControl;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// The CHIONE LCD (480x480) page (Style 1).
    /// </summary>
    public class ChioneLCDMain : LCDMain
    {
        public ChioneLCDMain(SerialMessenger messenger, Main main) : base(messenger, main, 1, "ChioneLCDMain")
        {
        }
    }
}
