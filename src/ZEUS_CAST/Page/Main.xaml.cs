/*
 * Finds supported USB devices, gives each one found an entry in the left menu, and shows the
 * device's page in contentControl when its entry is clicked. Devices are keyed by a PID string:
 * HID ones are found through the USB_Online list and COM ones through WMI queries. Both routes end
 * in LinkSub, which creates or drops the device object, its page and its menu entry through Add
 * and Del. Start-up runs in a fixed order: the constructor prepares settings, fonts and system
 * event handlers, then Window_Loaded creates CPUID, scans for devices and opens the home page. A
 * Win32 message hook restarts the USB listener on device and resume messages and limits window
 * size and movement, and closing the window stops every page and HID thread before the application
 * shuts down.
 */
using GallaRo;
using LibVLCSharp.Shared;
using System;
using System.Runtime.InteropServices;
using ZEUS_CAST.Class;
using ZEUS_CAST.Device;
using ZEUS_CAST.Lang;
using ZEUS_CAST.Page.AeolusP2;
using ZEUS_CAST.Page.Home;
using ZEUS_CAST.Page.Setting;
using ZEUS_CAST.Themes;
using ZEUS_CAST.Usb;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Interop;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks; // This is required to use Task
using System.Windows.Media;

namespace ZEUS_CAST.Page
{
    /// <summary>
    /// Main.xaml 的互動邏輯
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Registry settings store opened in the constructor. It receives the launch directory, the
        /// working directory and the three version strings, and supplies the "Log" value, which is
        /// 2 when absent.
        /// </summary>
        GallaRo.SyraRexRegSettingsManager settingsManagerMain = null;

        #region Public Value

        /// <summary>
        /// Tray icon, built in the constructor with this window passed in.
        /// </summary>
        public NotifyIcon notifyIcon;
        /// <summary>
        /// Window size and state controller; Button_Click_WindowSize passes the clicked button's
        /// Tag to its SetSize.
        /// </summary>
        public WindowSize WinSiz;
        public CPUID cpuid;
        /// <summary>
        /// Last value CPUID sent through its hook, stored by HookCpuId.
        /// </summary>
        public int CpuidBk;
        Page.Home.HomeMain homeMain;
        Page.Setting.SettingMain settingMain;
        /// <summary>
        /// Signature used to forward a setting change, as a mode and a value, to the settings page;
        /// SetSetting calls it after updating its own copy.
        /// </summary>
        public delegate void HookSetting(int mod, int no);
        public HookSetting hookSetting;

        AeolusP2Light aeolusP2Light;
        AeolusP2FanSpeed aeolusP2FanSpeed;
        AeolusP2Tool aeolusP2Tool;
        /// <summary>
        /// HID object for PID B534. LinkSub creates a new one on each online call and hands it to
        /// both B534 pages; CloseWork stops its thread and clears the field.
        /// </summary>
        public AeolusP2.HIDB534II hIDB534;

        /// <summary>
        /// Serial LCD pages. Each is built once, on the first online call for its PID, and kept
        /// across unplugs; LinkSub calls LoadFirst on it when the device returns. Session and power
        /// events are forwarded to whichever of these pages exist.
        /// </summary>
        public ChioneLCDDisplay.ChioneLCDMain lChioneLCDMain;
        public BoreasLCDDisplay.BoreasLCDMain lBoreasLCDMain;
        public AuraLCDDisplay.AuraLCDMain lAuraLCDMain;

        HermesM7.HermesM7Main hermesM7Main;

        ChioneDigitalDisplay.ChioneDigital chioneDigital;

        public ChioneDigitalDisplay.HIDB53CII hIDB53C;

        /// <summary>
        /// Serial messengers, each created together with its LCD page from the PID of the device it
        /// serves.
        /// </summary>
        public GASerialControl.SerialMessenger hIDB53D;
        public GASerialControl.SerialMessenger hIDB53B;

        public GASerialControl.SerialMessenger hIDB547;


        #region ******** HELIOS P2 *******************************************  

        /// <summary>
        /// Page for PID B540 and its serial object. LinkSub builds both on the first online call
        /// and never clears them.
        /// </summary>
        HeliosP2.HeliosP2Main lHeliosP2Main;
        public GASerialControl_HeliosP2.HeliosSerial hIDB540;

        #endregion ******** HELIOS P2 *******************************************    

        #region ******** HERMES M7 *******************************************  

        /// <summary>
        /// HID objects for PIDs B541 and B542. LinkSub clears each one when its PID is not found
        /// and creates it again only while the field is null, so a device that stays attached keeps
        /// its object.
        /// </summary>
        public HermesM7.HIDB541 hIDB541;
        public HermesM7.HIDB542 hIDB542;

        /// <summary>
        /// Set to null by LinkSub together with hIDB541 and hIDB542 when their devices are missing.
        /// </summary>
        public HIDB541_II hIDB541_II;
        public HIDB542_II hIDB542_II;

        #endregion ******** HERMES M7 *******************************************    

        /// <summary>
        /// Digital display pages and their HID objects, for B53A, B538 and B533, and B53C above.
        /// Each page is built on first use and closed with ExitControl when LinkSub finds its PID
        /// offline.
        /// </summary>
        BoreasDigitalDisplay.BoreasDigital boreasM2;
        public BoreasDigitalDisplay.HIDB53AII hIDB53A;

        AtlasDigitalDisplay.AtlasDigital atlasP1;
        public AtlasDigitalDisplay.HIDB538II hIDB538;

        ChioneVA.ChioneVAstn chioneVa;
        public ChioneVA.HIDB533 hIDB533;

        #endregion




        #region ******** Device *******************************************  
        /// <summary>
        /// Listener created in UsbInit with Hook_UsbListen as its callback. WndProc restarts it on
        /// device-change and resume messages; it stays null until Window_Loaded runs.
        /// </summary>
        public USB_Listener lis;
        /// <summary>
        /// Device list shared by every HID lookup; each UsbOnline_HID call refreshes it with Find
        /// before searching ListHIDPorts.
        /// </summary>
        public USB_Online uSB_Online;

        /// <summary>
        /// Creates the CPUID source and attaches this window's hook and the home page's hook before
        /// Init, so the first values reach both. It must run after the constructor has built
        /// homeMain, and before UsbInit, because LinkSub subscribes HID objects to cpuid.hookup.
        /// </summary>
        void Init_CPUID()
        {
            //
            cpuid = new CPUID();
            // ZEUS_CAST
            cpuid.hook += new CPUID.Hook(HookCpuId);
            // Home Page
            cpuid.hook += new CPUID.Hook(homeMain.HookCpuId);
            //
            Application.Current.Properties["cpuid"] = cpuid;
            //
            cpuid.Init();
        }

        /// <summary>
        /// Plug & Palye
        /// </summary>
        void UsbInit()
        {
            //
            uSB_Online = new USB_Online();

            // USB_Listener
            lis = new USB_Listener(this, Hook_UsbListen);

            // Initialize USB plugin status
            uSB_Online.Find();
            // Initialize HID device: AEOLUS P2 
            (bool bIsOnline, string sDevPath, int VerH, int VerL) UsbOnline = UsbOnline_HID("B534");
            // Start-up scan. Each device that is already attached is passed to Hook_UsbListen with
            // plug 1, the same path a hot-plug arrival takes, so its objects, page and menu entry
            // are built here. HID PIDs are checked through the USB_Online list and COM PIDs
            // through WMI.
            if (UsbOnline.bIsOnline)
            {
                // vid and port are passed empty; further down they are only logged, while pid and
                // plug decide the routing and the recheck.
                Hook_UsbListen("", "B534", "", 1);
            }
            // Initialize HID device: BOREAS DIGITAL
            UsbOnline = UsbOnline_HID("B53A");
            if (UsbOnline.bIsOnline)
            {
                Hook_UsbListen("", "B53A", "", 1);
            }

            // Initialize HID device: ATLAS DIGITAL
            UsbOnline = UsbOnline_HID("B538");
            if (UsbOnline.bIsOnline)
            {
                Hook_UsbListen("", "B538", "", 1);
            }

            // Initialize HID device: CHIONE DIGITAL
            UsbOnline = UsbOnline_HID("B53C");
            if (UsbOnline.bIsOnline)
            {
                Hook_UsbListen("", "B53C", "", 1);
            }

            // Initialize COM device: CHIONE LCD Display
            if (PIDOnline("B53D"))
            {
                // COM PIDs go through Hook_UsbListen_COM, whose Task is not awaited. Their menu
                // entries are therefore added after the WMI queries finish, later than every HID
                // entry handled synchronously in this method.
                Hook_UsbListen("", "B53D", "", 1);
            }

            // Initialize COM device: BOREAS LCD Display
            if (PIDOnline("B53B"))
            {
                Hook_UsbListen("", "B53B", "", 1);
            }

            // Initialize COM device: AURA LCD Display
            if (PIDOnline("B547"))
            {
                Hook_UsbListen("", "B547", "", 1);
            }

            // Initialize COM device: AURA LCD Display
            if (PIDOnline2("0111"))
            {
                // PID 0111 is probed with PIDOnline2, which queries WMI under a different vendor
                // ID from the other COM devices.
                Hook_UsbListen("", "0111", "", 1);
            }

            // Initialize COM device: HELIOS P2
            if (PIDOnline("B540"))
            {
                Hook_UsbListen("", "B540", "", 1);
            }

            /// Initialize COM device: HERMES M7
            if (PIDOnline("B541"))
            {
                // B541 and B542 are probed through WMI here but routed to the HID path. When both
                // are attached LinkSub runs twice, and its entry flag keeps the menu to a single
                // entry for the pair.
                Hook_UsbListen("", "B541", "", 1);
            }
            /// Initialize COM device: HERMES M7
            if (PIDOnline("B542"))
            {
                Hook_UsbListen("", "B542", "", 1);
            }

            // Initialize HID device: CHIONE VA
            UsbOnline = UsbOnline_HID("B533");
            if (UsbOnline.bIsOnline)
            {
                Hook_UsbListen("", "B533", "", 1);
            }
        }

        #endregion ******** Device *******************************************     



