using System;
using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;
using ZEUS_CAST.Page;

namespace ZEUS_CAST.Usb
{
    /// <summary>
    /// Reports the vendor's devices that arrive or go away, by comparing scans: the HID devices
    /// through USB_Online and the COM devices through WMI. Main calls Start() on every
    /// WM_DEVICECHANGE.
    /// </summary>
    public class USB_Listener
    {
        /// <summary>
        /// vid and pid are upper-case hex, port the COM name or "", plug 1 arrival and 0 removal.
        /// </summary>
        public delegate void HookUsb(string vid, string pid, string port, int plug);

        /// <summary>
        /// COM devices by PID, with the VID each is found under.
        /// </summary>
        private static readonly string[,] ComDevices =
        {
            { "1B80", "B53D" }, { "1B80", "B53B" }, { "1B80", "B540" }, { "1B80", "B547" }, { "1D6B", "0111" }
        };

        private Main owner;
        private HookUsb hook;
        private USB_Online online = new USB_Online();
        /// <summary>
        /// Last scan: PID to port ("" for HID).
        /// </summary>
        private Dictionary<string, string> last;

        private readonly object sync = new object();
        private bool running;
        private bool scanning;
        private bool again;

        /// <summary>
        /// The devices present now are taken as known, so they are not reported: Main adds those
        /// itself at start.
        /// </summary>
        public USB_Listener(Main owner, HookUsb hook)
        {
            this.owner = owner;
            this.hook = hook;
            last = Scan();
        }

        /// <summary>
        /// Starts a scan on a worker and returns at once. A call that comes while a scan runs makes
        /// it scan once more when it ends, so one burst of messages gives one or two scans.
        /// </summary>
        public void Start()
        {
            lock (sync)
            {
                running = true;
                if (scanning)
                {
                    again = true;
                    return;
                }
                scanning = true;
            }
            Task.Run(new Action(Run));
        }

        /// <summary>
        /// Pauses reporting. The last scan is kept, so the next Start() reports what changed
        /// meanwhile.
        /// </summary>
        public void Stop()
        {
            lock (sync)
            {
                running = false;
            }
        }

        private void Run()
        {
            bool more = true;
            while (more)
            {
                Dictionary<string, string> now = null;
                try
                {
                    now = Scan();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ZEUS CAST: USB_Listener: " + ex.Message);
                }
                lock (sync)
                {
                    if (running && now != null)
                    {
                        Report(now);
                    }
                    more = again;
                    again = false;
                    scanning = more;
                }
            }
        }

        /// <summary>
        /// Reports each PID gone since the last scan, then each new one, on the window's
        /// dispatcher.
        /// </summary>
        private void Report(Dictionary<string, string> now)
        {
            foreach (KeyValuePair<string, string> device in last)
            {
                if (!now.ContainsKey(device.Key))
                {
                    Post(device.Key, device.Value, 0);
                }
            }
            foreach (KeyValuePair<string, string> device in now)
            {
                if (!last.ContainsKey(device.Key))
                {
                    Post(device.Key, device.Value, 1);
                }
            }
            last = now;
        }

        private void Post(string pid, string port, int plug)
        {
            string vid = (pid == "0111") ? "1D6B" : "1B80";
            owner.Dispatcher.BeginInvoke(new Action(() => hook(vid, pid, port, plug)));
        }

        private Dictionary<string, string> Scan()
        {
            Dictionary<string, string> now = new Dictionary<string, string>();
            online.Find();
            foreach (USB_Online.HIDPort hidPort in online.ListHIDPorts)
            {
                now[hidPort.PID] = "";
            }
            for (int i = 0; i < ComDevices.GetLength(0); i++)
            {
                string port = ComPort(ComDevices[i, 0], ComDevices[i, 1]);
                if (port != null)
                {
                    now[ComDevices[i, 1]] = port;
                }
            }
            return now;
        }

        /// <summary>
        /// The same Win32_PnPEntity query as Main's PIDOnline. Gives null when no entity of the
        /// device is OK, else its COM name ("COM5") or "" when no entity names one.
        /// </summary>
        private static string ComPort(string vid, string pid)
        {
            string port = null;
            string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_" + vid + "&PID_" + pid + "%'";
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject device in searcher.Get())
                {
                    string status = (string)device.GetPropertyValue("Status");
                    if (status == "OK")
                    {
                        // Names such as "USB Serial Device (COM5)" carry the port.
                        string name = (string)device.GetPropertyValue("Name") ?? "";
                        int start = name.LastIndexOf("(COM");
                        if (start >= 0 && name.EndsWith(")"))
                        {
                            return name.Substring(start + 1, name.Length - start - 2);
                        }
                        port = "";
                    }
                }
            }
            return port;
        }
    }
}
