namespace ZEUS_CAST.Page.BoreasDigitalDisplay
{
    /// <summary>
    /// The digital display with PID B53A over HID.
    /// </summary>
    public class HIDB53AII : CpuDisplayHid
    {
        public HIDB53AII(string FileName, HookHidToMain hookHidToMain) : base("B53A", FileName, hookHidToMain)
        {
        }
    }
}
