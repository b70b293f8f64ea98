using System;
using System.Windows;
using GallaRo;

namespace ZEUS_CAST.Page.ChioneDigitalDisplay
{
    /// <summary>
    /// The digital display with PID B53C over HID. It takes the CPUID object on the first CPUID pass.
    /// </summary>
    public class HIDB53CII : HidTool
    {
        public CPUID cpuid;
        private int nCPUIDStartSuccess = 0;

        public HIDB53CII(string FileName, HookHidToMain hookHidToMain)
        {
            Create_AD(FileName);
            this.hookHidToMain = hookHidToMain;
        }

        public void HookCpuIdUp(int h)
        {
            // The start message is logged once, however many times this hook fires.
            if (nCPUIDStartSuccess == 0)
            {
                nCPUIDStartSuccess = 1;
                Console.WriteLine("ZEUS CAST: CPUID Start Success(B53C)");
                GallaRo.Log.Info("ZEUS CAST: CPUID Start Success(B53C)");
            }
            if (cpuid == null)
            {
                cpuid = (CPUID)Application.Current.Properties["cpuid"];
            }
        }

        /// <summary>
        /// Closes the device, then tells the main window B53C has stopped.
        /// </summary>
        public void StopThread()
        {
            Close();
            hookHidToMain("B53C", 0);
        }
    }
}
