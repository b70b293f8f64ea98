/*
 * Drives the home page readouts while the control is visible. One background loop refreshes
 * network speeds every second, and another copies CPU and GPU sensor values every CpuDelay ms onto
 * the CPU, GPU, GPU2 and GPU3 tiles. The drive usage bars are rebuilt each time the page is shown.
 * Each loop blocks on its pause event and exits once its stop event is set: NetworkRun and
 * Cpuid(true) create fresh pairs, and hiding the page sets stop. UI writes go through
 * Dispatcher.Invoke because the loops run off the UI thread, and the CPU loop can start only after
 * HookCpuId(1) has fetched the shared CPUID object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ZEUS_CAST.Class;
using ZEUS_CAST.Themes;
using static ZEUS_CAST.Class.Class_DriveInfo;

namespace ZEUS_CAST.Page.Home
{
    public partial class HomeMain : UserControl
    {
        /********TEM********/
        Class_Temperature Ctem = new Class_Temperature();
        /// <summary>
        /// Shared main window, read from application properties; its Temperature setting chooses
        /// between °C and °F in Up_Home_PcID.
        /// </summary>
        Main winmain;
        CPUID cpuid;
        Thread ThreadNetwork;
        /// <summary>
        /// Stop and pause events for the current network loop; NetworkRun replaces both and hands
        /// the new loop its own references.
        /// </summary>
        ManualResetEvent SEventNetwork = new ManualResetEvent(false);
        ManualResetEvent PEventNetwork = new ManualResetEvent(true);
        MonitorNetwork monitorNetwork = new MonitorNetwork();
        Class_DriveInfo DriveInfo = new Class_DriveInfo();
        int DriveInfoNo = 0;
        /// <summary>
        /// Stays false until HookCpuId(1), and Cpuid returns at once while it is false, so showing
        /// the page before then starts no CPU loop.
        /// </summary>
        bool CpuInit = false;
        int CpuDelay = 500;
        Thread ThreadCpuid;
        ManualResetEvent Scpu = new ManualResetEvent(false);
        ManualResetEvent Pcpu = new ManualResetEvent(true);

        int Tem =1;
        /// <summary>
        /// Sensor temperatures at or above this value (shown as °C) switch a tile to the hot colour
        /// pair.
        /// </summary>
        int TemHigh = 80;
        string Temperature_C = "°C";
        string Temperature_F = "°F";
        public HomeMain()
        {
            InitializeComponent();
            winmain = (Main)Application.Current.Properties["winmain"];
            Init_Home_PcID(CPU);
            Init_Home_PcID(GPU);
            Init_Home_PcID(GPU2);
            Init_Home_PcID(GPU3);
            // These are written after the four Init_Home_PcID calls, which each sample the
            // network, so the page opens at zero instead of at those sampled speeds.
            Net.UpNet = "0 Mbps";
            Net.DownNet = "0 Mbps";
        }
        private void Init_Home_PcID(Home_PcID id)
        {
            id.PerId = "";
            id.TemId = "";
            id.NameId = "";
            id.ColorF = (Color)ColorConverter.ConvertFromString("#FFCD00");
            id.ColorE = (Color)ColorConverter.ConvertFromString("#FFCD00");
            monitorNetwork.GetNet();
            Net.UpNet = monitorNetwork.UpSpeed;
            Net.DownNet = monitorNetwork.DownSpeed;
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine("ZEUS CAST: HomeMain: VisibleChanged {0} -> {1}",
                 (bool)e.OldValue, (bool)e.NewValue);
            // Showing starts both loops and rebuilds the drive list; hiding signals both loops to
            // stop and leaves the drive list as it is.
            if ((bool)e.NewValue)
            {
                Cpuid(true);
                NetworkRun();
                DriveInit();
            }
            else
            {
                Cpuid(false);
                NetworkExit();
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("ZEUS CAST: HomeMain: Loaded");
        }
        /// <summary>
        /// Fresh events are made on each start, so a stop signal left set by the previous hide does
        /// not end the new thread at once. Each loop keeps its own pair, so a loop still waiting
        /// out its last second sees the stop meant for it.
        /// </summary>
        public void NetworkRun()
        {
            SEventNetwork = new ManualResetEvent(false);
            PEventNetwork = new ManualResetEvent(true);
            ManualResetEvent stop = SEventNetwork, pause = PEventNetwork;
            ThreadNetwork = new Thread(() => network(stop, pause));
            ThreadNetwork.Name = "ThreadNetwork";
            ThreadNetwork.Start();
        }
        public void NetworkExit()
        {
            // Pause ends up set, so a loop blocked in pause.WaitOne wakes and then finds the stop
            // event on its next check.
            PEventNetwork.Reset();
            PEventNetwork.Set();
            SEventNetwork.Set();
        }
        /// <summary>
        /// Runs as async void on ThreadNetwork, and after the first await the loop continues on
        /// thread-pool threads. Each pass blocks while pause is reset, exits if stop is set,
        /// samples speeds, pushes them to the UI synchronously and then waits one second, so a stop
        /// can take up to a second to be noticed.
        /// </summary>
        async private void network(ManualResetEvent stop, ManualResetEvent pause)
        {
            bool run;
            run = true;
            do
            {
                pause.WaitOne(-1);
                if (stop.WaitOne(0))
                {
                    run = false;
                    break;
                }
                monitorNetwork.GetNet();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    Net.UpNet = monitorNetwork.UpSpeed;
                    Net.DownNet = monitorNetwork.DownSpeed;
                }
                ));
                await System.Threading.Tasks.Task.Delay(1000);
            } while (run);
        }
        public void DriveInit()
        {
            // Clearing first keeps rows from an earlier show from piling up, since this runs every
            // time the page becomes visible.
            StackPanel_Drive.Children.Clear();
            DriveInfoNo = DriveInfo.Updata();
            for (int i = 0; i < DriveInfoNo; i++)
            {
                DriveInfo.GetNo(i);
                Home_Drive LVDrive = new Home_Drive();
                // Scales the load percentage to a 280-unit bar with integer math: a load of 25
                // gives P_X 70, so PerDrive becomes 210, the length left for the free share.
                int P_X = 280 * DriveInfo.Load / 100;
                LVDrive.NameDrive = "( " + DriveInfo.Name + " : " + DriveInfo.Load + "% )";
                LVDrive.PerDrive = 280 - P_X;
                StackPanel_Drive.Children.Add(LVDrive);
            }
        }
        /// <summary>
        /// Only h equal to 1 has an effect: it loads the shared CPUID object, enables Cpuid and
        /// starts the CPU loop at once.
        /// </summary>
        public void HookCpuId(int h)
        {
            if (h == 1)
            {

                cpuid = (CPUID)Application.Current.Properties["cpuid"];
                CpuInit = (h == 1);
                Cpuid(true);
            }
        }
        /// <summary>
        /// Passing true stops a thread still polling and starts one that polls the sensors every
        /// CpuDelay (500 ms), with events of its own. Passing false signals that thread to stop on
        /// its next pass.
        /// </summary>
        public void Cpuid(bool b = true)
        {
            if (!CpuInit)
            {
                return;
            }
            if (b)
            {
                // Setting the old stop event makes any loop still running exit at its next check
                // instead of polling alongside the one created next.
                Scpu.Set();
                Scpu = new ManualResetEvent(false);
                Pcpu = new ManualResetEvent(true);
                ManualResetEvent stop = Scpu, pause = Pcpu;
                // The async lambda returns control to the Thread at its first await, so
                // ThreadCpuid ends early and later passes run on thread-pool threads.
                ThreadCpuid = new Thread(async () =>
                {
                    while (true)
                    {
                        pause.WaitOne(-1);
                        if (stop.WaitOne(0))
                        {
                            break;
                        }
                        // Until the main window is registered, passes repeat at once without the
                        // delay.
                        if (winmain == null)
                        {
                            winmain = (Main)Application.Current.Properties["winmain"];
                            continue;
                        }
                        Tem = winmain.Temperature;
                        CPUID.SENSOR cputem = cpuid.sENSORcpuTEM;
                        CPUID.SENSOR cpuuti = cpuid.sENSORcpuUTI;
                        Up_Home_PcID(CPU, cpuuti.Value.ToString("0.0") + "%", cputem.Value, cputem.deviceName);
                        int countgpu = 0;
                        List<CPUID.SENSOR> Lgpuutil = cpuid.ListSensorGpuUTI;
                        List<CPUID.SENSOR> LgpuT = cpuid.ListSensorGpuTEM;
                        // With two or four GPU temperature sensors only GPU2 is shown, and with
                        // three both GPU2 and GPU3 are shown; any other count leaves visibility
                        // unchanged.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            if (LgpuT.Count == 2 || LgpuT.Count == 4)
                            {
                                GPU2.Visibility = Visibility.Visible;
                                GPU3.Visibility = Visibility.Collapsed;
                            }
                            else if (LgpuT.Count == 3)
                            {
                                GPU2.Visibility = Visibility.Visible;
                                GPU3.Visibility = Visibility.Visible;
                            }
                        }
                        ));
                        // Pairs each temperature sensor with the utilisation sensor at the same
                        // index, so Lgpuutil must hold at least as many entries as LgpuT; sensors
                        // past the third are counted but update no tile.
                        foreach (CPUID.SENSOR item in LgpuT)
                        {
                            CPUID.SENSOR gpuuti = Lgpuutil[countgpu];
                            if (countgpu == 0)
                            {
                                // A nonzero getGlobalVal replaces the first GPU's sensor
                                // temperature on its tile.
                                if (cpuid.getGlobalVal != 0)
                                {
                                    Up_Home_PcID(this.GPU, gpuuti.Value.ToString("0.0") + "%", cpuid.getGlobalVal, item.deviceName);
                                }
                                else
                                {
                                    Up_Home_PcID(this.GPU, gpuuti.Value.ToString("0.0") + "%", item.Value, item.deviceName);
                                }
                            }
                            if (countgpu == 1)
                            {
                                Up_Home_PcID(this.GPU2, gpuuti.Value.ToString("0.0") + "%", item.Value, item.deviceName);
                                Console.WriteLine("Test____Home Main GPU2 gpu value is : {0} ", item.Value);
                            }
                            if (countgpu == 2)
                            {
                                Up_Home_PcID(this.GPU3, gpuuti.Value.ToString("0.0") + "%", item.Value, item.deviceName);
                                Console.WriteLine("Test____Home Main GPU3 gpu value is : {0} ", item.Value);
                            }
                            countgpu++;
                        }
                        await System.Threading.Tasks.Task.Delay(CpuDelay);
                    }
                });
                ThreadCpuid.Name = "Thread_CPUIDxAll";
                ThreadCpuid.Start();
            }
            else
            {
                // Same order as NetworkExit: pause is left set so a blocked loop wakes and reads
                // the stop event.
                Pcpu.Reset();
                Pcpu.Set();
                Scpu.Set();
            }
        }
        /// <summary>
        /// Formats one tile on the UI thread. T is in °C, and when the main window's Temperature is
        /// 2 it is rounded to an int and converted with cTof, so 36.6 shows as cTof(37) followed by
        /// °F. At TemHigh and above (80.0 upward) both colours switch to the hot pair.
        /// </summary>
        private void Up_Home_PcID(Home_PcID id, string P, float T, string N)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                string temshow = T.ToString("0.0") + Temperature_C;
                if (winmain.Temperature == 2)
                    temshow = Ctem.cTof(Convert.ToInt32(T)).ToString() + Temperature_F;

                id.PerId = P;
                id.TemId = temshow;
                id.NameId = N;
                id.ColorF = (Color)ColorConverter.ConvertFromString(T >= TemHigh ? "#FFCD00" : "#EADF8C");
                id.ColorE = (Color)ColorConverter.ConvertFromString(T >= TemHigh ? "#F12000" : "#FFCD00");
            }
            ));
        }
        /// <summary>
        /// Maps page modes onto main window settings: 1 and 2 are passed through to setting 1, 10
        /// and 11 set setting 2 to 2 and 1, and 20 and 21 set setting 3 to 2 and 1; any other value
        /// changes nothing.
        /// </summary>
        public void SetVe(int mod)
        {
            winmain = (Main)Application.Current.Properties["winmain"];
            switch (mod)
            {
                case 1:
                    winmain.SetSetting(1, mod);
                    break;
                case 2:
                    winmain.SetSetting(1, mod);
                    break;
                case 10:
                    winmain.SetSetting(2, 2);
                    break;
                case 11:
                    winmain.SetSetting(2, 1);
                    break;
                case 20:
                    winmain.SetSetting(3, 2);
                    break;
                case 21:
                    winmain.SetSetting(3, 1);
                    break;
            }
        }
    }
}
