using System;
using System.IO;
using HidSharp;
using Newtonsoft.Json;

namespace GallaRo
{
    /// <summary>
    /// Base of the HID device classes: opens a device by its path, swaps 9-byte feature reports
    /// with it, and keeps small JSON files beside the program.
    /// </summary>
    public class HidTool
    {
        /// <summary>
        /// Tells the main window about a device by its PID; me 0 means the device has stopped.
        /// </summary>
        public delegate void HookHidToMain(string pid, int me);
        public HookHidToMain hookHidToMain;

        /// <summary>
        /// The program folder, ending in a separator.
        /// </summary>
        public static string APP_PATH = AppDomain.CurrentDomain.BaseDirectory;

        private string devicePath = "";
        private HidStream hidStream;

        #region HID

        /// <summary>
        /// Keeps the device path; the device is opened by Create.
        /// </summary>
        public void Create_AD(string path)
        {
            devicePath = path;
        }

        /// <summary>
        /// Opens the device unless it is open, and says whether it is.
        /// </summary>
        public bool Create()
        {
            if (hidStream != null)
            {
                return true;
            }
            foreach (HidDevice device in DeviceList.Local.GetHidDevices())
            {
                HidStream stream;
                if (string.Equals(device.DevicePath, devicePath, StringComparison.OrdinalIgnoreCase) && device.TryOpen(out stream))
                {
                    hidStream = stream;
                    return true;
                }
            }
            return false;
        }

        public void Close()
        {
            if (hidStream != null)
            {
                hidStream.Close();
                hidStream = null;
            }
        }

        /// <summary>
        /// Sends the report (byte 0 = report ID) as a feature report and returns the feature
        /// report the device answers, or an empty array when that fails.
        /// </summary>
        public byte[] GetFeature(byte[] report)
        {
            try
            {
                hidStream.SetFeature(report);
                byte[] answer = new byte[hidStream.Device.GetMaxFeatureReportLength()];
                answer[0] = report[0];
                hidStream.GetFeature(answer);
                return answer;
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// The check byte for byte 8: bytes 0 to 7 plus it add up to 0xFF. Byte 8 is not summed,
        /// so a report sent twice keeps the same check byte.
        /// </summary>
        public byte SCE(byte[] report)
        {
            int sum = 0;
            for (int i = 0; i < 8; i++)
            {
                sum += report[i];
            }
            return (byte)(0xFF - sum);
        }

        #endregion

        #region File

        /// <summary>
        /// Reads a JSON file; null when it is missing or unreadable.
        /// </summary>
        public static T FileRead<T>(string path) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes obj as JSON and says whether that worked.
        /// </summary>
        public static bool FileWrite<T>(string path, T obj)
        {
            try
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(obj, Formatting.Indented));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
