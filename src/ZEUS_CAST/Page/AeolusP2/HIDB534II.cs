using GallaRo;

namespace ZEUS_CAST.Page.AeolusP2
{
    /// <summary>
    /// The AEOLUS P2 hub (PID B534) over HID feature reports.
    /// </summary>
    public class HIDB534II : HidTool
    {
        public HIDB534II(string FileName, HookHidToMain hookHidToMain)
        {
            Create_AD(FileName);
            this.hookHidToMain = hookHidToMain;
        }

        /// <summary>
        /// Closes the device, then tells the main window B534 has stopped.
        /// </summary>
        public void StopThread()
        {
            Close();
            hookHidToMain("B534", 0);
        }

        /// <summary>
        /// Asks for the firmware version; the answer holds it in bytes 2 and 3.
        /// </summary>
        public byte[] USB_30H()
        {
            if (!Create())
            {
                return new byte[0];
            }
            // Byte 8 is the fixed check byte of this command.
            byte[] array = new byte[9]
            {
            0,48,0,0,0,0,0,0,207
            };
            return GetFeature(array);
        }
    }
}