        /// <summary>
        /// Runs before the window is shown. It sets the working directory, records paths and
        /// versions in the registry, installs fonts, registers power and session handlers, and
        /// builds the home and settings pages that Window_Loaded and Init_CPUID rely on later.
        /// </summary>
        public Main()
        {
            InitializeComponent();

            //
            string LaunchDir = Directory.GetCurrentDirectory();
            Console.WriteLine($"ZEUS CAST: The current working directory is: {LaunchDir}");

            // 获取当前应用程序的启动路径
            string exeDirectory = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // ApplicationBase is the executable's folder. Making it the working directory lets
            // relative paths resolve there even when the process was started from another folder.
            Console.WriteLine($"ZEUS CAST: he current executable directory is: {exeDirectory}");
            // 切换工作目录到可执行文件所在目录
            Directory.SetCurrentDirectory(exeDirectory);
            // 验证路径是否正确设置
            string NowDir = Directory.GetCurrentDirectory();
            Console.WriteLine($"ZEUS CAST: The updated working directory is: {NowDir}");

            //
            Log.Info($"ZEUS CAST: Started.({NowDir})");

            //
            if (settingsManagerMain == null)
            {
                settingsManagerMain = new GallaRo.SyraRexRegSettingsManager(@"Software\ZEUSCAST");
            }

            //
            if (settingsManagerMain != null)
            {
                // LaunchDirectory keeps the directory the process started in, and WorkDirectory
                // keeps the executable folder now in use; the two differ when the process was
                // started elsewhere.
                settingsManagerMain.SetStringValue("LaunchDirectory", LaunchDir);
                settingsManagerMain.SetStringValue("WorkDirectory", NowDir);

                //
                LogOut = settingsManagerMain.GetDWordValue("Log") ?? 2;
                //--------------------------
                GallaRo.Log.nEnable = LogOut;

                // Get assembly version
                string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // Three version strings are read from the assembly: its version, the file version
                // attribute and the informational version. Each one is logged and stored under its
                // own registry value.
                Console.WriteLine($"ZEUS CAST: Assembly Version: {assemblyVersion}");
                settingsManagerMain.SetStringValue("AssemblyVersion", assemblyVersion);

                // Get file version
                string fileVersion = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
                Console.WriteLine($"ZEUS CAST: File Version: {fileVersion}");
                settingsManagerMain.SetStringValue("FileVersion", fileVersion);

                //
                string productVersion = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
                Console.WriteLine($"ZEUS CAST: Informational(Product) Version: {productVersion}");
                settingsManagerMain.SetStringValue("ProductVersion", productVersion);

                //
                Log.Info($"ZEUS CAST: Version : {fileVersion} : {productVersion}");
            }

            //
            InstallFont();

            //
            RegisterForPowerNotifications();

            // SystemEvents is static, so OnClosed removes all three handlers again; the LCD pages
            // receive session-end notices through them.
            Microsoft.Win32.SystemEvents.SessionEnding += OnSessionEnding;
            Microsoft.Win32.SystemEvents.SessionEnded += OnSessionEnded;
            Microsoft.Win32.SystemEvents.SessionSwitch += OnSessionSwitch;

            //
            ChangeInfoClick.OnLanguageChange += Service_OnChangeLanguage;

            // Origin
            WinSiz = new WindowSize(this);
            notifyIcon = new NotifyIcon(this);


            // Homw
            homeMain = new HomeMain();

            // Setting
            settingMain = new SettingMain();
            // hookSetting points at the settings page, so SetSetting can push changes made
            // elsewhere into that page.
            hookSetting = new HookSetting(settingMain.HookSetting);
            // Loads the saved settings before Nset is read on the lines below.
            settingMain.FileReadUser(2);

            Temperature = settingMain.Nset.Temperature;
            AutoRun = settingMain.Nset.AutoRun;
            // Minimize is set to 1 here whatever the saved settings say; Button_Click_WindowSize
            // sends Tag 3 to SetSize(4) only once Minimize is 2.
            Minimize = 1;
            // LogOut takes the saved setting, while GallaRo.Log.nEnable keeps the registry value
            // assigned earlier in this constructor.
            LogOut = settingMain.Nset.LogOut;
            //
            Log.Info($"ZEUS CAST: Temperature:{Temperature} AutoRun:{AutoRun} Minimize:{Minimize} Log:{LogOut}");

        }

