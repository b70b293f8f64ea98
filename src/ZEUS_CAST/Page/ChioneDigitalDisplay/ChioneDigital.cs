namespace ZEUS_CAST.Page.ChioneDigitalDisplay
{
    /// <summary>
    /// Page of the HIDB53CII device: the CPU temperature that the device's CPUID object reads.
    /// </summary>
    public class ChioneDigital : CpuTemperaturePage
    {
        private HIDB53CII hid;

        public ChioneDigital(HIDB53CII hid, Main main) : base(() => hid.cpuid)
        {
            this.hid = hid;
        }
    }
}
