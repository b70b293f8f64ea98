using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZEUS_CAST.Class;

namespace ZEUS_CAST.Page
{
    /// <summary>
    /// Page of a display device that shows the CPU temperature: it reads the CPUID object that its
    /// device took, once a second until ExitControl.
    /// </summary>
    public class CpuTemperaturePage : UserControl
    {
        private Func<CPUID> cpuid;
        private TextBlock textTemp = new TextBlock() { Margin = new Thickness(20) };
        private DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
        private Class_Temperature Ctem = new Class_Temperature();

        protected CpuTemperaturePage(Func<CPUID> cpuid)
        {
            this.cpuid = cpuid;
            Content = textTemp;
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The device's cpuid stays null until the first CPUID pass reaches it.
            CPUID c = cpuid();
            if (c != null)
            {
                // The unit follows the setting, converted as on the home page.
                textTemp.Text = ((Main)Application.Current.Properties["winmain"]).Temperature == 2
                    ? "CPU " + Ctem.cTof(Convert.ToInt32(c.sENSORcpuTEM.Value)) + " °F"
                    : "CPU " + c.sENSORcpuTEM.Value.ToString("0.0") + " °C";
            }
        }

        public void ExitControl()
        {
            timer.Stop();
        }
    }
}
