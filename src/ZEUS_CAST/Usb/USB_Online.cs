using HidSharp;
using System.Collections.Generic;

namespace ZEUS_CAST.Usb
{
    /// <summary>
    /// The HID devices of the vendor (VID 1B80) that are attached now.
    /// </summary>
    public class USB_Online
    {
        /// <summary>
        /// One HID interface of an attached device.
        /// </summary>
        public class HIDPort
        {
            /// <summary>
            /// Product ID as four upper-case hex digits, e.g. "B534".
            /// </summary>
            public string PID;
            /// <summary>
            /// Path that the HID classes open.
            /// </summary>
            public string DevicePath;
            /// <summary>
            /// High and low byte of the device's release number (the firmware version).
            /// </summary>
            public int FirmwareVer_H;
            public int FirmwareVer_L;
        }

        public List<HIDPort> ListHIDPorts = new List<HIDPort>();

        /// <summary>
        /// Rescans into ListHIDPorts. Callers take the first entry of a PID, so the interfaces that
        /// take feature reports (the ones the HID classes talk through, HidTool.GetFeature) are put
        /// before the others.
        /// </summary>
        public void Find()
        {
            ListHIDPorts.Clear();
            int control = 0;
            foreach (HidDevice device in DeviceList.Local.GetHidDevices(0x1B80))
            {
                HIDPort port = new HIDPort();
                port.PID = device.ProductID.ToString("X4");
                port.DevicePath = device.DevicePath;
                port.FirmwareVer_H = device.ReleaseNumberBcd >> 8;
                port.FirmwareVer_L = device.ReleaseNumberBcd & 0xFF;
                if (device.GetMaxFeatureReportLength() > 0)
                {
                    ListHIDPorts.Insert(control, port);
                    control++;
                }
                else
                {
                    ListHIDPorts.Add(port);
                }
            }
        }
    }
}
