using GallaRo;

namespace ZEUS_CAST.Device
{
    /// <summary>
    /// Second handle type for the mouse's wired side (PID B541). Main only declares it and sets it to
    /// null when that side goes offline; the page works through HermesM7.HIDB541.
    /// </summary>
    public class HIDB541_II : HidTool
    {
    }
}
