namespace ZEUS_CAST.Page.AtlasDigitalDisplay
{
    /// <summary>
    /// Page of the HIDB538II device: the CPU temperature that the device's CPUID object reads.
    /// </summary>
    public class AtlasDigital : CpuTemperaturePage
    {
        private HIDB538II hid;

        public AtlasDigital(HIDB538II hid, Main main) : base(() => hid.cpuid)
        {
            this.hid = hid;
        }
    }
}
