namespace ZEUS_CAST.Page.BoreasDigitalDisplay
{
    /// <summary>
    /// Page of the HIDB53AII device: the CPU temperature that the device's CPUID object reads.
    /// </summary>
    public class BoreasDigital : CpuTemperaturePage
    {
        private HIDB53AII hid;

        public BoreasDigital(HIDB53AII hid, Main main) : base(() => hid.cpuid)
        {
            this.hid = hid;
        }
    }
}
