using System;
using System.Windows;
using GallaRo;

namespace ZEUS_CAST.Page
{
    /// <summary>
    /// A digital display over HID that shows CPUID readings. It takes the CPUID object on the first
    /// CPUID pass.
    /// </summary>
    public class CpuDisplayHid : HidTool
    {
        public CPUID cpuid;
        private readonly string pid;
        private int nCPUIDStartSuccess = 0;

        protected CpuDisplayHid(string pid, string FileName, HookHidToMain hookHidToMain)
        {
            this.pid = pid;
            Create_AD(FileName);
            this.hookHidToMain = hookHidToMain;
        }

        public void HookCpuIdUp(int h)
        {
            // The start message is logged once, however many times this hook fires.
            if (nCPUIDStartSuccess == 0)
            {
                nCPUIDStartSuccess = 1;
                Console.WriteLine("ZEUS CAST: CPUID Start Success(" + pid + ")");
                GallaRo.Log.Info("ZEUS CAST: CPUID Start Success(" + pid + ")");
            }
            if (cpuid == null)
            {
                cpuid = (CPUID)Application.Current.Properties["cpuid"];
            }
        }

        /// <summary>
        /// Closes the device, then tells the main window it has stopped.
        /// </summary>
        public void StopThread()
        {
            Close();
            hookHidToMain(pid, 0);
        }
    }
}
