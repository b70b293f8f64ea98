using System;
using System.Windows;
using GallaRo;

namespace ZEUS_CAST.Page.BoreasDigitalDisplay
{
    /// <summary>
    /// The digital display with PID B53A over HID. It takes the CPUID object on the first CPUID pass.
    /// </summary>
    public class HIDB53AII : HidTool
    {
        public CPUID cpuid;
        private int nCPUIDStartSuccess = 0;

        public HIDB53AII(string FileName, HookHidToMain hookHidToMain)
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
                Console.WriteLine("ZEUS CAST: CPUID Start Success(B53A)");
                GallaRo.Log.Info("ZEUS CAST: CPUID Start Success(B53A)");
            }
            if (cpuid == null)
            {
                cpuid = (CPUID)Application.Current.Properties["cpuid"];
            }
        }

        /// <summary>
        /// Closes the device, then tells the main window B53A has stopped.
        /// </summary>
        public void StopThread()
        {
            Close();
            hookHidToMain("B53A", 0);
        }
    }
}
