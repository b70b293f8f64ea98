using GallaRo;

namespace ZEUS_CAST.Device
{
    /// <summary>
    /// Second handle type for the mouse's dongle side (PID B542). Main only declares it and sets it to
    /// null when that side goes offline; the page works through HermesM7.HIDB542.
    /// </summary>
    public class HIDB542_II : HidTool
    {
    }
}
