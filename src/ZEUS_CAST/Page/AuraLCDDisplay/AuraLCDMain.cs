using GASerialControl;
using ZEUS_CAST.Page.ChioneLCDDisplay;

namespace ZEUS_CAST.Page.AuraLCDDisplay
{
    /// <summary>
    /// The AURA LCD (480x480) page (Style 3).
    /// </summary>
    public class AuraLCDMain : LCDMain
    {
        public AuraLCDMain(SerialMessenger messenger, Main main) : base(messenger, main, 3, "AuraLCDMain")
        {
        }
    }
}
