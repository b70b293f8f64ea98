namespace ZEUS_CAST.Page.ChioneDigitalDisplay
{
    /// <summary>
    /// The digital display with PID B53C over HID.
    /// </summary>
    public class HIDB53CII : CpuDisplayHid
    {
        public HIDB53CII(string FileName, HookHidToMain hookHidToMain) : base("B53C", FileName, hookHidToMain)
        {
        }
    }
}