        /// <summary>
        /// Installs four font files, one after another, from the Fonts subfolder of the base
        /// directory. A missing file only writes a line to the console, and the remaining files are
        /// still tried.
        /// </summary>
        void InstallFont()
        {
            // Poppins
            string sFiler01 = "Poppins-Bold.ttf";
            string sWorkingFile01 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fonts", "Poppins", sFiler01);
            // Installer
            if (System.IO.File.Exists(sWorkingFile01))
            {
                FontInstaller.InstallFont(sWorkingFile01);
            }
            else
            {
                Console.WriteLine($"ZEUS CAST: Font file " + sFiler01 + " not found.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            string sFiler02 = "Poppins-Medium.ttf";
            string sWorkingFile02 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fonts", "Poppins", sFiler02);
            // Installer
            if (System.IO.File.Exists(sWorkingFile02))
            {
                FontInstaller.InstallFont(sWorkingFile02);
            }
            else
            {
                Console.WriteLine($"ZEUS CAST: Font file " + sFiler02 + " not found.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            string sFiler03 = "Poppins-Regular.ttf";
            string sWorkingFile03 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fonts", "Poppins", sFiler03);
            // Installer
            if (System.IO.File.Exists(sWorkingFile03))
            {
                FontInstaller.InstallFont(sWorkingFile03);
            }
            else
            {
                Console.WriteLine($"ZEUS CAST: Font file " + sFiler03 + " not found.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            string sFiler04 = "Poppins-Light.ttf";
            string sWorkingFile04 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fonts", "Poppins", sFiler04);
            // Installer
            if (System.IO.File.Exists(sWorkingFile04))
            {
                FontInstaller.InstallFont(sWorkingFile04);
            }
            else
            {
                Console.WriteLine($"ZEUS CAST: Font file " + sFiler04 + " not found.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Stops device work in two passes. First each page that exists gets ExitControl, then the
        /// HID objects for B534, B53A, B538, B53C and B533 stop their threads and are cleared. Null
        /// fields are skipped, so this can run whether or not a device was ever attached.
        /// </summary>
        public void CloseWork()
        {
            // LCD
            if (lChioneLCDMain != null)
            {
                lChioneLCDMain.ExitControl();
            }

            // 
            if (lBoreasLCDMain != null)
            {
                lBoreasLCDMain.ExitControl();
            }

            // 
            if (lAuraLCDMain != null)
            {
                lAuraLCDMain.ExitControl();
            }


            // HELIOS P2
            if (lHeliosP2Main != null)
            {
                lHeliosP2Main.ExitControl();
            }

            // ATLAS P1
            if (atlasP1 != null)
            {
                atlasP1.ExitControl();
            }

            // BOREAS HAVAN
            if (boreasM2 != null)
            {
                boreasM2.ExitControl();
            }

            // CHIONE
            if (chioneDigital != null)
            {
                chioneDigital.ExitControl();
            }

            // CHIONE VA
            if (chioneVa != null)
            {
                chioneVa.ExitControl();
            }

            // AEOLUS P2
            if (hIDB534 != null)
            {
                // Each HID object is stopped after the ExitControl calls above and its field is
                // cleared, so later null checks skip it.
                hIDB534.StopThread();
                hIDB534 = null;
            }

            // BOREAS
            if (hIDB53A != null)
            {
                hIDB53A.StopThread();
                hIDB53A = null;
            }

            // ATLAS
            if (hIDB538 != null)
            {
                hIDB538.StopThread();
                hIDB538 = null;
            }

            // CHIONE
            if (hIDB53C != null)
            {
                hIDB53C.StopThread();
                hIDB53C = null;
            }

            // CHIONE VA
            if (hIDB533 != null)
            {
                hIDB533.StopThread();
                hIDB533 = null;
            }
        }

        #region ******** Main *******************************************  

        /// <summary>
        /// 關閉APP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClosedWindow(object sender, EventArgs e)
        {
            // 
            CloseWork();

            // CPUID
            if (cpuid != null)
            {
                // Device work stops first, then CPUID's own work. A one-second pause separates its
                // CloseWork from Close, and the field is cleared before Shutdown ends the
                // application.
                cpuid.CloseWork();
                Thread.Sleep(1000);
                cpuid.Close();
                cpuid = null;
            }

            //
            Log.Info($"ZEUS CAST: Taskbar: Exit");
            Console.WriteLine($"ZEUS CAST: Taskbar: Exit");

            //
            Application.Current.Shutdown();
        }



        /// <summary>
        /// A click on the window disarms the WM_WINDOWPOSCHANGING guard that WM_DISPLAYCHANGE can
        /// arm, then starts a drag. DragMove throws when the left button is not down, and the empty
        /// catch ignores that.
        /// </summary>
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                isScreenReopened = false;  // Reset screen reopen state
                this.DragMove();
            }
            catch { }
        }

        /// <summary>
        /// Routes title-bar buttons by their Tag. Tag 5 opens HelpWeb and then still reaches
        /// SetSize(5). Tag 3 becomes SetSize(4) while Minimize is 2; every other case passes the
        /// Tag unchanged, so Tag 3 with Minimize 1 calls SetSize(3).
        /// </summary>
        private void Button_Click_WindowSize(object sender, RoutedEventArgs e)
        {
            //
            int iTAG = Convert.ToInt16(((System.Windows.Controls.Button)sender).Tag);
            if (iTAG == 5)
            {
                // HelpWeb holds the help address that GoToPage chose for the page on screen.
                System.Diagnostics.Process.Start(HelpWeb);
            }

            if (iTAG == 3)
            {
                if (Minimize == 2)
                {
                    WinSiz.SetSize(4);
                    return;
                }
            }


            WinSiz.SetSize(iTAG);
        }

        #endregion ******** Main *******************************************     




        #region ******** Programming *******************************************  

        /// <summary>
        /// Runs once the window has loaded and publishes it under "winmain". CPUID must exist
        /// before UsbInit because LinkSub subscribes new HID objects to cpuid.hookup. The home page
        /// opens after the scan, so device entries are already in the menu, and key presses are
        /// passed on from then on.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Properties["winmain"] = this;

            // ===================================================
            //
            Init_CPUID();

            // ===================================================
            // Init connect info
            // 連線初始化先找到裝置Paths後續連線要用
            UsbInit();

            // ===================================================
            // go Home
            GoToHome();

            // ===================================================
            // USB
            this.KeyUp += WinMain_KeyUp;

        }

        #endregion ******** Programming ******************************************* 


        #region ******** CPUID *******************************************  

        public void HookCpuId(int h)
        {
            CpuidBk = h;
        }

        #endregion ******** CPUID *******************************************



        #region ******** Setting *******************************************  

        /// <summary>
        /// Setting values mirrored from the settings page; SetSetting maps modes 1 to 4 onto them.
        /// </summary>
        public int Temperature { get; set; }
        public int AutoRun { get; set; }
        public int Minimize { get; set; }
        public int LogOut { get; set; }



        /// <summary>
        /// Updates the matching property for modes 1 to 4 and leaves them all unchanged for any
        /// other mode. In every case it forwards the mode and value to the settings page through
        /// hookSetting.
        /// </summary>
        public void SetSetting(int mod, int no)
        {
            switch (mod)
            {
                case 1://Temperature
                    Temperature = no;
                    break;
                case 2://AutoRun
                    AutoRun = no;
                    break;
                case 3://Minimize
                    Minimize = no;
                    break;
                case 4://LogOut
                    LogOut = no;
                    break;
            }

            hookSetting(mod, no);
        }

        #endregion ******** Setting *******************************************      



        #region ******** Left Menu *******************************************   

        /// <summary>
        /// Currently selected parent and child menu entries. They start as detached instances, so
        /// the first GoToPage can uncheck them without null checks.
        /// </summary>
        private RadioButtonMenuIcon radioButtonMenuIcon_Parent = new RadioButtonMenuIcon();
        private RadioButtonMenuIcon radioButtonMenuIcon_Child = new RadioButtonMenuIcon();
        /// <summary>
        /// The device panel that was expanded last. Its empty Tag at start never equals a PID note,
        /// so the first Page_Main call only collapses this detached placeholder.
        /// </summary>
        private StackPanel stackPanel = new StackPanel() { Tag = "" };
        /// <summary>
        /// Note of the entry opened last, which is a PID for device entries. LinkSub compares it
        /// with an unplugged PID to decide whether to return to the home page.
        /// </summary>
        private string LeftMenuNote = "";
        /// <summary>
        /// Help address opened by the title-bar help button. GoToPage resets it for parent entries,
        /// and child pages replace it with their own.
        /// </summary>
        private string HelpWeb = "https://www.vendor.example/software/ZeusCast";

        /// <summary>
        /// Checks the home entry and calls GoToPage directly, so the home page is shown without a
        /// click.
        /// </summary>
        void GoToHome()
        {
            Rhome.IsChecked = true;
            GoToPage(Rhome);
        }

        private void RadioButtonMenuIcon_Click_LeftMenu(object sender, RoutedEventArgs e)
        {
            GoToPage((RadioButtonMenuIcon)sender);
        }


        /// <summary>
        /// Dispatches on the entry's Tag, which Add sets to 0 for a device's parent entry and to 10
        /// for its child entries. Tag 0 runs Page_Main and shows the home or settings page for
        /// those notes; Tag 10 runs Page_Child to show a device page. Either way LeftMenuNote
        /// records the entry's Note, so clicking a B53A child leaves it at "B53A".
        /// </summary>
        private void GoToPage(RadioButtonMenuIcon rMenu)
        {
            string noteG;
            noteG = rMenu.Note;
            // Convert.ToInt16 throws on a Tag that is not numeric; every entry built by Add
            // carries 0 or 10.
            int iTag = Convert.ToInt16(rMenu.Tag);
            if (iTag == 0)
            {
                // Reset
                HelpWeb = "https://www.vendor.example/software/ZeusCast";

                //
                Page_Main(rMenu, noteG);

                // 
                if (noteG.Equals("HOME"))
                {
                    contentControl.Content = homeMain;
                }

                // 
                if (noteG.Equals("SETTINGS"))
                {
                    contentControl.Content = settingMain;
                }
            }

            // 如果iTag= 10 是頁子目錄
            if (iTag == 10)
            {
                Page_Child(rMenu, noteG);
            }

            LeftMenuNote = noteG;

            // Parent entry: check it and expand its child panel
            void Page_Main(RadioButtonMenuIcon menu, string note)
            {
                // The previous selection is unchecked and a new detached child placeholder is set,
                // so a parent without a panel leaves no stale child selected.
                radioButtonMenuIcon_Parent.IsChecked = false;
                radioButtonMenuIcon_Child.IsChecked = false;
                radioButtonMenuIcon_Parent = menu;
                radioButtonMenuIcon_Child = new RadioButtonMenuIcon();

                if (!note.Equals("HOME") | !note.Equals("SETTINGS"))
                {
                    string parentNote = radioButtonMenuIcon_Parent.Note;
                    // Collapses the previously opened panel when it belongs to another device; the
                    // same device keeps its panel open.
                    if (!stackPanel.Tag.Equals(parentNote))
                    {
                        stackPanel.Visibility = Visibility.Collapsed;
                    }

                    // Finds the panel that Add tagged with this parent's PID, checks its first
                    // child entry and makes the panel visible. The content changes here only for
                    // HOME and SETTINGS, so the page on screen stays until a child entry is
                    // clicked.
                    foreach (object item in StackPanel_LeftMenu.Children)
                    {
                        if (item is StackPanel panel && panel.Tag.Equals(parentNote))
                        {
                            radioButtonMenuIcon_Child = (RadioButtonMenuIcon)panel.Children[0];
                            radioButtonMenuIcon_Child.IsChecked = true;
                            stackPanel = panel;
                            stackPanel.Visibility = Visibility.Visible;
                        }
                    }
                }
            }

            // Child entry: show the device page
            void Page_Child(RadioButtonMenuIcon menu, string note)
            {
                Console.WriteLine("ZEUS CAST: NextPage '" + menu.User + "'");

                // Each User key maps to one page. The B534 pages, the digital display pages and
                // the B541/B542 page are built on first use and then reused. The LCD and B540
                // pages are the ones LinkSub built and are shown as they are. Cases that set no
                // help address keep the address from the previous entry.
                switch (menu.User)
                {
                    case "AeolusP2Light":
                        if (aeolusP2Light == null)
                        {
                            // The B534 light page is also published under "aeolusP2Light" and
                            // wired to HookPage2Main; LinkSub does the same when it rebuilds this
                            // page.
                            aeolusP2Light = new AeolusP2Light(hIDB534);
                            aeolusP2Light.hookPage2Main += new AeolusP2Light.HookPage2Main(HookPage2Main);
                            Application.Current.Properties["aeolusP2Light"] = aeolusP2Light;
                        }
                        contentControl.Content = aeolusP2Light;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/Aeolus_P2";
                        break;
                    case "AeolusP2FanSpeed":
                        if (aeolusP2FanSpeed == null)
                        {
                            aeolusP2FanSpeed = new AeolusP2FanSpeed(hIDB534, this);
                        }
                        contentControl.Content = aeolusP2FanSpeed;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/Aeolus_P2";
                        break;
                    case "BOREAS Digital Display":
                        if (boreasM2 == null)
                        {
                            boreasM2 = new BoreasDigitalDisplay.BoreasDigital(hIDB53A, this);
                        }
                        contentControl.Content = boreasM2;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/BOREAS_Digital";
                        break;
                    case "ATLAS Digital Display":
                        if (atlasP1 == null)
                        {
                            atlasP1 = new AtlasDigitalDisplay.AtlasDigital(hIDB538, this);
                        }
                        contentControl.Content = atlasP1;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/ATLAS_Digital";
                        break;
                    case "CHIONE Digital Display":
                        if (chioneDigital == null)
                        {
                            chioneDigital = new ChioneDigitalDisplay.ChioneDigital(hIDB53C, this);
                        }
                        contentControl.Content = chioneDigital;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/CHIONE_Digital";
                        break;
                    case "CHIONE LCD Display":
                        contentControl.Content = lChioneLCDMain;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/CHIONE_LCD_Display";
                        break;
                    case "BOREAS LCD Display":
                        contentControl.Content = lBoreasLCDMain;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/BOREAS_LCD_Display";
                        break;
                    case "AURA LCD Display":
                        contentControl.Content = lAuraLCDMain;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/AURA_LCD_Display";
                        break;
                    case "HeliosP2":
                        contentControl.Content = lHeliosP2Main;
                        break;
                    case "HERMES M7":
                    case "HERMES M7 2":
                        if (hermesM7Main == null)
                        {
                            hermesM7Main = new HermesM7.HermesM7Main(this);
                            // Built here with type 2; LinkSub later passes 0, 1, 2 or -1 depending
                            // on which of B541 and B542 it finds.
                            hermesM7Main.API_Type(hIDB541, hIDB542, 2);
                        }
                        contentControl.Content = hermesM7Main;
                        break;
                    case "CHIONE VA Display":
                        if (chioneVa == null)
                        {
                            chioneVa = new ChioneVA.ChioneVAstn(hIDB533, this);
                        }
                        contentControl.Content = chioneVa;
                        HelpWeb = "https://www.vendor.example/Software/ZeusCast/CHIONE_VA_Display";
                        break;
                }

                // Clicking another child of the same device, which has the same Note, only moves
                // the child selection and leaves the parent highlight alone.
                if (radioButtonMenuIcon_Child.Note.Equals(note))
                {
                    radioButtonMenuIcon_Child = menu;
                    return;
                }

                radioButtonMenuIcon_Parent.IsChecked = false;
                radioButtonMenuIcon_Child.IsChecked = false;

                // Finds the parent entry with this PID as its note and checks it. Panels in the
                // menu fail the cast to RadioButtonMenuIcon; the exception is caught and logged,
                // so the scan continues past them.
                foreach (object item in StackPanel_LeftMenu.Children)
                {
                    try
                    {
                        RadioButtonMenuIcon icon = (RadioButtonMenuIcon)item;
                        if (icon.Note.Equals(note))
                        {
                            radioButtonMenuIcon_Parent = icon;
                            radioButtonMenuIcon_Parent.IsChecked = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ZEUS CAST: Error in StackPanel_LeftMenu: " + ex.Message);
                    }
                }

                radioButtonMenuIcon_Child = menu;
            }
        }



        #endregion ******** Left Menu *******************************************  



        #region ******** 設備插拔後控制 *******************************************  
        /// <summary>
        /// 設備連線控制
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        /// <param name="port"></param>
        /// <param name="plug"></param>
        public void MainMenu_Update(string vid, string pid, string port, int plug)
        {
            // Maps a plug event straight onto the menu: 0 removes the PID's entries, 1 appends new
            // ones, and any other value does nothing. Only the menu changes; the device objects
            // that LinkSub manages are not touched.
            if (plug == 0)
            {
                Del(pid);
            }
            if (plug == 1)
            {
                Add(pid);
            }
        }

        /// <summary>
        /// Looks the key up in the application resources. A null key gives "Unknown", a missing key
        /// gives the key itself, and a resource that is not a string gives null through the as
        /// cast.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            // 安全检查：确保 key 不为空
            if (key == null)
            {
                Console.WriteLine("Warning: Attempted to retrieve a localized string with a null key.");
                return "Unknown";
            }

            // 尝试获取并检查字符串是否为 null
            var resources = Application.Current.Resources;
            if (!resources.Contains(key))
            {
                Console.WriteLine($"Warning: Key '{key}' does not exist in the resource dictionary.");
                return key; // 如果没有找到，返回 key 或默认值
            }

            return resources[key] as string;
        }

        /// <summary>
        /// 連線的設備接入 更新主目錄
        /// </summary>
        /// <param name="PID"></param>
        public void Add(string PID)
        {
            // Appends one device to the left menu: a parent entry (Tag 0, Note set to the PID),
            // then a collapsed panel tagged with the PID that holds the child entries (Tag 10,
            // Note set to the PID, User set to the page key Page_Child switches on). Texts are
            // read from resources at call time. Nothing here checks for an existing entry, so a
            // repeated call adds a second copy.
            RadioButtonMenuIcon PrBM;//外框
            string Pname;
            string Psvg;
            RadioButtonMenuIcon CrBM;//內框
            string Cuser;
            string Cnote;
            string Csvg;

            // These defaults are overwritten in every case below; a PID outside the switch still
            // appends a blank parent entry and an empty panel.
            Pname = "AEOLUS P2";
            Psvg = "SVG-AEOLUS P2";

            Csvg = "SVG-LightingEffects";
            Cnote = "Lighting";

            Cuser = "AeolusP2Light";

            //
            string strMainLighting = GetLocalizedString("StrMainLighting");
            string strMainSpeed = GetLocalizedString("StrMainSpeed");
            string strProperties = GetLocalizedString("StrProperties");

            //
            PrBM = new RadioButtonMenuIcon();

            //
            CrBM = new RadioButtonMenuIcon();
            //
            StackPanel stackPanel;
            stackPanel = new StackPanel();
            // The panel's Tag is the PID; Page_Main and Del both find panels by it.
            stackPanel.Tag = PID;
            stackPanel.Visibility = Visibility.Collapsed;

            switch (PID)
            {
                // B534 is the only PID with two children, so its panel holds a lighting entry and
                // a fan speed entry.
                case "B534":// AEOLUS P2
                    // Origin
                    Pname = "AEOLUS P2";
                    Psvg = "SVG-AEOLUS P2";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-LightingEffects";
                    Cnote = strMainLighting;
                    Cuser = "AeolusP2Light";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);

                    // Child 2
                    Csvg = "SVG-Fan";
                    Cnote = strMainSpeed;
                    Cuser = "AeolusP2FanSpeed";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B53A":// BOREAS
                    Pname = "BOREAS Digital";
                    Psvg = "SVG-BOREAS Digital Display";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "BOREAS Digital Display";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B538":// ATLAS P1
                    Pname = "ATLAS Digital";
                    Psvg = "SVG-ATLAS Digital Display";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "ATLAS Digital Display";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B53C":// CHIONE DIGITAL
                    Pname = "CHIONE Digital";
                    Psvg = "SVG-BOREAS Digital Display";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "CHIONE Digital Display";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B53D":
                    Pname = "CHIONE LCD Display";
                    Psvg = "SVG-CHIONE LCD Display";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "CHIONE LCD Display";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B53B":
                    Pname = "BOREAS LCD Display";
                    Psvg = "SVG-BOREAS Digital Display";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "BOREAS LCD Display";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                // B547 and 0111 share one menu layout and the same page key, but each is still
                // filed under its own PID.
                case "B547":
                case "0111":
                    Pname = "AURA LCD Display";
                    Psvg = "SVG-CHIONE LCD Display";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "AURA LCD Display";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B540":// HELIOS P2
                    Pname = "HELIOS P2";
                    Psvg = "SVG-HELIOS P2 PSU";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-HeliosP2";
                    Cnote = strProperties;
                    Cuser = "HeliosP2";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                // B541 and B542 differ only in the child's User key, and Page_Child maps both keys
                // to the same page; LinkSub always adds the pair under B541.
                case "B541":// HERMES M7
                    Pname = "HERMES M7";
                    Psvg = "SVG-HERMES M7";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "HERMES M7";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B542":// HERMES M7
                    Pname = "HERMES M7";
                    Psvg = "SVG-HERMES M7";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "HERMES M7 2";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
                case "B533":// CHIONE VA
                    Pname = "CHIONE VA Display";
                    Psvg = "SVG-VA Digital Display";
                    PrBM_Init(ref PrBM, Pname, PID, Psvg);

                    //
                    Csvg = "SVG-DigitalDisplay";
                    Cnote = strProperties;
                    Cuser = "CHIONE VA Display";
                    CrBM_Init(ref CrBM, ref stackPanel, PID, Cuser, Cnote, Csvg);
                    break;
            }

            // The parent goes in before its panel, so each device takes two adjacent places at the
            // end of the menu.
            StackPanel_LeftMenu.Children.Add(PrBM);
            StackPanel_LeftMenu.Children.Add(stackPanel);

            // Parent menu entry
            void PrBM_Init(ref RadioButtonMenuIcon icon, string name, string pid, string svg)
            {
                // A new icon replaces the caller's one through ref and is wired to the shared
                // click handler.
                icon = new RadioButtonMenuIcon();
                icon.Click += RadioButtonMenuIcon_Click_LeftMenu;
                icon.Content = name;
                icon.Note = pid;
                icon.SVGData = (Geometry)FindResource(svg);
                icon.Tag = 0;
            }

            // Child menu entry, placed in the device panel
            void CrBM_Init(ref RadioButtonMenuIcon icon, ref StackPanel panel, string pid, string user, string text, string svg)
            {
                // Each call makes a new child and adds it to the panel, leaving the caller's CrBM
                // pointing at the last child made.
                icon = new RadioButtonMenuIcon();
                icon.ChildVisibility = Visibility.Visible;
                icon.Click += RadioButtonMenuIcon_Click_LeftMenu;
                icon.LineVisibility = Visibility.Hidden;
                icon.Note = pid;
                icon.Tag = 10;
                icon.User = user;
                icon.Content = text;
                icon.SVGData = (Geometry)FindResource(svg);
                panel.Children.Add(icon);
            }
        }

        /// <summary>
        /// Removes every menu entry and panel whose Note or Tag contains the PID, walking forward
        /// over the menu's children.
        /// </summary>
        public void Del_2(string PID)
        {
            int TotalCount = StackPanel_LeftMenu.Children.Count;

            Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: PID: {PID} : {TotalCount}");

            for (int i = 0; i < StackPanel_LeftMenu.Children.Count; i++)
            {
                UIElement child = StackPanel_LeftMenu.Children[i];

                //
                if (child is RadioButtonMenuIcon radioButtonIcon)
                {
                    try
                    {
                        string name = radioButtonIcon.Note;
                        if (name.IndexOf(PID) > -1)
                        {
                            Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: RadioButtonIcon({i}) : name: {name} ");
                            StackPanel_LeftMenu.Children.Remove(radioButtonIcon);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ZEUS CAST: Error in RadioButtonMenuIcon Del(): " + ex.Message);
                    }
                }

                //
                if (child is StackPanel stackPanel)
                {
                    try
                    {
                        // A panel without a Tag yields a null name; the exception that follows is
                        // caught and logged.
                        string name = stackPanel.Tag?.ToString();
                        if (name.IndexOf(PID) > -1)
                        {
                            StackPanel_LeftMenu.Children.Remove(stackPanel);
                            Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: StackPanel({i}) : name: {name}");
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ZEUS CAST: Error in StackPanel Del(): " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 將畫面主頁移出的設備（StackPanel_LeftMenu）
        /// </summary>
        /// <param name="PID"></param>
        public void Del(string PID)
        {
            // Removes one device from the left menu. The first loop only logs each entry's Note or
            // Tag. The second loop walks backwards, so RemoveAt does not shift entries still to be
            // visited. Matching is by substring: IndexOf(PID) > -1 on a parent's Note or a panel's
            // Tag.
            int TotalCount = StackPanel_LeftMenu.Children.Count;
            int check = StackPanel_LeftMenu.Children.Count;

            Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: PID: {PID} : TotalCount1: {TotalCount}");
            Console.WriteLine("===================================");
            for (int i = 0; i < TotalCount; i++)
            {
                UIElement child = StackPanel_LeftMenu.Children[i];
                if (child is RadioButtonMenuIcon)
                {
                    string name = ((RadioButtonMenuIcon)StackPanel_LeftMenu.Children[i]).Note;
                    Console.WriteLine($"ZEUS CAST: Del():StackPanel_LeftMenu: RadioButtonIcon({i + 1}) : name: '{name}' ");
                }
                else if (child is StackPanel)
                {
                    string name = ((StackPanel)StackPanel_LeftMenu.Children[i]).Tag?.ToString();
                    Console.WriteLine($"ZEUS CAST: Del():StackPanel_LeftMenu: StackPanel({i + 1}) : name: '{name}' ");
                }
            }
            Console.WriteLine("===================================");

            // 
            for (int i = StackPanel_LeftMenu.Children.Count - 1; i >= 0; i--)
            {
                Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: PID: {PID} : Check:{i + 1} / {StackPanel_LeftMenu.Children.Count} =====================");

                if (i < StackPanel_LeftMenu.Children.Count)
                {
                    if (StackPanel_LeftMenu.Children[i] is RadioButtonMenuIcon)
                    {
                        Console.WriteLine($"ZEUS CAST: Del():RadioButtonMenuIcon Check Ok");

                        try
                        {
                            RadioButtonMenuIcon del = (RadioButtonMenuIcon)StackPanel_LeftMenu.Children[i];
                            string name = del.Note;
                            if (name.IndexOf(PID) > -1)
                            {
                                Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: RadioButtonIcon({i + 1}) : name: '{name}' ");
                                StackPanel_LeftMenu.Children.RemoveAt(i);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("ZEUS CAST: Error in RadioButtonMenuIcon Del(): " + ex.Message);
                        }
                    }
                }

                // 
                check = StackPanel_LeftMenu.Children.Count;
                Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 尋找移出該設備UI: PID: {PID} : TotalCount1: {check}");

                // A removal at this index in the step above can leave the list shorter than i,
                // hence the bound check. Example: with children [P1, S1, P2, S2], where P2 and S2
                // belong to B53A, i=3 removes S2; i=2 removes P2 and leaves two items, so this
                // check is skipped; i=1 and i=0 match nothing.
                if (i < StackPanel_LeftMenu.Children.Count)
                {
                    if (StackPanel_LeftMenu.Children[i] is StackPanel)
                    {
                        Console.WriteLine($"ZEUS CAST: Del():StackPanel Check Ok");

                        try
                        {
                            StackPanel del = (StackPanel)StackPanel_LeftMenu.Children[i];
                            string name = del.Tag?.ToString();
                            if (name.IndexOf(PID) > -1)
                            {
                                StackPanel_LeftMenu.Children.RemoveAt(i);
                                Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: StackPanel({i + 1}) : name: '{name}' ");
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("ZEUS CAST: Error in StackPanel Del(): " + ex.Message);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Logs the menu, then walks forward, casting each child both as an entry and as a panel
        /// and removing those whose Note or Tag contains the PID. Each failed cast is caught and
        /// logged.
        /// </summary>
        public void Del_1(string PID)
        {
            int TotalCount = StackPanel_LeftMenu.Children.Count;

            Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: PID: {PID} : TotalCount1: {TotalCount}");
            Console.WriteLine("===================================");

            for (int i = 0; i < TotalCount; i++)
            {
                UIElement child = StackPanel_LeftMenu.Children[i];
                if (child is RadioButtonMenuIcon)
                {
                    string name = ((RadioButtonMenuIcon)StackPanel_LeftMenu.Children[i]).Note;
                    Console.WriteLine($"ZEUS CAST: Del():StackPanel_LeftMenu: RadioButtonIcon({i + 1}) : name: '{name}' ");
                }
                else if (child is StackPanel)
                {
                    string name = ((StackPanel)StackPanel_LeftMenu.Children[i]).Tag?.ToString();
                    Console.WriteLine($"ZEUS CAST: Del():StackPanel_LeftMenu: StackPanel({i + 1}) : name: '{name}' ");
                }
            }
            Console.WriteLine("===================================");

            // 
            for (int i = 0; i < StackPanel_LeftMenu.Children.Count; i++)
            {
                Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: PID: {PID} : TotalCount:{i + 1} / {TotalCount} =====================");
                if (StackPanel_LeftMenu.Children[i] is RadioButtonMenuIcon)
                {
                    Console.WriteLine($"ZEUS CAST: Del():RadioButtonMenuIcon Check Ok");
                }

                try
                {
                    RadioButtonMenuIcon del = (RadioButtonMenuIcon)StackPanel_LeftMenu.Children[i];
                    string name = del.Note;
                    if (name.IndexOf(PID) > -1)
                    {
                        Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: RadioButtonIcon({i + 1}) : name: '{name}' ");
                        StackPanel_LeftMenu.Children.Remove(del);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ZEUS CAST: Error in RadioButtonMenuIcon Del(): " + ex.Message);
                }

                // 
                int check = StackPanel_LeftMenu.Children.Count;
                Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: PID: {PID} : TotalCount2: {check}");

                if (StackPanel_LeftMenu.Children[i] is StackPanel)
                {
                    Console.WriteLine($"ZEUS CAST: Del():StackPanel Check Ok");
                }

                try
                {
                    StackPanel del = (StackPanel)StackPanel_LeftMenu.Children[i];
                    string name = del.Tag?.ToString();
                    if (name.IndexOf(PID) > -1)
                    {
                        StackPanel_LeftMenu.Children.Remove(del);
                        Console.WriteLine($"ZEUS CAST: Del():從ZEUS_CAST 移出該設備UI: StackPanel({i + 1}) : name: '{name}' ");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ZEUS CAST: Error in StackPanel Del(): " + ex.Message);
                }
            }
        }
        #endregion ******** 設備插拔後控制 ******************************************* 





        #region ******** HID Device *******************************************  

        /// <summary>
        /// Win32 message and power event codes compared in WndProc.
        /// </summary>
        const int WM_POWERBROADCAST = 0x0218;
        const int PBT_APMRESUMEAUTOMATIC = 0x0012;  // 设备恢复时触发的参数
        const int PBT_POWERSETTINGCHANGE = 0x8013;

        const int WM_WINDOWPOSCHANGED = 0x0047;  // Defined constant for WM_WINDOWPOSCHANGED
        const int WM_DISPLAYCHANGE = 0x007E;

        /// <summary>
        /// Once the window handle exists, WndProc is hooked into its message processing and the
        /// starting bounds are stored.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);//拿到句柄
            source.AddHook(new HwndSourceHook(WndProc));

            // 
            lastWindowBounds = new Rect(Left, Top, this.Width, this.Height);
        }

        /// <summary>
        /// Armed by WM_DISPLAYCHANGE and cleared by Window_MouseDown. While it is set, WndProc
        /// blocks position changes that would both move and resize the window.
        /// </summary>
        public bool isScreenReopened = false; // Track screen reopen state
        /// <summary>
        /// Read on WM_DISPLAYCHANGE to choose between disarming and arming that guard.
        /// </summary>
        public bool isMinimizedOrHidden = false; // Track screen Resolution state

        private Rect lastWindowBounds;

        //
        private nint GetWindowHandle()
        {
            //Interop需要引入 PresentationFramework
            return new System.Windows.Interop.WindowInteropHelper(this).Handle; //主窗口句柄
        }


        [DllImport("user32.dll")]
        private static extern bool IsIconic(nint hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsZoomed(nint hWnd);

        // Declare SW_MINIMIZE constant
        private const int SW_MINIMIZE = 6;

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(nint hWnd, int nCmdShow);


        /// <summary>
        /// Do Something when windows system msg notification.
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wparam"></param>
        /// <param name="lparam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private nint WndProc(nint hwnd, int msg, nint wparam, IntPtr lparam, ref bool handled)
        {
            // Device-change messages are checked ahead of the switch. The switch then handles
            // resume, display change, size limits and position changes, and every path returns
            // zero.
            if (msg == 0x0219)  // WM_DEVICECHANGE
            {
                // Any WM_DEVICECHANGE restarts the listener. One that arrives before Window_Loaded
                // has run UsbInit finds no listener yet; UsbInit's own scan then finds the device.
                if (lis != null)
                {
                    lis.Start();
                }
            }

            switch (msg)
            {
                case WM_POWERBROADCAST:
                    // Handle system state changes such as resume from suspend
                    if ((int)wparam == PBT_APMRESUMEAUTOMATIC)
                    {
                        // Handle the resume (wake up) event
                        if (lis != null)
                        {
                            // Stopping before starting resets the listener after the system wakes
                            // from sleep.
                            lis.Stop();
                            lis.Start();
                        }
                    }
                    break;
                case WM_DISPLAYCHANGE:
                    // WM_DISPLAYCHANGE carries the width in the low word of lparam and the height
                    // in the high word, with bits per pixel in wparam. Example: lparam 0x04380780
                    // gives width 0x0780 = 1920 and height 0x0438 = 1080.
                    int width = lparam.ToInt32() & 0xFFFF;
                    int height = (lparam.ToInt32() >> 16) & 0xFFFF;
                    int bpp = (int)wparam;
                    nint hWnd = GetWindowHandle();

                    // When isMinimizedOrHidden is true, a display change disarms the
                    // WM_WINDOWPOSCHANGING guard. Otherwise it arms it, and it stays armed until
                    // Window_MouseDown clears it.
                    if (isMinimizedOrHidden)
                    {
                        isScreenReopened = false;
                        Log.Info($"ZEUS CAST: Resolution Change: {width}x{height}, Color depth: {bpp} bit : 1");
                        Log.Info($"ZEUS CAST:Resolution: {width}x{height}, Color depth: {bpp} bit : 1");
                        Console.WriteLine($"ZEUS CAST: WM_DISPLAYCHANG:1: 0x{msg:X} :Resolution: {width}x{height}, Color depth: {bpp} bit : {isScreenReopened}");
                    }
                    else
                    {
                        isScreenReopened = true;
                        Log.Info($"ZEUS CAST: Resolution Change: {width}x{height}, Color depth: {bpp} bit : 2");
                        Console.WriteLine($"ZEUS CAST: WM_DISPLAYCHANG:3: 0x{msg:X} :Resolution: {width}x{height}, Color depth: {bpp} bit : {isScreenReopened}");
                    }
                    break;
                case 0x0024:  // WM_GETMINMAXINFO
                    // Copies the native MINMAXINFO, changes it and writes it back over lparam;
                    // marking the message handled makes this hook's zero the result returned for
                    // it.
                    MINMAXINFO minMaxInfo = (MINMAXINFO)Marshal.PtrToStructure(lparam, typeof(MINMAXINFO));
                    Console.WriteLine($"ZEUS CAST: WM_GETMINMAXINFO: 0x{msg:X} : [({minMaxInfo.ptMaxPosition.X} , {minMaxInfo.ptMaxPosition.Y}) , {minMaxInfo.ptMaxSize.X} , {minMaxInfo.ptMaxSize.Y})] --- [Min({minMaxInfo.ptMinTrackSize.X} , {minMaxInfo.ptMinTrackSize.Y}) , Max({minMaxInfo.ptMaxTrackSize.X} , {minMaxInfo.ptMaxTrackSize.Y})]");
                    // Minimum track size is half of the maximum track size
                    minMaxInfo.ptMinTrackSize.X = minMaxInfo.ptMaxTrackSize.X / 2;
                    // Example: a maximum track size of 3840x2160 gives a minimum of 1920x1080, and
                    // integer division drops any odd remainder.
                    minMaxInfo.ptMinTrackSize.Y = minMaxInfo.ptMaxTrackSize.Y / 2;
                    Marshal.StructureToPtr(minMaxInfo, lparam, true);
                    handled = true;  // We handle the size properly
                    break;
                case WM_WINDOWPOSCHANGED:  // WM_WINDOWPOSCHANGED Get x, y, cx, cy, flags
                    // Only logs the final position and size; flag bit 0x0001 is SWP_NOSIZE and
                    // 0x0002 is SWP_NOMOVE.
                    WINDOWPOS windowPos2 = (WINDOWPOS)Marshal.PtrToStructure(lparam, typeof(WINDOWPOS));
                    int left = windowPos2.x;
                    int top = windowPos2.y;
                    int width1 = windowPos2.cx;
                    int height1 = windowPos2.cy;
                    Console.WriteLine($"ZEUS CAST: WM_WINDOWPOSCHANGED: 0x{msg:X} : ({left} , {top}) ,({width1} , {height1}) - (NOSIZE:{(windowPos2.flags & 0x0001)} , NOMOVE:{(windowPos2.flags & 0x0002)})");
                    break;
                case 0x0046:  // WM_WINDOWPOSCHANGING Get x, y, cx, cy, flags
                    WINDOWPOS windowPos = (WINDOWPOS)Marshal.PtrToStructure(lparam, typeof(WINDOWPOS));
                    int left0 = windowPos.x;
                    int top0 = windowPos.y;
                    int width0 = windowPos.cx;
                    int height0 = windowPos.cy;

                    // Changes that already skip sizing or moving pass through untouched. Only a
                    // change that would both size and move becomes a no-op. Example: flags of 0
                    // become 0x0003 before the struct is written back.
                    if (isScreenReopened)
                    {
                        // Check if the flags indicate a resize or move (if these bits are not set, the window is being maximized/moved)
                        if ((windowPos.flags & 0x0002) == 0 && (windowPos.flags & 0x0001) == 0) // SWP_NOSIZE = 0x0001, SWP_NOMOVE = 0x0002
                        {
                            Console.WriteLine($"ZEUS CAST: WM_WINDOWPOSCHANGING: 0x{msg:X} : Prevent windows from being forced to maximize: ({left0} , {top0}) ,({width0} , {height0}) - (NOSIZE:{(windowPos.flags & 0x0001)} , NOMOVE:{(windowPos.flags & 0x0002)})");
                            // Prevent the window from being maximized or moved by not resizing or moving it
                            windowPos.flags |= 0x0001;  // Set SWP_NOSIZE flag to prevent resizing
                            windowPos.flags |= 0x0002;  // Set SWP_NOMOVE flag to prevent moving
                            Marshal.StructureToPtr(windowPos, lparam, true);  // Write the modified structure back to the window
                            handled = true;  // Mark as handled to prevent default behavior
                        }
                        else
                        {
                            Console.WriteLine($"ZEUS CAST: WM_WINDOWPOSCHANGING2: 0x{msg:X} : ({left0} , {top0}) ,({width0} , {height0}) - (NOSIZE:{(windowPos.flags & 0x0001)} , NOMOVE:{(windowPos.flags & 0x0002)})");
                        }
                    }
                    else
                    {
                        Console.WriteLine($"ZEUS CAST: WM_WINDOWPOSCHANGING: 0x{msg:X} : ({left0} , {top0}) ,({width0} , {height0}) - (NOSIZE:{(windowPos.flags & 0x0001)} , NOMOVE:{(windowPos.flags & 0x0002)})");
                    }
                    break;

            }
            // Zero is returned for every message, handled or not; messages left unhandled continue
            // to WPF's default processing.
            return IntPtr.Zero;
        }


        //WM_GETMINMAXINFO
        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            /// <summary>
            /// Field order follows the Win32 MINMAXINFO layout, so PtrToStructure and
            /// StructureToPtr map it field for field; reordering the fields would move the size
            /// limits to the wrong places.
            /// </summary>
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            /// <summary>
            /// Two 32-bit integers, matching the Win32 POINT used inside MINMAXINFO.
            /// </summary>
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            /// <summary>
            /// Win32 WINDOWPOS layout: two handles, then position, size and the SWP flags. The
            /// order must stay as it is, because WndProc writes this struct back over the native
            /// one.
            /// </summary>
            public nint hwnd;
            public nint hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public uint flags;
        }

        #region COM
        /// <summary>
        /// 確認是否有連接
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        private bool PIDOnline(string pid)
        {
            //DeviceID '3&27545CEF&1&17'
            //USB\VID_1B80&PID_B542\3&27545CEF&1&17
            string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_1B80&PID_" + pid + "%'";
            // Asks WMI for Plug and Play entities whose DeviceID contains the vendor ID and this
            // PID, and returns true for the first one whose Status is "OK". No match, or only
            // other statuses, gives false. The four backslashes in the C# literal become two in
            // the query, which WQL reads as one backslash.
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject device in searcher.Get())
                {
                    string status = (string)device.GetPropertyValue("Status");
                    if (status == "OK")
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        private bool PIDOnline2(string pid)
        {
            // Same query and result rule as PIDOnline, under a different vendor ID; only PID 0111
            // is checked this way.
            string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_1D6B&PID_" + pid + "%'";
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject device in searcher.Get())
                {
                    string status = (string)device.GetPropertyValue("Status");
                    if (status == "OK")
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion COM

        /// <summary>
        /// Check device online
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        /// <param name="port"></param>
        /// <param name="plug"></param>
        private void Hook_UsbListen_0(string vid, string pid, string port, int plug)
        {
            // Routes a plug event to the COM or HID handler using inline PID lists; B547 and 0111
            // are in neither list, so they pass through without effect here.
            if (pid == "B53D" || pid == "B53B" || pid == "B540")
            {
                Hook_UsbListen_COM(vid, pid, port, plug);
                return;
            }

            if (pid == "B534" || pid == "B53A" || pid == "B538" || pid == "B53C" || pid == "B541" || pid == "B542" || pid == "B533")
            {
                Hook_UsbListen_HID(vid, pid, port, plug);
            }
        }


        /// <summary>
        /// Routing tables for Hook_UsbListen; a PID in neither list is ignored. B541 and B542 count
        /// as HID even though UsbInit probes them through WMI.
        /// </summary>
        List<string> comPortDevices = new List<string> { "B53D", "B53B", "B540", "B547", "0111" };
        List<string> hidDevices = new List<string> { "B534", "B53A", "B538", "B53C", "B541", "B542", "B533" };

        private void Hook_UsbListen(string vid, string pid, string port, int plug)
        {
            // Flattening the condition with pre-defined sets
            if (comPortDevices.Contains(pid))
            {
                // Hook_UsbListen_COM returns a Task that is not awaited here, so this method
                // returns before the COM check finishes.
                Hook_UsbListen_COM(vid, pid, port, plug);
            }
            else if (hidDevices.Contains(pid))
            {
                Hook_UsbListen_HID(vid, pid, port, plug);
            }
        }







        /// <summary>
        /// Save the discovered USB PID hardware device path in this window for easy control.
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        /// <param name="port"></param>
        /// <param name="plug"></param>
        private void Hook_UsbListen_HID(string vid, string pid, string port, int plug)
        {
            (bool bIsOnline, string sDevPath, int VerH, int VerL) UsbOnline = UsbOnline_HID(pid);
            // Decides from what is actually listed, not from the plug flag. When the listing
            // disagrees with the event (a removal while the device is still listed, or an arrival
            // while it is not yet listed), it sleeps 200 ms on the calling thread and looks once
            // more. Example: plug 1 with the device missing, then found after the pause, reaches
            // LinkSub as online.
            var (bIsOnline, device, p1, p2) = UsbOnline;

            // 
            var plugged_online = (bIsOnline && plug == 0);
            var plugged_offline = (!bIsOnline && plug == 1);
            Console.WriteLine($"ZEUS CAST: Hook_UsbListen_HID(): PID:{pid} Port:{port} Plug:{plug} isOnline:{bIsOnline}");
            if (plugged_online | plugged_offline)
            {
                Thread.Sleep(200);

                UsbOnline = UsbOnline_HID(pid);
                (bIsOnline, device, p1, p2) = UsbOnline;
                Console.WriteLine($"ZEUS CAST: Hook_UsbListen_HID() Try Again: PID:{pid} Port:{port} Plug:{plug} isOnline:{bIsOnline}");
            }

            //
            LinkSub(pid, bIsOnline, UsbOnline.sDevPath, UsbOnline.VerH, UsbOnline.VerL);
            // port is only logged; the count printed comes from the list that UsbOnline_HID has
            // just refreshed.
            Console.WriteLine($"Hook_UsbListen {uSB_Online.ListHIDPorts.Count}");
        }

        /// <summary>
        /// Same steps as Hook_UsbListen_HID, including the call to LinkSub, but run inside Task.Run
        /// on a thread-pool thread.
        /// </summary>
        public async Task Hook_UsbListen_HID_A(string vid, string pid, string port, int plug)
        {
            await Task.Run(() =>
            {
                (bool bIsOnline, string sDevPath, int VerH, int VerL) UsbOnline = UsbOnline_HID(pid);
                var (bIsOnline, device, p1, p2) = UsbOnline;

                var plugged_online = (bIsOnline && plug == 0);
                var plugged_offline = (!bIsOnline && plug == 1);
                if (plugged_online | plugged_offline)
                {
                    Thread.Sleep(200);

                    UsbOnline = UsbOnline_HID(pid);
                    (bIsOnline, device, p1, p2) = UsbOnline;
                }

                LinkSub(pid, bIsOnline, UsbOnline.sDevPath, UsbOnline.VerH, UsbOnline.VerL);
                Console.WriteLine($"Hook_UsbListen {uSB_Online.ListHIDPorts.Count}");
            });
        }

        /// <summary>
        /// COM counterpart of Hook_UsbListen_HID. Presence comes from a WMI query run as a
        /// background task, using the 0111 variant for PID 0111. When the result contradicts the
        /// plug flag, it queries once more after a 200 ms non-blocking delay. Serial devices have
        /// no device path, so LinkSub receives an empty path and versions of 0 either way.
        /// </summary>
        public async Task Hook_UsbListen_COM(string vid, string pid, string port, int plug)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            bool bIsOnline = false;
            if (pid == "0111")
            {
                bIsOnline = await COMDeviceOnlineAsync2(pid);
            }
            else
            {
                bIsOnline = await COMDeviceOnlineAsync(pid);
            }

            var plugged_online = (bIsOnline && plug == 0);
            var plugged_offline = (!bIsOnline && plug == 1);
            Console.WriteLine($"ZEUS CAST: Hook_UsbListen_COM(): PID:{pid} Port:{port} Plug:{plug} isDeviceOnline:{bIsOnline}");
            if (plugged_online | plugged_offline)
            {
                await Task.Delay(200);
                
                if (pid == "0111")
                {
                    bIsOnline = await COMDeviceOnlineAsync2(pid);
                }
                else
                {
                    bIsOnline = await COMDeviceOnlineAsync(pid);
                }

                Console.WriteLine($"ZEUS CAST: Hook_UsbListen_COM() Try Again: PID:{pid} Port:{port} Plug:{plug} isOnline:{bIsOnline}");
            }


            // Both branches call LinkSub with the same arguments and differ only in the log line;
            // LinkSub itself handles both the online and the offline case.
            if (bIsOnline)
            {
                Console.WriteLine($"ZEUS CAST: COM Device online:{pid}");
                LinkSub(pid, bIsOnline, "", 0, 0);
            }
            else
            {
                Console.WriteLine($"ZEUS CAST: COM Device offline:{pid}");
                LinkSub(pid, bIsOnline, "", 0, 0);
            }


            stopwatch.Stop();
            // The elapsed time covers both WMI queries and the delay when one occurs.
            Console.WriteLine($"ZEUS CAST: Hook_UsbListen {uSB_Online.ListHIDPorts.Count}  :  {stopwatch.ElapsedMilliseconds} ms");
        }

        /// <summary>
        /// Runs the PIDOnline query on a thread-pool thread so the WMI call does not block the
        /// caller; the result rule is unchanged.
        /// </summary>
        private async Task<bool> COMDeviceOnlineAsync(string pid)
        {
            return await Task.Run(() =>
            {
                string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_1B80&PID_" + pid + "%'";
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        string status = (string)device.GetPropertyValue("Status");
                        if (status == "OK")
                        {
                            return true;
                        }
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Thread-pool version of PIDOnline2, used only for PID 0111.
        /// </summary>
        private async Task<bool> COMDeviceOnlineAsync2(string pid)
        {
            return await Task.Run(() =>
            {
                string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_1D6B&PID_" + pid + "%'";
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        string status = (string)device.GetPropertyValue("Status");
                        if (status == "OK")
                        {
                            return true;
                        }
                    }
                }
                return false;
            });
        }

        #endregion ******** HID Device *******************************************  



        #region ******** UsbDeviceOnlineCheck *******************************************  

        /// <summary>
        /// Refreshes the HID list, then returns the first port whose PID equals the argument
        /// ignoring case, with its device path and its high and low firmware versions. When nothing
        /// matches it returns false, an empty path and 0, 0. Every call re-enumerates the devices.
        /// </summary>
        private (bool bIsOnline, string sDevPath, int VerH, int VerL) UsbOnline_HID(string pid)
        {
            uSB_Online.Find();
            foreach (USB_Online.HIDPort _Hid in uSB_Online.ListHIDPorts)
            {
                if (pid.ToLower().Equals(_Hid.PID.ToLower()))
                {
                    Console.WriteLine($"UsbOnline_HID {pid} {_Hid.FirmwareVer_H} {_Hid.FirmwareVer_L}");
                    return (true, _Hid.DevicePath, _Hid.FirmwareVer_H, _Hid.FirmwareVer_L);
                }
            }
            return (false, "", 0, 0);
        }



        #endregion ******** UsbDeviceOnlineCheck ******************************************* 



        #region ******** Link HID/Com Device *******************************************  

        /// <summary>
        /// 0 while the menu holds no entry for the B541/B542 pair, 1 once LinkSub has added it;
        /// Service_OnChangeLanguage reads it to rebuild that entry.
        /// </summary>
        private int hermesM7EntryAdded;

        /// <summary>
        /// Brings the objects, pages and menu into line with one PID's state. B541 and B542 are
        /// handled jointly and return early. For any other PID an offline state first removes the
        /// menu entry, going home if that device's page was open. The switch then stops and clears
        /// the HID objects, while serial devices keep their pages. An online HID PID gets a new HID
        /// object, a cpuid.hookup subscription (except B534) and a menu entry; a serial PID builds
        /// its page once and reloads it on later arrivals.
        /// </summary>
        public void LinkSub(string pid, bool bIsOnline, string sDevPath, int VerH, int VerL)
        {
            Console.WriteLine($"ZEUS CAST: LinkSub(): PID:{pid} Online:{bIsOnline} Path:{sDevPath}");

            // 
            if (pid.Equals("B541") | pid.Equals("B542"))
            {
                bool bIsOnline01 = false;
                string sDevPath01 = "";

                bool bIsOnline02 = false;
                string sDevPath02 = "";


                // B541
                (bool bIsOnline, string sDevPath, int VerH, int VerL) UsbOnline01 = UsbOnline_HID("B541");
                // Both sides are read again whichever PID triggered the call, so one event updates
                // the whole pair.
                bIsOnline01 = UsbOnline01.bIsOnline;
                sDevPath01 = UsbOnline01.sDevPath;
                Console.WriteLine($" #B541 {bIsOnline01} {sDevPath01}");
                // B542
                (bool bIsOnline, string sDevPath, int VerH, int VerL) UsbOnline02 = UsbOnline_HID("B542");
                bIsOnline02 = UsbOnline02.bIsOnline;
                sDevPath02 = UsbOnline02.sDevPath;
                Console.WriteLine($" #B542 {bIsOnline02} {sDevPath02}");
                // A missing side loses both of its objects. A side that is still attached keeps
                // its object, and a new object is made only when the field is null.
                if (!bIsOnline01)
                {
                    hIDB541 = null;
                    hIDB541_II = null;
                }
                if (!bIsOnline02)
                {
                    hIDB542 = null;
                    hIDB542_II = null;
                }

                if (bIsOnline01 & hIDB541 == null)
                {
                    hIDB541 = new HermesM7.HIDB541(sDevPath01, HookHidToMain, UsbOnline01.VerH, UsbOnline01.VerL);
                }
                if (bIsOnline02 & hIDB542 == null)
                {
                    hIDB542 = new HermesM7.HIDB542(sDevPath02, HookHidToMain, UsbOnline02.VerH, UsbOnline02.VerL);
                }

                // An existing page is first given type 0, then 1, 2 or -1 below.
                if (hermesM7Main != null)
                {
                    hermesM7Main.API_Type(hIDB541, hIDB542, 0);
                }
                //
                if (hermesM7Main == null)
                {
                    hermesM7Main = new HermesM7.HermesM7Main(this);
                }

                // The combined condition holds exactly when B541 is online, whether or not B542
                // is. This gives type 1 when B541 is present, type 2 when B542 is present alone,
                // and -1 when neither is; for example B541 absent with B542 present takes the type
                // 2 branch.
                if ((bIsOnline01 & bIsOnline02) | bIsOnline01)
                {
                    // hermesM7EntryAdded stops a second Add("B541") while the entry exists. Add never checks
                    // for duplicates, so without this flag every event would append another entry.
                    if (hermesM7EntryAdded == 0)
                    {
                        Add("B541");
                        hermesM7EntryAdded = 1;
                    }
                    hermesM7Main.API_Type(hIDB541, hIDB542, 1);
                    Console.WriteLine($" #B541 1");
                }
                else if (bIsOnline02)
                {
                    if (hermesM7EntryAdded == 0)
                    {
                        Add("B541");
                        hermesM7EntryAdded = 1;
                    }
                    hermesM7Main.API_Type(hIDB541, hIDB542, 2);
                    Console.WriteLine($" #B541 2");
                }
                else
                {
                    hermesM7Main.API_Type(hIDB541, hIDB542, -1);
                    // The entry is always filed under "B541", even when only B542 was present.
                    // hermesM7EntryAdded is reset so the next plug-in adds it again.
                    Del("B541");
                    hermesM7EntryAdded = 0;
                    if (LeftMenuNote.Equals("B541"))
                    {
                        GoToHome();
                    }
                    Console.WriteLine($" #B541 -1 {LeftMenuNote}  {pid}");
                }
                return;
            }

            // 
            if (!bIsOnline)
            {
                // The offline PID's menu entry is removed before the switch, and the home page
                // opens if LeftMenuNote shows that this device's page was the one on screen.
                Del(pid);

                if (LeftMenuNote.Equals(pid))
                {
                    GoToHome();
                }
            }

            switch (pid)
            {
                case "B534":// AEOLUS P2
                    if (!bIsOnline)
                    {
                        if (hIDB534 != null)
                        {
                            hIDB534.StopThread();
                        }
                        hIDB534 = null;
                        break;
                    }

                    // A new HID object is made on every online call for B534. The two pages and
                    // the tool page are cleared first so they are rebuilt around it, and ToolPage
                    // later wires a new tool to the new light page.
                    hIDB534 = new AeolusP2.HIDB534II(sDevPath, HookHidToMain);

                    // 
                    aeolusP2Light = null;
                    aeolusP2FanSpeed = null;
                    aeolusP2Tool = null;

                    //
                    Add(pid);

                    if (aeolusP2Light == null)
                    {
                        aeolusP2Light = new AeolusP2Light(hIDB534);
                        aeolusP2Light.hookPage2Main += new AeolusP2Light.HookPage2Main(HookPage2Main);
                        Application.Current.Properties["aeolusP2Light"] = aeolusP2Light;
                    }
                    if (aeolusP2FanSpeed == null)
                    {
                        aeolusP2FanSpeed = new AeolusP2FanSpeed(hIDB534, this);
                    }
                    break;
                case "B53A":// BOREAS
                    if (!bIsOnline)
                    {
                        if (hIDB53A != null)
                        {
                            hIDB53A.StopThread();
                            // Unsubscribing with a new delegate for the same target and method
                            // removes the earlier subscription, because delegate equality compares
                            // both.
                            cpuid.hookup -= new CPUID.HookUp(hIDB53A.HookCpuIdUp);
                        }
                        hIDB53A = null;
                        // The page goes with its HID object; the next plug-in builds both anew.
                        boreasM2?.ExitControl();
                        boreasM2 = null;
                        break;
                    }

                    hIDB53A = new BoreasDigitalDisplay.HIDB53AII(sDevPath, HookHidToMain);

                    // Subscribes the display to CPUID updates; the offline branch above removes
                    // the subscription again.
                    cpuid.hookup += new CPUID.HookUp(hIDB53A.HookCpuIdUp);

                    // The offline branch clears this page, so after a replug the page is built
                    // around the new HID object.
                    if (boreasM2 == null)
                    {
                        boreasM2 = new BoreasDigitalDisplay.BoreasDigital(hIDB53A, this);
                    }
                    //
                    Add(pid);
                    break;
                case "B538":// ATLAS P1
                    if (!bIsOnline)
                    {
                        if (hIDB538 != null)
                        {
                            hIDB538.StopThread();
                            cpuid.hookup -= new CPUID.HookUp(hIDB538.HookCpuIdUp);
                        }
                        hIDB538 = null;
                        // The page goes with its HID object; the next plug-in builds both anew.
                        atlasP1?.ExitControl();
                        atlasP1 = null;
                        break;
                    }

                    hIDB538 = new AtlasDigitalDisplay.HIDB538II(sDevPath, HookHidToMain);

                    cpuid.hookup += new CPUID.HookUp(hIDB538.HookCpuIdUp);

                    if (atlasP1 == null)
                    {
                        atlasP1 = new AtlasDigitalDisplay.AtlasDigital(hIDB538, this);
                    }
                    //
                    Add(pid);
                    break;

                case "B53C":// CHIONE DIGITAL
                    if (!bIsOnline)
                    {
                        if (hIDB53C != null)
                        {
                            hIDB53C.StopThread();
                            cpuid.hookup -= new CPUID.HookUp(hIDB53C.HookCpuIdUp);
                        }
                        hIDB53C = null;
                        // The page goes with its HID object; the next plug-in builds both anew.
                        chioneDigital?.ExitControl();
                        chioneDigital = null;
                        break;
                    }

                    hIDB53C = new ChioneDigitalDisplay.HIDB53CII(sDevPath, HookHidToMain);

                    cpuid.hookup += new CPUID.HookUp(hIDB53C.HookCpuIdUp);
                    if (chioneDigital == null)
                    {
                        chioneDigital = new ChioneDigitalDisplay.ChioneDigital(hIDB53C, this);
                    }

                    //
                    Add(pid);
                    break;

                case "B53D":// CHIONE LCD
                    if (!bIsOnline)
                    {
                        // For serial PIDs an unplug only removes the menu entry, which was done
                        // above; the page and its messenger are kept for the next arrival.
                        break;
                    }

                    //
                    Add(pid);

                    // The first arrival builds the messenger and the page; later arrivals call
                    // LoadFirst on the kept page.
                    if (lChioneLCDMain == null)
                    {
                        hIDB53D = new GASerialControl.SerialMessenger(pid);
                        lChioneLCDMain = new ChioneLCDDisplay.ChioneLCDMain(hIDB53D, this);
                    }
                    else
                    {
                        lChioneLCDMain.LoadFirst();
                    }
                    break;
                case "B53B":// BOREAS LCD
                    if (!bIsOnline)
                    {
                        break;
                    }

                    //
                    Add(pid);

                    if (lBoreasLCDMain == null)
                    {
                        hIDB53B = new GASerialControl.SerialMessenger(pid);
                        lBoreasLCDMain = new BoreasLCDDisplay.BoreasLCDMain(hIDB53B, this);
                    }
                    else
                    {
                        lBoreasLCDMain.LoadFirst();
                    }
                    break;
                case "B547":// AURA LCD
                case "0111":// AURA LCD
                    if (!bIsOnline)
                    {
                        break;
                    }

                    //
                    Add(pid);

                    if (lAuraLCDMain == null)
                    {
                        hIDB547 = new GASerialControl.SerialMessenger(pid);
                        lAuraLCDMain = new AuraLCDDisplay.AuraLCDMain(hIDB547, this);
                    }
                    else
                    {
                        lAuraLCDMain.LoadFirst();
                    }
                    break;

                case "B540":// HELIOS P2
                    if (!bIsOnline)
                    {
                        break;
                    }

                    //
                    Add(pid);

                    if (lHeliosP2Main == null)
                    {
                        // The B540 page is built once and is shown again on later arrivals without
                        // a reload.
                        hIDB540 = new GASerialControl_HeliosP2.HeliosSerial();
                        lHeliosP2Main = new HeliosP2.HeliosP2Main(hIDB540, this);
                    }
                    break;

                case "B533":// CHIONE VA
                    if (!bIsOnline)
                    {
                        if (hIDB533 != null)
                        {
                            hIDB533.StopThread();
                            cpuid.hookup -= new CPUID.HookUp(hIDB533.HookCpuIdUp);
                        }
                        hIDB533 = null;
                        // The page goes with its HID object; the next plug-in builds both anew.
                        chioneVa?.ExitControl();
                        chioneVa = null;
                        break;
                    }

                    hIDB533 = new ChioneVA.HIDB533(sDevPath, HookHidToMain);

                    cpuid.hookup += new CPUID.HookUp(hIDB533.HookCpuIdUp);

                    if (chioneVa == null)
                    {
                        chioneVa = new ChioneVA.ChioneVAstn(hIDB533, this);
                    }
                    //
                    Add(pid);
                    break;
                // An empty PID matches none of the cases above and changes nothing in this switch.
                case "":
                    break;
            }
        }
        #endregion ******** Link HID/Com Device ******************************************* 



        #region ******** HID Device *******************************************  


        #region ######## AEOLUS P2 ########  

        /// <summary>
        /// Callback given to each HID object that LinkSub builds.
        /// </summary>
        public void HookHidToMain(string pid, int me) { }

        /// <summary>
        /// Attached to the hookPage2Main event of the B534 light page.
        /// </summary>
        public void HookPage2Main(string pidpage, int me) { }

        /// <summary>
        /// Shows or hides the tool overlay in contentControl2. Value 0 shows it, building it on
        /// first use and wiring its quantity hook to the current light page, which must already
        /// exist. Value 1 clears the overlay, and other values do nothing.
        /// </summary>
        public void ToolPage(int i)
        {
            switch (i)
            {
                case 0:
                    if (aeolusP2Tool == null)
                    {
                        aeolusP2Tool = new AeolusP2Tool();
                        aeolusP2Tool.hook = new AeolusP2Tool.HookQuantity(aeolusP2Light.HookQuantity);
                    }

                    contentControl2.Content = aeolusP2Tool;
                    break;
                case 1:
                    contentControl2.Content = null;
                    break;
            }
        }

        #endregion ######## AEOLUS P2 ########      
        #endregion ******** HID Device *******************************************  

        /// <summary>
        /// 切換語言session
        /// </summary>
        /// <param name="lang"></param>
        private void Service_OnChangeLanguage(string lang)
        {
            // Menu texts are read from resources when Add runs, so each attached device's entry is
            // removed and added again after a language change. Re-added entries go to the end of
            // the menu in this array's order, and their new panels start collapsed.
            string[] pids = { "B534", "B53A", "B538", "B53C", "B53D", "B53B", "B540", "B541", "B542", "B547", "0111", "B533" };
            {
                // Actively check if the device is already online
                foreach (string pid in pids)
                {
                    // These PIDs are checked through WMI, 0111 under its own vendor ID as at start.
                    // The others are checked through the HID device list.
                    if (pid == "B53D" || pid == "B53B" || pid == "B547" || pid == "0111" || pid == "B540")
                    {
                        // The remaining PIDs in this branch use the local PIDOnline defined below,
                        // which runs the same query as the class method.
                        if (pid == "0111" ? PIDOnline2(pid) : PIDOnline(pid))
                        {
                            Del(pid);
                            Add(pid);
                        }
                    }
                    else
                    {
                        if (IsUsbOnline(pid))
                        {
                            Del(pid);
                            Add(pid);
                        }
                    }
                }
            }

            // The HERMES M7 entry is filed under B541 whichever side is plugged, as LinkSub adds
            // it, so while it exists it is built once more here, and the loop's B542 entry goes.
            Del("B541");
            Del("B542");
            if (hermesM7EntryAdded == 1)
            {
                Add("B541");
            }

            // Re-enumerates the HID list on every call and logs each PID found, then reports
            // whether any of them matches ignoring case. The loop above calls it once per HID PID.
            bool IsUsbOnline(string currentPid)
            {
                bool found = false;

                uSB_Online.Find();

                Console.WriteLine("IsUsbOnline ");
                foreach (USB_Online.HIDPort hidPort in uSB_Online.ListHIDPorts)
                {
                    Console.WriteLine($"IsUsbOnline " + hidPort.PID.ToLower());
                }

                foreach (USB_Online.HIDPort hidPort in uSB_Online.ListHIDPorts)
                {
                    // Check PID
                    if (currentPid.ToLower().Equals(hidPort.PID.ToLower()))
                    {
                        found = true;
                        break;
                    }
                }

                return found;
            }

            // This local function is the one called in the loop above, hiding the class member of
            // the same name; it keeps the same query and the same Status rule.
            bool PIDOnline(string pid)
            {
                string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_1B80&PID_" + pid + "%'";
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        string status = (string)device.GetPropertyValue("Status");
                        if (status == "OK")
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }


        // Registers notification for power-related events (sleep/wake)
        public void RegisterForPowerNotifications()
        {
            // The delegate is kept in a field for as long as the registration lasts, so the
            // garbage collector cannot reclaim it while native code still holds its function
            // pointer.
            deviceNotifyCallback = new DeviceNotifyCallbackRoutine(DeviceNotifyCallback);

            DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS notificationParams = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
            {
                Callback = deviceNotifyCallback,
                Context = IntPtr.Zero
            };

            // A nonzero result means registration failed; the error text is written to the console
            // and nothing else changes.
            uint result = PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref notificationParams, ref registrationHandle);
            if (result != 0)
            {
                Console.WriteLine("ZEUS CAST: Error registering for power notifications: " + Marshal.GetLastWin32Error());
            }
            else
            {
                Console.WriteLine("ZEUS CAST: Successfully registered for power notifications!");
            }
        }

        // Unregister from power notifications
        public void UnregisterPowerNotifications()
        {
            // The handle is reset to zero after unregistering, so a second call does nothing.
            if (registrationHandle != IntPtr.Zero)
            {
                PowerUnregisterSuspendResumeNotification(registrationHandle);
                registrationHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Logs the reason and forwards the event to each LCD page that exists; no other page
        /// receives it.
        /// </summary>
        private void OnSessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            // Handle the session ending event (e.g., system shutdown, logoff).
            Log.Info($"ZEUS CAST: The system is shutting down or logging off. Reason:{e.Reason}");

            // LCD
            if (lChioneLCDMain != null)
            {
                lChioneLCDMain.OnSessionEnding(sender, e);
            }

            // 
            if (lBoreasLCDMain != null)
            {
                lBoreasLCDMain.OnSessionEnding(sender, e);
            }

            // 
            if (lAuraLCDMain != null)
            {
                lAuraLCDMain.OnSessionEnding(sender, e);
            }
        }

        /// <summary>
        /// Forwards the session-ended event to each LCD page that exists.
        /// </summary>
        private void OnSessionEnded(object sender, Microsoft.Win32.SessionEndedEventArgs e)
        {
            // Handle the session having ended (e.g., system shutdown, logoff).

            // LCD
            if (lChioneLCDMain != null)
            {
                lChioneLCDMain.OnSessionEnded(sender, e);
            }

            // 
            if (lBoreasLCDMain != null)
            {
                lBoreasLCDMain.OnSessionEnded(sender, e);
            }

            // 
            if (lAuraLCDMain != null)
            {
                lAuraLCDMain.OnSessionEnded(sender, e);
            }
        }

        /// <summary>
        /// Logs lock, unlock and logon; other switch reasons are ignored.
        /// </summary>
        private void OnSessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLock)
            {
                Log.Info($"ZEUS CAST: The system has been locked!");
            }
            else if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionUnlock)
            {
                Log.Info("ZEUS CAST: The user has switched back to the current session!");
            }
            else if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLogon)
            {
                Log.Info("ZEUS CAST: Another user has logged in!");
            }
        }

        /// <summary>
        /// SystemEvents is static and would keep this window reachable through its handlers, so all
        /// three are removed, and the power callback is unregistered while its delegate field is
        /// still alive.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Microsoft.Win32.SystemEvents.SessionEnding -= OnSessionEnding;
            Microsoft.Win32.SystemEvents.SessionEnded -= OnSessionEnded;
            Microsoft.Win32.SystemEvents.SessionSwitch -= OnSessionSwitch;
            UnregisterPowerNotifications();
        }

        // Power notification callback method
        private int DeviceNotifyCallback(nint context, int type, nint setting)
        {
            // Called through the power notification registration; its arguments go unchanged to
            // each LCD page present, and it always returns 0.
            if (lChioneLCDMain != null)
            {
                lChioneLCDMain.DeviceNotifyCallback(context, type, setting);
            }

            // 
            if (lBoreasLCDMain != null)
            {
                lBoreasLCDMain.DeviceNotifyCallback(context, type, setting);
            }

            // 
            if (lAuraLCDMain != null)
            {
                lAuraLCDMain.DeviceNotifyCallback(context, type, setting);
            }

            return 0;
        }

        // Constant for MONITOR POWER ON
        private static readonly Guid GUID_MONITOR_POWER_ON = new Guid("02731015-4510-4526-99E6-E5A17EBD1AEA");

        /// <summary>
        /// Key releases reach the B541/B542 page only once that page has been built.
        /// </summary>
        private void WinMain_KeyUp(object sender, KeyEventArgs e)
        {
            if (hermesM7Main != null)
            {
                hermesM7Main.Keyboard(e);
            }
        }




        // Delegate and Structure definitions for power notifications
        public delegate int DeviceNotifyCallbackRoutine(nint context, int type, nint setting);

        /// <summary>
        /// Mirrors the native subscribe structure: the callback delegate is marshalled as a
        /// function pointer, followed by a context value that is passed back to it, which is zero
        /// here.
        /// </summary>
        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public DeviceNotifyCallbackRoutine Callback;
            public nint Context;
        }

        // This structure is sent when the PBT_POWERSETTINGCHANGE message is sent.
        // It describes the power setting that has changed and contains data about the change
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct POWERBROADCAST_SETTING
        {
            public Guid PowerSetting;
            public Int32 DataLength;
            public Int32 Data;
        }
        // Import PowerRegisterSuspendResumeNotification and PowerUnregisterSuspendResumeNotification from Powrprof.dll
        [DllImport("Powrprof.dll", SetLastError = true)]
        static extern uint PowerRegisterSuspendResumeNotification(uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient, ref nint registrationHandle);

        [DllImport("Powrprof.dll", SetLastError = true)]
        static extern uint PowerUnregisterSuspendResumeNotification(nint RegistrationHandle);

        /// <summary>
        /// Flag telling PowerRegisterSuspendResumeNotification that the recipient is a callback
        /// structure of this kind.
        /// </summary>
        private const uint DEVICE_NOTIFY_CALLBACK = 2;
        private DeviceNotifyCallbackRoutine deviceNotifyCallback;
        /// <summary>
        /// Handle filled in by PowerRegisterSuspendResumeNotification; zero means nothing is
        /// registered.
        /// </summary>
        private nint registrationHandle = IntPtr.Zero;

    }
}
