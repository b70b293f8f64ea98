/*
 * Wraps one HID device through its HidTool base, loading per-user fan and pump settings at
 * construction and sending fixed nine-byte feature reports. Each USB_6xH method opens the device
 * with Create if needed, writes SCE's result over byte 8 of the caller's array and passes it to
 * GetFeature, returning an empty array when opening fails. StopThread ends use: it clears the run
 * flag, sends zeroed 97 and 98 commands for whichever of the fan and pump switches is off, closes
 * the device and reports "B533" with 0 through the host callback. The CPUID object and main window
 * come from shared Application.Current.Properties entries rather than being passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

using GallaRo;
using static CHIONE_CAST_LITE.Note.User;

namespace ZEUS_CAST.Page.ChioneVA
{
    public class HIDB533 : HidTool
    {
        public CPUID cpuid;
        public int CpuidInit = 0;
        private int CpuDelay = 100;
        private Thread ThreadFan;
        private List<CPUID.SENSOR> FanRPM;
        private List<CPUID.SENSOR> FanPWM;
        private CPUID.SENSOR sENSORcpuTEM;
        private List<CPUID.SENSOR> sENSORgpuTEM;
        private int MenuFanTotal;
        private int MenuFan;
        private int MenuPump;
        public int ChangeMode = 0;
      
        CHIONE_CAST_LITE.Note.User user = new CHIONE_CAST_LITE.Note.User();
        private IniFile ini;
        private string iniPath;
        private string iniFolderPath;
        private Main winmain;

        public bool FanSpeedLightOnOf = false;
        public bool PumpSpeedLightOnOf = false;
        private int lastFanSpeedF = -1;

        public string RpmSensorName;
        public int InvokeV;
        public int InvokePump;
        public int FanSpeedDisplaySwitchImg_InitC;
        public int PumpSpeedDisplaySwitchImg_InitC;
        public int VaRpmSwitchImg_InitCC;
        private int userDisplayVal;
        private int nCPUIDStartSuccess = 0;
        private int FwH = 0;
        private int FwL = 0;
        public int VaTemperature_Int;
        public int VaTempDot;
       
        private bool bRunThread = false;
        public bool Pro1_Bool = false;
        public FileStream Pro1_FileStream;
        public nint Pro1_IntPtr = IntPtr.Zero;
        private byte StnLightOnOf_Fan = 1;
        private byte StnLightOnOf_Pum = 1;
        private byte StnLightOnOf_Whi = 1;
        private byte StnLightOnOf_Blu = 1;
        private byte StnLightOnOf_Lig = 1;
        private List<CHIONE_CAST_LITE.Note.User.Control> Lc = new List<CHIONE_CAST_LITE.Note.User.Control>();

        public HIDB533()  { }

        /// <summary>
        /// Create_AD opens the device named by FileName before the callback and settings are in
        /// place; FileReadUser then fills user.c, which StopThread later reads for the switch
        /// states.
        /// </summary>
        public HIDB533(string FileName, HookHidToMain hookHidToMain)
        {
            Create_AD(FileName);
            this.hookHidToMain = hookHidToMain;
           
            FileReadUser();
            if (winmain == null) { 
                winmain =  (Main)Application.Current.Properties["winmain"];  
            }
        }
        /// <summary>
        /// The nCPUIDStartSuccess flag makes the success message go to the console and the log only
        /// on the first call; later calls only fetch cpuid again if it is still null.
        /// </summary>
        public void HookCpuIdUp(int h)
        {
            if (nCPUIDStartSuccess == 0)
            {
                nCPUIDStartSuccess = 1;
                Console.WriteLine("ZEUS CAST: CPUID Start Success(B533)");
                GallaRo.Log.Info("ZEUS CAST: CPUID Start Success(B533)");
            }
            if (cpuid == null)
            {
                cpuid = (CPUID)Application.Current.Properties["cpuid"];
           
            }
        }
        /// <summary>
        /// The commands are sent before Close, and the host is told with state 0 only after the
        /// device is closed. For example, with FanSpeedSwich false and PumpSpeedSwich true, only
        /// the 97 report is sent.
        /// </summary>
        public void StopThread()
        {
            bRunThread = false;
            // Command 97 with zeroed data is sent only when the fan speed switch is off.
            byte[] array = new byte[9] { 0, 97, 0, 0, 0, 0, 0, 0, 0 };
            if (!user.c.FanSpeedSwich)
            {
                USB_61H(array);
            }
            // Same pattern for command 98, gated by the pump switch instead.
            array = new byte[9]
            {
            0,98,0,0,0,0,0,0,0
            };
            if (!user.c.PumpSpeedSwich)
            {
                USB_62H(array);
            }
           
            Close();
            hookHidToMain("B533", 0);
        }
        /// <summary>
        /// The array must hold at least nine bytes and is changed in place: byte 8 is overwritten
        /// with SCE's value computed from the array, so for StopThread's {0,97,0,...} the caller's
        /// last byte does not stay 0. A failed Create returns a zero-length array rather than
        /// throwing.
        /// </summary>
        public byte[] USB_61H(byte[] Ef_setArray)
        {
            if (!Create())
            {
                return new byte[0];
            }
            Ef_setArray[8] = SCE(Ef_setArray);
            return GetFeature(Ef_setArray);
        }

        /// <summary>
        /// Same open, SCE and GetFeature sequence as USB_61H; the four USB_6xH methods differ only
        /// in name, since the command byte comes from the caller's array.
        /// </summary>
        public byte[] USB_60H(byte[] Ef_setArray)
        {
            if (!Create())
            {
                return new byte[0];
            }
            Ef_setArray[8] = SCE(Ef_setArray);
            return GetFeature(Ef_setArray);
        }
        public byte[] USB_62H(byte[] Ef_setArray)
        {
            if (!Create())
            {
                return new byte[0];
            }
            Ef_setArray[8] = SCE(Ef_setArray);
            return GetFeature(Ef_setArray);
        }
        public byte[] USB_63H(byte[] Ef_setArray)
        {
            if (!Create())
            {
                return new byte[0];
            }
            Ef_setArray[8] = SCE(Ef_setArray);
            return GetFeature(Ef_setArray);
        }
        /// <summary>
        /// Unlike USB_6xH, this builds its own report for command 48 and sends byte 8 as given,
        /// without calling SCE.
        /// </summary>
        public byte[] USB_30H()
        {
            if (!Create())
            {
                return new byte[0];
            }
            byte[] array = new byte[9]
            {
            0,48,0,0,0,0,0,0,207
            };
            return GetFeature(array);
        }
        /************************************/
        /************* File save ************/
        /************************************/
        public void FileReadUser()
        {
            // Lc is reset to empty on every call and holds the settings only when defaults are
            // created below; when User.uo is read successfully, Lc stays empty.
            Lc = new List<Control>();
            Control Cuser = FileRead<Control>(APP_PATH + "User.uo");
            // A null result from FileRead leads to defaults: both switches on, fan 1800 RPM and
            // pump 2300 RPM. These are written straight back so the next start reads them from the
            // file.
            if (Cuser == null)
            {
                Control tmpC = new Control();
                tmpC.Display = 0;
                tmpC.Temp = 0;
                tmpC.Scale = true;
                tmpC.FanSpeedSwich = true;
                tmpC.FanSpeedRPM = 1800;
                tmpC.FanSpeedName = "";
                tmpC.PumpSpeedSwich = true;
                tmpC.PumpSpeedRPM = 2300;
                tmpC.PumpSpeedName = "";
                user.c = tmpC;
                Lc = new List<Control> { user.c };
                FileWriteUser();
            }
            else
            {
                user.c = Cuser;
            }
        }
        /// <summary>
        /// Returns FileWrite's result for saving user.c to the same User.uo path that FileReadUser
        /// reads.
        /// </summary>
        public bool FileWriteUser()
        {
            return FileWrite<Control>(APP_PATH + "User.uo", user.c);
        }

        /***************** ini Function *****************/
        public class IniFile
        {
            private string path; // 檔案路徑

            /// <summary>
            /// Both Win32 calls act on the file at path, with the section and key strings selecting
            /// the entry.
            /// </summary>
            [DllImport("kernel32")]
            private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
            // section=INI檔中的段落名稱、key=INI檔中的索引、string=索引值、filePath=INI路徑
            // Section=要在哪一個段落尋找、Key=要尋找的索引、需填入空值""、retVal=預設回傳值、size=緩衝區長度、filePath=INI路徑

            [DllImport("kernel32")]
            private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

            public IniFile(string iniPath)
            {
                path = iniPath;
            }

            /// <summary>
            /// 讀取INI檔的方法
            /// </summary>
            /// <param name="section">欲讀取的區塊名稱</param>
            /// <param name="key">欲讀取的索引名稱</param>
            public string Read(string section, string key)
            {
                // A missing key yields the empty default string, and text longer than the
                // 255-character buffer is cut off.
                StringBuilder temp = new StringBuilder(255);
                GetPrivateProfileString(section, key, "", temp, 255, path);
                return temp.ToString();
            }
            /// <summary>
            /// 寫入到INI檔的方法
            /// </summary>
            /// <param name="section">欲寫入的區塊名稱</param>
            /// <param name="key">欲寫入的索引</param>
            /// <param name="value">欲寫入的值</param>
            public void Write(string section, string key, string value)
            {
                WritePrivateProfileString(section, key, value, path);
            }

            /// <summary>
            /// The integer is stored as its decimal text, which ReadInt parses back.
            /// </summary>
            public void Write(string section, string key, int value)
            {
                WritePrivateProfileString(section, key, value.ToString(), path);
            }

            /// <summary>
            /// 讀取字串轉換整型的方法
            /// </summary>
            /// <param name="section">區塊名稱</param>
            /// <param name="key">索引名稱</param>
            /// <returns>字串轉換到整型的結果</returns>
            public int ReadInt(string section, string key)
            {
                int value;
                // A missing key, empty text or a non-numeric value all give 0, so these cases
                // cannot be told apart from a stored "0".
                if (!int.TryParse(Read(section, key), out value))
                    return 0;
                return value;
            }
        }
    }
}
