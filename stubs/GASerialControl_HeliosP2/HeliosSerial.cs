// Stand-in for GASerialControl_HeliosP2.HeliosSerial, the power supply's serial library, which
// the project cannot have. It only finds the supply's COM port and opens and closes it.
using System;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;

namespace GASerialControl_HeliosP2
{
    public class HeliosSerial
    {
        private SerialPort port;

        /// <summary>
        /// The COM port the supply was found on; "" until Open finds it.
        /// </summary>
        public string PortName = "";

        /// <summary>
        /// Finds the COM port of USB VID_1B80 PID_B540 (as Main looks the supply up) and opens it.
        /// </summary>
        public bool Open()
        {
            string query = "SELECT Name FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_1B80&PID_B540%'";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject device in searcher.Get())
                {
                    // The port entry's name ends in "(COMn)".
                    Match match = Regex.Match((string)device["Name"] ?? "", @"\((COM\d+)\)");
                    if (match.Success)
                    {
                        PortName = match.Groups[1].Value;
                    }
                }
            }
            if (PortName == "")
            {
                return false;
            }
            try
            {
                port = new SerialPort(PortName, 115200);
                port.Open();
                return true;
            }
            catch (Exception)
            {
                port = null;
                return false;
            }
        }

        public void Close()
        {
            if (port != null)
            {
                port.Close();
                port = null;
            }
        }
    }
}
