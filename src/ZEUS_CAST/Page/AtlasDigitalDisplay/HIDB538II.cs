namespace ZEUS_CAST.Page.AtlasDigitalDisplay
{
    /// <summary>
    /// The digital display with PID B538 over HID.
    /// </summary>
    public class HIDB538II : CpuDisplayHid
    {
        public HIDB538II(string FileName, HookHidToMain hookHidToMain) : base("B538", FileName, hookHidToMain)
        {
        }
    }
}
