namespace ZEUS_CAST.Page.ChioneVA
{
    /// <summary>
    /// Page of the HIDB533 device: the CPU temperature that the device's CPUID object reads.
    /// </summary>
    public class ChioneVAstn : CpuTemperaturePage
    {
        private HIDB533 hid;

        public ChioneVAstn(HIDB533 hid, Main main) : base(() => hid.cpuid)
        {
            this.hid = hid;
        }
    }
}
