/*
 * Runs a data theme on one of three LCD models: sensor readings appear in one to three panels over
 * a background picture or clip, and the background is mirrored to the device through a serial
 * messenger. StartTheme picks the model's size, folders and settings file from the style number,
 * lays out the panels, waits for the sensor reader, loads the saved settings or defaults and sends
 * the background, then claims the LCD's four data slots. A sent background is confirmed by a 989
 * answer that Messenger_DataReceived handles on the UI thread; the same handler shows brightness
 * and rotation replies. SetUserNote writes edits back to the settings file, and StopTheme stops
 * the clock and preview and frees the slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using LibVLCSharp.Shared;

using GASerialControl;
using GallaRo;
using static GallaRo.HidTool;
using ZEUS_CAST.Lang;
using Application = System.Windows.Application;
using System.Windows.Threading;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// DataTheme.xaml 的互動邏輯
    /// </summary>
    public partial class DataTheme : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Model chosen by the constructor's Style: 1 is the 480x480 Chione, 2 the 272x480 Boreas,
        /// 3 the 480x480 Aura; any other value is handled as 1 in StartTheme and as Chione in
        /// SetOpen_Brightness_Rotation.
        /// </summary>
        private int screenSize;
        /// <summary>
        /// Layout number from StartTheme: 1 is the single large panel, 2 shows panels A and C, 3
        /// shows A, C and D. It also picks usrDataS1 to usrDataS4 in GetUserNote.
        /// </summary>
        private int DataTheme_No = 0;

        private GallaRo.SyraRexRegSettingsManager settingsManager;
        /// <summary>
        /// Device pixels per layout unit, refreshed by Get_MonitorScale: 1.0 at 96 DPI, 1.5 at 144
        /// DPI.
        /// </summary>
        private double scale = 1;
        private string UsrPath = "";

        /// <summary>
        /// Read from the model's registry key in StartTheme's LoadSettings under the value name
        /// ImageVideoFolder.
        /// </summary>
        private string strImageVideoFolder;
        /// <summary>
        /// Replaced in StartTheme by the 480 or 272 variant to match the model.
        /// </summary>
        private string clearImagePath = "pack://application:,,,/ZEUS CAST;component/Img/LCDDisplay/OSD_Clear272.png";
        private List<MyLCDPlayData> MyLCDPlayDataList = new List<MyLCDPlayData>();
        /// <summary>
        /// 1 crops a picture to fill the LCD, 0 fits it inside with black bars (see PlayBGFile).
        /// </summary>
        private int nCropMethod = 1;

        public string Appl = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        /// <summary>
        /// Settings file name, set per model in StartTheme; the three models share the application
        /// folder, so each model needs its own name.
        /// </summary>
        private string UsrFile = "B53D_DataTheme.zus";

        private System.Windows.Controls.TabItem tabItem = new System.Windows.Controls.TabItem();
        private string[] imageFiles = { };
        private string[] mp4Files = { };

        Main winmain;
        ChioneLCDMain chioneLCDMain;
        ZEUS_CAST.Page.BoreasLCDDisplay.BoreasLCDMain boreasLCDMain;
        ZEUS_CAST.Page.AuraLCDDisplay.AuraLCDMain auraLCDMain;

        private GASerialControl.SerialMessenger _messenger;
        private long lCurrentQueueSN = 0;
        private long lProcessQueueSN = 0;

        private CPUID cpuid;
        private bool CpuRun = false;

        /// <summary>
        /// Same value as Appl; the model folders for images, videos and wallpapers are built under
        /// it.
        /// </summary>
        public string APP_PATH = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

        private string DialogOpenFile_Image = "Image/Video Files(*.PNG;*.JPG;*.JPEG;*.GIF;*.MP4)|*.PNG;*.JPG;*.JPEG;*.GIF;*.MP4;*.MOV;*.AVI";
        /// <summary>
        /// Read once when the control is created, from the user's shell folder list in the
        /// registry.
        /// </summary>
        private string MyPictures = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "My Pictures", String.Empty).ToString();

        /// <summary>
        /// LCD pixel size set by SetLCDSize; GetUserNote sends the background at this size.
        /// </summary>
        public int nLCDDisplayWidth = 480;
        public int nLCDDisplayHeight = 480;
        public int nLCDDisplayBoxWidth = 186;
        public int nLCDDisplayBoxHeight = 186;

        public ClassDisplay classDisplay;
        public UsrDataS usrDataSs;

        private int BkInt = 1;
        private bool NoteInitBool = false;
        /// <summary>
        /// 411 while this theme holds the LCD's data slots, 0 after StopTheme; the delayed retry in
        /// Init_CpuId only runs while it is 411.
        /// </summary>
        private int LcdInfor = 0;


        private System.Windows.Controls.RadioButton radioButtonNw = new System.Windows.Controls.RadioButton();
        System.Windows.Controls.RadioButton radioButtonOd;

        private int page = 1;

        private bool InforBool = true;
        private int InformationUi_List_No;
        private bool SliderLockBool = false;
        private double InforColorH;
        private byte InforColorR = 255;
        private byte InforColorG = 255;
        private byte InforColorB = 255;

        private int api;
        int id;
        private System.Threading.Thread Cthread;
        System.Threading.ManualResetEvent pauseEvent = new System.Threading.ManualResetEvent(true);
        System.Threading.ManualResetEvent stopEvent = new System.Threading.ManualResetEvent(false);
        private long nCurrentQueueSN = 0;
        private int nTotalSendCount = 0;
        private int ApiNo = 0;

        /// <summary>
        /// Background kind and path of the loaded layout, copied from usrDataSs in GetUserNote.
        /// </summary>
        private int UsrBackSort = 1;
        /// <summary>
        /// This relative start value is replaced in GetUserNote by the saved path or by the model's
        /// default wallpaper under UsrPath.
        /// </summary>
        private string UsrBackPath = "image\\Default_wallpaper01.jpg";
        private string Mp4Path = "";
        private DispatcherTimer clockTimer;
        private bool bBusyProcess = false;
        private DispatcherTimer MediaTimer;

        public string CpuName = "";
        public string GpuName1 = "";
        public string GpuName2 = "";
        public string GpuName3 = "";
        public string MbName = "";
        public List<string> DriveName = new List<string>();
        public List<string> MemoryName = new List<string>();
        public List<string> FanName = new List<string>();
        public List<string> FanNamePWM = new List<string>();
        public string CpuTem = "";
        public string CpuUti = "";
        public string CpuPow = "";
        public string CpuClo = "";
        public string CpuVol = "";
        public string GpuTem1 = "";
        public string GpuUti1 = "";
        public string GpuClo1 = "";
        public string GpuVol1 = "";
        public string GpuTem2 = "";
        public string GpuUti2 = "";
        public string GpuClo2 = "";
        public string GpuVol2 = "";
        public string GpuTem3 = "";
        public string GpuUti3 = "";
        public string GpuClo3 = "";
        public string GpuVol3 = "";
        public string MbTem = "";
        public string MbUti = "";
        public List<string> DriveTem = new List<string>();
        public List<string> DriveUti = new List<string>();
        public List<string> MemoryTem = new List<string>();
        public List<string> FanValue = new List<string>();
        public List<string> FanValuePWM = new List<string>();
        private int InforNo = 0;

        private List<Infor> InformationUi_List = new List<Infor>();
        private bool bool_UpdateUiWithLocalizedStrings = true;

        /// <summary>
        /// What each panel A to D shows after a sensor pass: title, reading, unit and colour.
        /// </summary>
        private string DTitA = "", DDatA = "", DUitA = "";
        private string DTitB = "", DDatB = "", DUitB = "";
        private string DTitC = "", DDatC = "", DUitC = "";
        private string DTitD = "", DDatD = "", DUitD = "";
        private byte Ra, Ga, Ba, Rb, Gb, Bb, Rc, Gc, Bc, Rd, Gd, Bd;

        /// <summary>
        /// The panel being edited: 1 to 4 for A to D.
        /// </summary>
        private int nInforSlot = 1;
        /// <summary>
        /// What was last sent to the LCD's data slots 1 to 4, so an unchanged slot is not sent again.
        /// </summary>
        private string[] strInfoSent = new string[5];

        /// <summary>
        /// Style sets screenSize; mode is not read here. Nothing is drawn or sent until StartTheme.
        /// </summary>
        public DataTheme(GASerialControl.SerialMessenger messenger, int Style, int mode = 0)
        {
            InitializeComponent();

            screenSize = Style;
            _messenger = messenger;

            // Application.Current.Properties is the shared lookup between pages; registering under
            // DataTheme lets other pages find this instance.
            winmain = (Main)Application.Current.Properties["winmain"]; 
            Application.Current.Properties["DataTheme"] = this;            
            LanguageManager.Instance.mChangeLanguage += OnLanguageChanged;

            // The image and video folders of all three models are created, whichever model this
            // instance serves.
            SyraRexMedia.EnsureDirectoryExists(APP_PATH + "AuraLCD\\image");
            SyraRexMedia.EnsureDirectoryExists(APP_PATH + "ChioneLCD\\image");
            SyraRexMedia.EnsureDirectoryExists(APP_PATH + "BoreasLCD\\image");

            SyraRexMedia.EnsureDirectoryExists(APP_PATH + "AuraLCD\\video");
            SyraRexMedia.EnsureDirectoryExists(APP_PATH + "ChioneLCD\\video");
            SyraRexMedia.EnsureDirectoryExists(APP_PATH + "BoreasLCD\\video");

            // Each LCD main may still be missing at this point; SetOpen_Brightness_Rotation
            // fetches it again while its field is null.
            if (chioneLCDMain == null)
            {
                chioneLCDMain = (ChioneLCDMain)Application.Current.Properties["ChioneLCDMain"];
            }

            if (boreasLCDMain == null)
            {
                boreasLCDMain = (ZEUS_CAST.Page.BoreasLCDDisplay.BoreasLCDMain)Application.Current.Properties["BoreasLCDMain"];
            }

            if (auraLCDMain == null)
            {
                auraLCDMain = (ZEUS_CAST.Page.AuraLCDDisplay.AuraLCDMain)Application.Current.Properties["AuraLCDMain"];
            }
        }

        /// <summary>
        /// Infor_No is the layout number kept in DataTheme_No (1 single panel, 2 two panels, 3
        /// three panels).
        /// </summary>
        public void StartTheme(int Infor_No = 1)
        {
            DataTheme_No = Infor_No;
            // Size, model folder, settings file name and clear image are set first, because the
            // later steps (background send, default wallpaper path, settings file) all read them.
            switch (screenSize)
            {
                case 1:
                    SetLCDSize(480, 480);
                    UsrPath = APP_PATH + "ChioneLCD\\";
                    UsrFile = "B53D_DataTheme.zus";
                    clearImagePath = "pack://application:,,,/ZEUS CAST;component/Img/LCDDisplay/OSD_Clear480.png";
                    break;
                case 3:
                    SetLCDSize(480, 480);
                    UsrPath = APP_PATH + "AuraLCD\\";
                    UsrFile = "B547_DataTheme.zus";
                    clearImagePath = "pack://application:,,,/ZEUS CAST;component/Img/LCDDisplay/OSD_Clear480.png";
                    break;
                case 2:
                    SetLCDSize(272, 480);
                    UsrPath = APP_PATH + "BoreasLCD\\";
                    UsrFile = "B53B_DataTheme.zus";
                    clearImagePath = "pack://application:,,,/ZEUS CAST;component/Img/LCDDisplay/OSD_Clear272.png";
                    break;
                default:
                    SetLCDSize(480, 480);
                    UsrPath = APP_PATH + "ChioneLCD\\";
                    UsrFile = "B53D_DataTheme.zus";
                    clearImagePath = "pack://application:,,,/ZEUS CAST;component/Img/LCDDisplay/OSD_Clear480.png";
                    break;
            }
            // Order matters: Init_CpuId can load settings and send the background, which needs the
            // size and UsrPath set above. SetLCD(411) comes after it, so the data slots are
            // cleared after the background is queued, and LcdInfor is already 411 when
            // Init_CpuId's 500 ms retry checks it.
            LoadSettings();
            BackgroundInit();
            Get_MonitorScale();
            Set_LcdDisplay2();
            Init_CpuId();
            SetLCD(411);
            GridFrameLCD_4_4.Visibility = Visibility.Visible;

            // Creates the registry settings manager once per instance, keyed by model, then reads
            // the saved image/video folder.
            void LoadSettings()
            {
                if (settingsManager == null)
                {
                    switch (screenSize)
                    {
                        case 1:
                            settingsManager = new GallaRo.SyraRexRegSettingsManager("Software\\ZEUSCAST\\CHIONE_LCD_Display\\DataTheme");
                            break;
                        case 2:
                            settingsManager = new GallaRo.SyraRexRegSettingsManager("Software\\ZEUSCAST\\BOREAS_LCD_Display\\DataTheme");
                            break;
                        case 3:
                            settingsManager = new GallaRo.SyraRexRegSettingsManager("Software\\ZEUSCAST\\AURA_LCD_Display\\DataTheme");
                            break;
                        default:
                            settingsManager = new GallaRo.SyraRexRegSettingsManager("Software\\ZEUSCAST\\CHIONE_LCD_Display\\DataTheme");
                            break;
                    }
                }
                if (settingsManager != null)
                {
                    strImageVideoFolder = settingsManager.GetStringValue("ImageVideoFolder");
                }
            }
            // Stores the main window's DPI factor in scale and returns it. Before the window is
            // shown there is no PresentationSource, and 1.0 is used.
            double Get_MonitorScale()
            {
                PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);
                if (source != null && source.CompositionTarget != null)
                {
                    // M11 is the horizontal scale from layout units to device pixels, e.g. 1.25 at
                    // 120 DPI.
                    Matrix m = source.CompositionTarget.TransformToDevice;

                    return scale = m.M11;
                }
                else
                {
                    return scale = 1.0;
                }
            }
            // Sizes and places the preview panels for the layout in DataTheme_No and the model's
            // width. Layout 1 uses the single Data4_4 panel; larger numbers use Data1_4 with panel
            // A always shown. Layouts 4 and above get no further placement here, and values below
            // 1 change nothing.
            void Set_LcdDisplay2()
            {
                // Single panel: larger fonts on the 480-wide models and smaller ones on the
                // 272-wide Boreas.
                if (DataTheme_No == 1)
                {
                    Data4_4.Visibility = Visibility.Visible;
                    Data1_4.Visibility = Visibility.Collapsed;

                    if (screenSize == 1 || screenSize == 3)
                    {
                        Data4_4.Width = 280;
                        Data4_4.Height = 240;
                        Data4_4TexTitle.FontSize = 24;
                        Data4_4TexData.FontSize = 87;
                        Data4_4TexData.Margin = new Thickness(0, 9, 0, 9);
                        Data4_4TexDataUnit.FontSize = 24;
                    }
                    if (screenSize == 2)
                    {
                        Data4_4.Width = 240;
                        Data4_4.Height = 200;
                        Data4_4TexTitle.FontSize = 18;
                        Data4_4TexData.FontSize = 60;
                        Data4_4TexData.Margin = new Thickness(0, 12, 0, 12);
                        Data4_4TexDataUnit.FontSize = 18;
                    }
                }

                // B is hidden in every multi-panel layout, and C and D are only shown again by the
                // cases below.
                if (DataTheme_No > 1)
                {
                    Data4_4.Visibility = Visibility.Collapsed;
                    Data1_4.Visibility = Visibility.Visible;
                    if (screenSize == 1 || screenSize == 3)
                    {
                        Data1_4.Width = 480;
                    }
                    if (screenSize == 2)
                    {
                        Data1_4.Width = 272;
                    }

                    B1_Data1_4A.Visibility = Visibility.Visible;
                    B1_Data1_4B.Visibility = Visibility.Collapsed;
                    B1_Data1_4C.Visibility = Visibility.Collapsed;
                    B1_Data1_4D.Visibility = Visibility.Collapsed;
                }
                // Layout 2 stacks A at the top and C at the bottom; layout 3 stacks A, C and D.
                switch (DataTheme_No)
                {
                    case 2:
                        {
                            B1_Data1_4C.Visibility = Visibility.Visible;
                            if (screenSize == 1 || screenSize == 3)
                            {
                                // A 240-wide panel with a 120 left margin is centred on 480
                                // pixels: 120 + 240 + 120 = 480.
                                B1(B1_Data1_4A, 240, 200, new Thickness(120, 30, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B2(B2_Data1_4A, HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4ATexTitle, 24, new Thickness(0, -148, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4ATexData, 72, new Thickness(0, 0, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4ATexDataUnit, 24, new Thickness(0, 135, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);

                                B1(B1_Data1_4C, 240, 200, new Thickness(120, 0, 0, 30), HorizontalAlignment.Left, VerticalAlignment.Bottom);
                                B2(B2_Data1_4C, HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4CTexTitle, 24, new Thickness(0, -148, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4CTexData, 72, new Thickness(0, 0, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4CTexDataUnit, 24, new Thickness(0, 135, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                            }
                            if (screenSize == 2)
                            {
                                // On the 272-wide Boreas a 16 left margin centres the same panel:
                                // 16 + 240 + 16 = 272.
                                B1(B1_Data1_4A, 240, 200, new Thickness(16, 30, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B2(B2_Data1_4A, HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4ATexTitle, 24, new Thickness(0, -148, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4ATexData, 72, new Thickness(0, 0, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4ATexDataUnit, 24, new Thickness(0, 135, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);

                                B1(B1_Data1_4C, 240, 200, new Thickness(16, 0, 0, 30), HorizontalAlignment.Left, VerticalAlignment.Bottom);
                                B2(B2_Data1_4C, HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4CTexTitle, 24, new Thickness(0, -148, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4CTexData, 72, new Thickness(0, 0, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                                B3(Data1_4CTexDataUnit, 24, new Thickness(0, 135, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Center);
                            }
                        }
                        break;
                    case 3:
                        {
                            B1_Data1_4C.Visibility = Visibility.Visible;
                            B1_Data1_4D.Visibility = Visibility.Visible;
                            if (screenSize == 1 || screenSize == 3)
                            {
                                // Three 120-high rows start at 38, 180 and 324, so they end at
                                // 158, 300 and 444, leaving gaps of 22 and 24.
                                B1(B1_Data1_4A, 240, 120, new Thickness(30, 38, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B2(B2_Data1_4A, HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4ATexTitle, 20, new Thickness(14, 13, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4ATexData, 60, new Thickness(14, 37, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4ATexDataUnit, 20, new Thickness(168, 80, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);

                                B1(B1_Data1_4C, 240, 120, new Thickness(30, 180, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B2(B2_Data1_4C, HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4CTexTitle, 20, new Thickness(14, 13, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4CTexData, 60, new Thickness(14, 37, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4CTexDataUnit, 20, new Thickness(168, 80, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);

                                B1(B1_Data1_4D, 240, 120, new Thickness(30, 324, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B2(B2_Data1_4D, HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4DTexTitle, 20, new Thickness(14, 13, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4DTexData, 60, new Thickness(14, 37, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4DTexDataUnit, 20, new Thickness(168, 80, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                            }
                            if (screenSize == 2)
                            {
                                // On the Boreas the rows are centred by alignment with no side
                                // margin, instead of the 30-pixel left margin used on the 480-wide
                                // models.
                                B1(B1_Data1_4A, 240, 120, new Thickness(0, 38, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Top);
                                B2(B2_Data1_4A, HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4ATexTitle, 20, new Thickness(14, 13, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4ATexData, 60, new Thickness(14, 37, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4ATexDataUnit, 20, new Thickness(168, 80, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);

                                B1(B1_Data1_4C, 240, 120, new Thickness(0, 180, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Top);
                                B2(B2_Data1_4C, HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4CTexTitle, 20, new Thickness(14, 13, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4CTexData, 60, new Thickness(14, 37, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4CTexDataUnit, 20, new Thickness(168, 80, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);

                                B1(B1_Data1_4D, 240, 120, new Thickness(0, 324, 0, 0), HorizontalAlignment.Center, VerticalAlignment.Top);
                                B2(B2_Data1_4D, HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4DTexTitle, 20, new Thickness(14, 13, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4DTexData, 60, new Thickness(14, 37, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                                B3(Data1_4DTexDataUnit, 20, new Thickness(168, 80, 0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                            }
                        }
                        break;
                }
            }
            // Sets a panel's outer grid size, margin and alignment.
            void B1(Grid g, double w, double h, Thickness t, HorizontalAlignment hor, VerticalAlignment ver)
            {
                g.Width = w;
                g.Height = h;
                g.Margin = t;
                g.HorizontalAlignment = hor;
                g.VerticalAlignment = ver;
            }
            // Sets only the alignment of the inner grid that holds the texts.
            void B2(Grid g, HorizontalAlignment hor, VerticalAlignment ver)
            {
                g.HorizontalAlignment = hor;
                g.VerticalAlignment = ver;
            }
            // Sets a text's font size, margin and alignment; the negative top margin in layout 2
            // lifts the title above the centred reading.
            void B3(TextBlock Tb, double Fs, Thickness t, HorizontalAlignment hor, VerticalAlignment ver)
            {
                Tb.FontSize = Fs;
                Tb.Margin = t;
                Tb.HorizontalAlignment = hor;
                Tb.VerticalAlignment = ver;
            }
        }

        /// <summary>
        /// Stopping the clock first keeps a pending tick from sending readings after the slots are
        /// freed below.
        /// </summary>
        public void StopTheme()
        {
            StopClock();
            backgroundMediaViewer.Stop();
            // The next theme gets the LCD without this theme's readings on it.
            SetLCD(0);
        }

        /// <summary>
        /// Fills the background lists from the model's image\ and video\ folders.
        /// </summary>
        private void BackgroundInit()
        {
            FindPage_Img();
            FindPage_Mp4();
        }

        /// <summary>
        /// Hands the LCD's four data slots to this theme (code 411 from StartTheme) or frees them
        /// (0 from StopTheme); the code is kept in LcdInfor. Either way the slots are cleared, so no
        /// reading from another layout stays on the LCD, and the next pass sends each used slot.
        /// </summary>
        private void SetLCD(int code)
        {
            LcdInfor = code;
            // Slots 1 to 4 match strInfoSent[1] to [4]; index 0 is not used. Resetting an entry to
            // null makes the next pass treat every slot as changed.
            for (int slot = 1; slot <= 4; slot++)
            {
                _messenger.SendInfoData(slot, "", "", "", 0, 0, 0);
                strInfoSent[slot] = null;
            }
        }

        /// <summary>
        /// Sends a background to the LCD and records it; the LCD's 989 answer for it then shows it in
        /// the preview (PerformActions). A picture is sent at w x h, cut or letterboxed as the
        /// preview shows it (nCropMethod); a clip is sent as it is. When the link takes nothing, the
        /// preview is shown at once.
        /// </summary>
        private void PlayBGFile(string path, int w, int h)
        {
            string sendPath = path;
            // Only an existing picture is scaled; a clip, or a path that is not found, is handed
            // to the messenger unchanged.
            if (File.Exists(path) && IsPicture(path))
            {
                // For the Boreas the call is ResizeAndCropImage(path, 272, 480, ...), so the
                // picture is cut to the LCD's own shape rather than stretched.
                byte[] bytes = nCropMethod == 0
                    ? SyraRexMedia.ResizeImage(path, w, h, false, System.Drawing.Color.Black)
                    : SyraRexMedia.ResizeAndCropImage(path, w, h, false);
                // A few rotating names, so a picture still waiting in the queue is not overwritten.
                sendPath = Path.Combine(Path.GetTempPath(), string.Format("ZEUSCAST_LCD{0}_{1}.jpg", screenSize, nTotalSendCount++ % 4));
                File.WriteAllBytes(sendPath, bytes);
            }
            // A positive queue number means the send was queued; the record is matched when the
            // LCD answers 989.
            long sn = _messenger.SendPlayFile(sendPath);
            if (sn > 0)
            {
                // The record keeps the user's file path, not the temporary scaled copy, just as
                // the immediate fallback below does.
                AddMyLCDPlayData(sn, path);
            }
            else
            {
                PerformActions(new MyLCDPlayData { fileName = path });
            }
        }

        private void isVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The messenger's reply callback. All work is moved onto the UI thread with BeginInvoke,
        /// because it touches controls.
        /// </summary>
        public void Messenger_DataReceived(int returncode, long lQueueSN, string ReceivedMessage)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (returncode != 1000 | returncode != 2000)
                {
                    lProcessQueueSN = lQueueSN;
                }
                switch (returncode)
                {
                    // 989 confirms a played file: the record with this queue number is processed,
                    // then the model page's waiting step is closed with code 4. The two console
                    // lines only log how many pictures and clips are listed.
                    case 989:
                        ProcessLCDPlayCallback(lProcessQueueSN);
                        SetOpen_Brightness_Rotation(4);
                        Console.WriteLine(string.Format("ZEUS_CAST: Messenger_DataReceived Img {0}", UniformGrid_Img.Children.Count));
                        Console.WriteLine(string.Format("ZEUS_CAST: Messenger_DataReceived Mp4 {0}", UniformGrid_Mp4.Children.Count));
                        break;
                    // 991 only moves the model page on with code 4 and changes nothing in the
                    // preview.
                    case 991:
                        SetOpen_Brightness_Rotation(4);
                        break;
                    // 1000 carries the brightness value as text, shown as a percentage.
                    case 1000:
                        TextBright.Text = ReceivedMessage + " %";
                        break;
                    // 2000 carries the rotation value as text, shown in degrees.
                    case 2000:
                        TextRotation.Text = ReceivedMessage + " °";
                        break;
                }
            }));
        }

        /// <summary>
        /// Opens the model's brightness, rotation or settings step (i as the border Tags: 0, 1, 2;
        /// 4 after a 989 or 991 answer). Each LCD main is fetched once from Application.Properties.
        /// </summary>
        private void SetOpen_Brightness_Rotation(int i)
        {
            // Same model mapping as StartTheme: 2 is Boreas, 3 is Aura, everything else Chione. If
            // a page is not registered yet, the call is skipped.
            switch (screenSize)
            {
                case 2:
                    if (boreasLCDMain == null)
                        boreasLCDMain = (ZEUS_CAST.Page.BoreasLCDDisplay.BoreasLCDMain)Application.Current.Properties["BoreasLCDMain"];
                    if (boreasLCDMain != null)
                        boreasLCDMain.Open_Brightness_Rotation_Waiting(i);
                    break;
                case 3:
                    if (auraLCDMain == null)
                        auraLCDMain = (ZEUS_CAST.Page.AuraLCDDisplay.AuraLCDMain)Application.Current.Properties["AuraLCDMain"];
                    if (auraLCDMain != null)
                        auraLCDMain.Open_Brightness_Rotation_Waiting(i);
                    break;
                default:
                    if (chioneLCDMain == null)
                        chioneLCDMain = (ChioneLCDMain)Application.Current.Properties["ChioneLCDMain"];
                    if (chioneLCDMain != null)
                        chioneLCDMain.Open_Brightness_Rotation_Waiting(i);
                    break;
            }
        }

        /// <summary>
        /// Only the preview's width is changed; its height is left as the layout defines it. E.g.
        /// (272, 480) makes the Boreas preview 272 wide.
        /// </summary>
        private void SetLCDSize(double width, double height)
        {    
            nLCDDisplayWidth = (int)width;
            nLCDDisplayHeight = (int)height;

            this.backgroundMediaViewer.Width = nLCDDisplayWidth;
            this.backgroundImage.Width = nLCDDisplayWidth;
        }
        /// <summary>
        /// Starts the sensor readings once the shared CPUID reader's HookNo says it is ready: 0
        /// means not yet ready (retried), -1 means no readings, and any other value starts them.
        /// </summary>
        public void Init_CpuId()
        {
            if (cpuid == null)
            {
                cpuid = (CPUID)Application.Current.Properties["cpuid"];
            }

            switch (cpuid.HookNo)
            {
                case 0:
                    // HookNo is read again in 500 ms on the UI thread, which stays free meanwhile;
                    // a theme stopped by then (LcdInfor 0) is not started.
                    System.Threading.Tasks.Task.Delay(500).ContinueWith(t => Dispatcher.BeginInvoke(new Action(() => { if (LcdInfor == 411) Init_CpuId(); })));
                    return;
                // -1 leaves CpuRun false, and no settings or background are loaded by this path.
                case -1:
                    CpuRun = false;
                    return;
                // GetUserNote must run before BkListIsChecked, because it sets UsrBackPath, which
                // that call receives.
                default:
                    CpuRun = true;
                    bool_UpdateUiWithLocalizedStrings = true;
                    CpuId_Start();
                    GetUserNote(DataTheme_No);
                    BkListIsChecked(UsrBackPath);
                    break;
            }
        }

        /// <summary>
        /// Copies the edited usrDataSs into the slot for Infor_No and writes the whole settings
        /// file. classDisplay must already be loaded, e.g. by GetUserNote.
        /// </summary>
        public void SetUserNote(int Infor_No = 0)
        {
            // For 0 or any value outside 1 to 4 no slot changes, but the file is still written.
            switch (Infor_No)
            {
                case 1:
                    {
                        classDisplay.usrDataS1 = usrDataSs;
                    } break;
                case 2:
                    {
                        classDisplay.usrDataS2 = usrDataSs;
                    }
                    break;
                case 3:
                    {
                        classDisplay.usrDataS3 = usrDataSs;
                    }
                    break;
                case 4:
                    {
                        classDisplay.usrDataS4 = usrDataSs;
                    }
                    break;
            }

            // The file sits in the application folder under the model's own name, so each model
            // keeps separate settings.
            FileWrite<ClassDisplay>(Appl + UsrFile, classDisplay);
        }

        /// <summary>
        /// The settings used when none could be read: in every layout A shows the CPU temperature,
        /// B the GPU load, C the GPU temperature and D the motherboard temperature, in white, over
        /// the model's default wallpaper. The names stay empty, so the first device of each kind is
        /// shown. NoteInitBool marks the settings as new.
        /// </summary>
        private void NoteInit(int Infor_No)
        {
            // Sets one panel's device, sensor, title and white colour (R = G = B = 255).
            void Fill(UsrData usrData, int device, int sensor, string title)
            {
                usrData.InforDEVICE = device;
                usrData.InforSENSOR = sensor;
                usrData.Title = title;
                usrData.R = usrData.G = usrData.B = 255;
            }
            classDisplay = new ClassDisplay();
            // All four layouts get the same defaults; Infor_No does not change which ones are
            // filled.
            foreach (UsrDataS usrDataS in new[] { classDisplay.usrDataS1, classDisplay.usrDataS2, classDisplay.usrDataS3, classDisplay.usrDataS4 })
            {
                Fill(usrDataS.usrDataA, 4, 2, "CPU Temp.");
                Fill(usrDataS.usrDataB, 20, 32, "GPU Load");
                Fill(usrDataS.usrDataC, 20, 2, "GPU Temp.");
                Fill(usrDataS.usrDataD, 400, 2, "MB Temp.");
                usrDataS.UsrBackSort = 1;
                usrDataS.UsrBackPath = UsrPath + "image\\Default_wallpaper01.jpg";
            }
            NoteInitBool = true;
        }
        /// <summary>
        /// Loads the settings file, or the defaults when it cannot be read, then picks the layout
        /// for Infor_No and sends its background to the LCD.
        /// </summary>
        public void GetUserNote(int Infor_No)
        {
            // A null result, whether from a missing or an unreadable file, is replaced by the
            // defaults from NoteInit.
            classDisplay =FileRead< ClassDisplay>(Appl + UsrFile);
            if (classDisplay == null)
            {
                 NoteInit(Infor_No);
            }
            // Slot 1 is the default, so 1 and any number outside 2 to 4 (such as 0 or 5) use
            // usrDataS1.
            usrDataSs = classDisplay.usrDataS1;
            switch (Infor_No)
            {
                case 2: { usrDataSs = classDisplay.usrDataS2; }
                    break;
                case 3: { usrDataSs = classDisplay.usrDataS3; }
                    break;                
                case 4: { usrDataSs = classDisplay.usrDataS4; }
                    break;

            }
            UsrBackSort = usrDataSs.UsrBackSort;
            UsrBackPath = usrDataSs.UsrBackPath;

            Console.WriteLine(string.Format("GetUserNote UsrBackSort {0}", UsrBackSort));
            Console.WriteLine("GetUserNote UsrBackPath " + UsrBackPath);

            // If the saved background no longer exists, the model's default wallpaper is used. The
            // change goes only to UsrBackPath; usrDataSs keeps the old path.
            if (!File.Exists(UsrBackPath))
            {
                UsrBackPath = UsrPath + "image\\Default_wallpaper01.jpg";
            }
            // Sent at the size set by SetLCDSize, e.g. 272x480 on the Boreas.
            PlayBGFile(UsrBackPath, nLCDDisplayWidth, nLCDDisplayHeight);
            Console.WriteLine(string.Format("SetUserNote Img {0}", UniformGrid_Img.Children.Count));
            Console.WriteLine(string.Format("SetUserNote Mp4 {0}", UniformGrid_Mp4.Children.Count));
        }
    }
}
