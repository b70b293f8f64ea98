/*
 * Provides a settings panel for an LCD display device, where one control serves three display
 * families chosen by an integer style: 1 and any unknown value act as Chione, 2 as Boreas and 3 as
 * Aura. StartTheme reads the saved demo-switch period and hardware timeout from a registry key for
 * that style, shows them in radio buttons and, when the serial link is open, pushes the timeout to
 * the device. The radio-button and button handlers send each change over the shared
 * SerialMessenger, storing some of them in the registry. Demo-period and brightness/rotation
 * requests go on to the family's main page, which is found in application properties. Replies from
 * the device come in through Messenger_DataReceived and are applied on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPF = System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using GallaRo;
using GASerialControl;
using Microsoft.Win32;
using Newtonsoft.Json;
using ZEUS_CAST.Page.AuraLCDDisplay;
using ZEUS_CAST.Page.BoreasLCDDisplay;
using static GallaRo.GAFWupdate;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// AdvSetupTheme.xaml 的互動邏輯
    /// </summary>
    public partial class AdvSetupTheme : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// These are the option names shown in the multi-select drop-down. SelectedItems mirrors
        /// the list box's current selection as strings. Both collections are created by
        /// DemoModeList during construction.
        /// </summary>
        public ObservableCollection<String> Items { get; set; }
        public ObservableCollection<String> SelectedItems { get; set; }

        /// <summary>
        /// _Style picks the device family and drives the preview size, the registry key and the
        /// main-page lookup. _Mode keeps the constructor's mode argument.
        /// </summary>
        int _Style, _Mode;
        /// <summary>
        /// This is the preview size in whole pixels, overwritten by SetLCDSize. The 480 defaults
        /// match the Chione and fallback sizes.
        /// </summary>
        int nLCDDisplayWidth = 480, nLCDDisplayHeight = 480;
        /// <summary>
        /// LoadSettings creates this lazily on its first run and keeps it afterwards. Until
        /// StartTheme has run it is null, and the handlers then skip their registry writes.
        /// </summary>
        private SyraRexRegSettingsManager settingsManager;
        int currentIndex = 0;
        private SerialMessenger _messenger;

        /// <summary>
        /// These are the main pages of the three families, fetched from
        /// Application.Current.Properties on first use and then cached. Only the one that matches
        /// _Style is ever looked up.
        /// </summary>
        ChioneLCDMain chioneLCDMain;
        BoreasLCDMain boreasLCDMain;
        AuraLCDMain auraLCDMain;
        /// <summary>
        /// Holds the minutes between demo switches, as stored under SwitchPeriod. LoadSettings
        /// accepts 0, 1, 2 or 5 and turns anything else into 0.
        /// </summary>
        private int SwitchPeriodMinutes;
        /// <summary>
        /// Holds the timeout mode 0 to 3 read from HWTimeOut, where each step means 600 seconds on
        /// the device.
        /// </summary>
        private int HWTimeOutMode;


        /// <summary>
        /// Builds the panel for the given family and fills the demo list. Device settings are not
        /// read here; StartTheme has to be called for that.
        /// </summary>
        public AdvSetupTheme(SerialMessenger messenger, int Style, int mode = 0)
        {
            InitializeComponent();
            _messenger = messenger;
            _Style = Style;
            _Mode = mode;

            // Styles 1 and 2 set their own size and product title. Every other style, 3 included,
            // gets 480 by 480 and leaves the title text unchanged.
            switch (_Style)
            {
                case 1: SetLCDSize(480, 480); ProductNameText.Text = "Chione LCD Display"; break;
                case 2: SetLCDSize(272, 480); ProductNameText.Text = "BOREAS LCD Display"; break;
                default: SetLCDSize(480, 480); break;
            }
            DemoModeList();
        }
        /// <summary>
        /// Applies one size to the grid, both background layers, the canvas and the overlay so that
        /// they stay aligned. The stored fields keep it as whole pixels, so a fractional width such
        /// as 272.9 is kept as 272.
        /// </summary>
        private void SetLCDSize(double width, double height)
        {
            nLCDDisplayWidth = (int)width;
            nLCDDisplayHeight = (int)height;
            this.resizableGrid.Width = width;
            this.resizableGrid.Height = height;
            this.backgroundMediaViewer.Width = width;
            this.backgroundMediaViewer.Height = height;
            this.backgroundImage.Width = width;
            this.backgroundImage.Height = height;
            this.canvas.Width = width;
            this.canvas.Height = height;
            this.overlayImage.Width = width;
            this.overlayImage.Height = height;
        }

        /// <summary>
        /// Fills the drop-down with fixed entries and hooks up its events. Running it again would
        /// replace both collections and subscribe the handlers a second time.
        /// </summary>
        void DemoModeList()
        {
            // Init data
            Items = new ObservableCollection<string> { "1 Block", "2 Block", "3 Block", "4 Block", "Clock", "Calendar", "Gallery", "Note" };
            SelectedItems = new ObservableCollection<String>();

            // Set ItemsSource
            multiSelectListBox.ItemsSource = Items;

            // Event handler
            multiSelectTextBox.PreviewMouseDown += MultiSelectTextBox_PreviewMouseDown;
            multiSelectListBox.SelectionChanged += MultiSelectListBox_SelectionChanged;
        }
        private void MultiSelectTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the text box from processing the press itself, so
            // each press only flips the popup open or closed.
            e.Handled = true;
            popup.IsOpen = !popup.IsOpen;
        }

        private void MultiSelectListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectedItems();
        }

        /// <summary>
        /// SelectedItems is cleared and rebuilt from the list box on every change rather than
        /// patched, so it always matches the list box in its selection order. Picking Clock and
        /// then Note shows "Clock, Note", and an empty selection leaves the text empty.
        /// </summary>
        private void UpdateSelectedItems()
        {
            // Update SelectedItems List
            SelectedItems.Clear();
            foreach (var item in multiSelectListBox.SelectedItems)
            {
                SelectedItems.Add(item.ToString());
            }

            // Update Text of TextBox
            multiSelectTextBox.Text = string.Join(", ", SelectedItems);
        }

        public void StopTheme()
        {

        }

        /// <summary>
        /// Entry point that reads the stored settings and brings the device in line with them. It
        /// is also what first sets settingsManager.
        /// </summary>
        public void StartTheme()
        {
            LoadSettings();
        }

        private void LoadSettings()
        {
            // The manager is built once per instance. Style 3 uses the Aura key, and any unknown
            // style shares the Chione key.
            if (settingsManager == null)
            {
                switch (_Style)
                {
                    case 1:
                        settingsManager = new SyraRexRegSettingsManager("Software\\ZEUSCAST\\CHIONE_LCD_Display");
                        break;
                    case 2:
                        settingsManager = new SyraRexRegSettingsManager("Software\\ZEUSCAST\\BOREAS_LCD_Display");
                        break;
                    case 3:
                        settingsManager = new SyraRexRegSettingsManager("Software\\ZEUSCAST\\AURA_LCD_Display");
                        break;
                    default:
                        settingsManager = new SyraRexRegSettingsManager("Software\\ZEUSCAST\\CHIONE_LCD_Display");
                        break;
                }
            }

            if (null != settingsManager)
            {
                // When a value is missing, the period defaults to 2 minutes and the timeout mode
                // to 0.
                SwitchPeriodMinutes = settingsManager.GetDWordValue("SwitchPeriod") ?? 2;
                HWTimeOutMode = settingsManager.GetDWordValue("HWTimeOut") ?? 0;
            }

            // Only the periods offered by the four buttons are accepted. A stored 3, for example,
            // becomes 0 in memory only, while the registry keeps 3 until a button is chosen.
            if (SwitchPeriodMinutes == 0)
            {
                radioStartupDemo0.IsChecked = true;
            }
            else if (SwitchPeriodMinutes == 1)
            {
                radioStartupDemo1.IsChecked = true;
            }
            else if (SwitchPeriodMinutes == 2)
            {
                radioStartupDemo2.IsChecked = true;
            }
            else if (SwitchPeriodMinutes == 5)
            {
                radioStartupDemo3.IsChecked = true;
            }
            else
            {
                SwitchPeriodMinutes = 0;
                radioStartupDemo0.IsChecked = true;
            }

            // The mode is turned into seconds for the device at 600 per step, so mode 2 gives
            // 1200. Any mode outside 0 to 3 is treated as 0.
            uint nTimeout = 0;
            switch (HWTimeOutMode)
            {
                case 0:
                    nTimeout = 0;
                    TimeoutButton0.IsChecked = true;
                    break;
                case 1:
                    nTimeout = 600;
                    TimeoutButton1.IsChecked = true;
                    break;
                case 2:
                    nTimeout = 1200;
                    TimeoutButton2.IsChecked = true;
                    break;
                case 3:
                    nTimeout = 1800;
                    TimeoutButton3.IsChecked = true;
                    break;
                default:
                    nTimeout = 0;
                    TimeoutButton0.IsChecked = true;
                    break;
            }
            // The device is only updated when the link reports open; otherwise only the buttons
            // change. In this method and in the handlers below, each settings send is followed by
            // SendConn(0), except for the preset theme and OSD sends.
            if (_messenger != null)
            {
                if (_messenger.Status())
                {
                    _messenger.SendTimerOut(nTimeout);
                    _messenger.SendConn(0);
                }
            }
        }

        /// <summary>
        /// Called by the messenger with a return code and a message. The work is queued on the
        /// Dispatcher because it touches controls, and this method returns before that work runs.
        /// </summary>
        public void Messenger_DataReceived(int returncode, Int64 lQueueSN, String ReceivedMessage)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (returncode)
                {
                    case 201:
                        // Only replies with code 201 that contain "version" are read, as firmware
                        // info JSON. Other codes change nothing.
                        if (ReceivedMessage.Contains("version"))
                        {
                            MyFWInfoData myFWInfoData = JsonConvert.DeserializeObject<MyFWInfoData>(ReceivedMessage);
                            if (myFWInfoData != null)
                            {
                                int nBrightness = myFWInfoData.Brightness;
                                int nDirection = myFWInfoData.Degree;
                                int nMode = myFWInfoData.Mode;
                                int nOsdState = myFWInfoData.OsdState;
                                int nOS = myFWInfoData.OS;
                                int nProductId = myFWInfoData.ProductId;
                                int nSpace = myFWInfoData.Space;
                                int nStartup_Logo = myFWInfoData.Logo;
                                int nTimeout = myFWInfoData.Timeout;
                                float fMemorySize = 0;
                                // A value of -1 marks a field the device did not report. Free
                                // space is divided by 1024, so 2048 gives 2.0.
                                if (nSpace != -1)
                                {
                                    fMemorySize = (float)nSpace / 1024;
                                }

                                if (nStartup_Logo != -1)
                                {
                                    // A logo value of 1 selects the first button, and any other
                                    // reported value selects the second.
                                    if (nStartup_Logo == 1)
                                    {
                                        radioStartupLogo1.IsChecked = true;
                                    }
                                    else
                                    {
                                        radioStartupLogo2.IsChecked = true;
                                    }

                                }

                                if (nTimeout != -1)
                                {
                                    // The reported timeout is sorted into ranges: 0 is off, 1 to
                                    // 10 is the first step, 11 to 20 the second and 21 to 30 the
                                    // third. For example, 15 selects TimeoutButton2, while a value
                                    // above 30 leaves the current choice unchanged.
                                    if (nTimeout == 0)
                                    {
                                        TimeoutButton0.IsChecked = true;
                                    }
                                    else if (nTimeout > 0 && nTimeout < 11)
                                    {
                                        TimeoutButton1.IsChecked = true;
                                    }
                                    else if (nTimeout > 10 && nTimeout < 21)
                                    {
                                        TimeoutButton2.IsChecked = true;
                                    }
                                    else if (nTimeout > 20 && nTimeout < 31)
                                    {
                                        TimeoutButton3.IsChecked = true;
                                    }
                                }

                                string SN = myFWInfoData.SN;

                                // Each missing version string is shown as "Unknown". A missing
                                // Version object leaves all three texts as they were.
                                if (myFWInfoData.Version != null)
                                {
                                    APVerText.Text = myFWInfoData.Version.App ?? "Unknown";
                                    FWVerText.Text = myFWInfoData.Version.Firmware ?? "Unknown";
                                    HWVerText.Text = myFWInfoData.Version.Hardware ?? "Unknown";
                                }

                                var attribute = myFWInfoData.Attribute;
                            }
                        }
                        break;

                    case 1000:
                        break;
                }
            }));
        }

        /// <summary>
        /// 當選中狀態改變時，更新 SwitchPeriod 的值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartupDemoRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;

            if (radioButton == null)
                return;

            // Without an open link the handler returns before touching the registry, so a period
            // chosen while disconnected is neither saved nor passed to the main page.
            if (_messenger != null)
            {
                if (!_messenger.Status())
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // The buttons map to 0, 1, 2 and 5 minutes, the same set that LoadSettings recognises.
            // An unknown sender writes nothing but still passes 0 on below.
            int nSwitchPeriod = 0;
            if (radioButton == radioStartupDemo0)
            {
                nSwitchPeriod = 0;
                if (settingsManager != null)
                    settingsManager.SetDWordValue("SwitchPeriod", 0);
            }
            else if (radioButton == radioStartupDemo1)
            {
                nSwitchPeriod = 1;
                if (settingsManager != null)
                    settingsManager.SetDWordValue("SwitchPeriod", 1);
            }
            else if (radioButton == radioStartupDemo2)
            {
                nSwitchPeriod = 2;
                if (settingsManager != null)
                    settingsManager.SetDWordValue("SwitchPeriod", 2);
            }
            else if (radioButton == radioStartupDemo3)
            {
                nSwitchPeriod = 5;
                if (settingsManager != null)
                    settingsManager.SetDWordValue("SwitchPeriod", 5);
            }

            // The main page is looked up once by a fixed key and then cached. A missing entry
            // skips the call, and an entry of another type makes the cast throw. Styles 2 and 3
            // pick Boreas and Aura; every other style picks Chione.
            switch (_Style)
            {
                default:
                    if (chioneLCDMain == null)
                        chioneLCDMain = (ChioneLCDMain)System.Windows.Application.Current.Properties["ChioneLCDMain"];
                    if (chioneLCDMain != null)
                        chioneLCDMain.DemoModeSetting(nSwitchPeriod);
                    break;
                case 2:
                    if (boreasLCDMain == null)
                        boreasLCDMain = (BoreasLCDMain)System.Windows.Application.Current.Properties["BoreasLCDMain"];
                    if (boreasLCDMain != null)
                        boreasLCDMain.DemoModeSetting(nSwitchPeriod);
                    break;
                case 3:
                    if (auraLCDMain == null)
                        auraLCDMain = (AuraLCDMain)System.Windows.Application.Current.Properties["AuraLCDMain"];
                    if (auraLCDMain != null)
                        auraLCDMain.DemoModeSetting(nSwitchPeriod);
                    break;
            }
        }

        /// <summary>
        /// 當選中狀態改變時，更新 TimeoutButton的值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeoutRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;

            if (radioButton == null)
                return;

            // Just as for the demo period, a disconnected link leaves both the registry and the
            // device untouched.
            if (_messenger != null)
            {
                if (!_messenger.Status())
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // Seconds for the panel, as in LoadSettings. An unrecognised sender falls back to 0.
            uint nTimeout = 0;
            if (radioButton == TimeoutButton0)
            {
                nTimeout = 0;
            }
            else if (radioButton == TimeoutButton1)
            {
                nTimeout = 600;
            }
            else if (radioButton == TimeoutButton2)
            {
                nTimeout = 1200;
            }
            else if (radioButton == TimeoutButton3)
            {
                nTimeout = 1800;
            }
            else
            {
                nTimeout = 0;
            }

            // The registry keeps the mode 0 to 3 that LoadSettings reads (600 s a step), and is
            // written before the device is told. A failed send therefore still leaves the choice
            // saved.
            if (settingsManager != null)
                settingsManager.SetDWordValue("HWTimeOut", (int)nTimeout / 600);

            // The link state is checked again right before sending, after the registry write.
            if (_messenger != null)
            {
                if (_messenger.Status())
                {
                    _messenger.SendTimerOut(nTimeout);
                    _messenger.SendConn(0);
                }
            }
        }

        /// <summary>
        /// Sends the chosen preset theme id, 0 to 3, straight to the device and stores nothing. A
        /// closed link or an unknown sender sends nothing.
        /// </summary>
        private void HWTimeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;

            if (radioButton == null)
                return;

            if (_messenger != null)
            {
                if (!_messenger.Status())
                {
                    return;
                }
            }
            else
            {
                return;
            }

            if (radioButton == radioHWTimeClose)
            {
                _messenger.SendPresetThemeId(0);
            }
            else if (radioButton == radioHWTimePos1)
            {
                _messenger.SendPresetThemeId(1);
            }
            else if (radioButton == radioHWTimePos2)
            {
                _messenger.SendPresetThemeId(2);
            }
            else if (radioButton == radioHWTimePos3)
            {
                _messenger.SendPresetThemeId(3);
            }
        }

        private void StartupLogoRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Any sender other than radioStartupLogo1 sends logo 2. Nothing is written to the
            // registry, so the device is the only place this choice is kept.
            if (_messenger != null)
            {
                if (_messenger.Status())
                {
                    if (sender == radioStartupLogo1)
                    {
                        _messenger.SendStartupLogo(1);
                    }
                    else
                    {
                        _messenger.SendStartupLogo(2);
                    }
                    _messenger.SendConn(0);
                }
            }
        }

        private void RebootButton_Click(object sender, RoutedEventArgs e)
        {
            if (_messenger != null)
            {
                if (_messenger.Status())
                {
                    // The one-second pause lets the reboot command go out before the link is
                    // stopped, and it blocks the calling thread for that second. SafeStop gets 112
                    // here, while recovery passes 111.
                    _messenger.SendReboot(true);
                    System.Threading.Thread.Sleep(1000);

                    _messenger.SafeStop(112);
                }
            }
        }

        private void RecoveryButton_Click(object sender, RoutedEventArgs e)
        {
            if (_messenger != null)
            {
                if (_messenger.Status())
                {
                    // Follows the same pattern as reboot: send, wait one second, then stop the
                    // link.
                    _messenger.SendRecovery();
                    System.Threading.Thread.Sleep(1000);

                    _messenger.SafeStop(111);
                }
            }
        }

        private void FWUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            if (_messenger != null)
            {
                if (_messenger.Status())
                {
                    // Only clears the OSD state on the device. No SendConn follows here, unlike
                    // the other settings sends.
                    _messenger.SendOSDState(false);
                }
            }
        }

        private void Border_MouseDownBrightness_Rotation(object sender, MouseButtonEventArgs e)
        {
            // The border's Tag holds the index. A null Tag converts to 0, and a non-numeric string
            // throws.
            int nIndex = Convert.ToInt32(((Border)sender).Tag);
            SetOpen_Brightness_Rotation(nIndex);
        }

        /// <summary>
        /// Passes the index to the family's main page, using the same lookup, caching and style
        /// rules as the demo-period handler.
        /// </summary>
        private void SetOpen_Brightness_Rotation(int i)
        {
            switch (_Style)
            {
                default:
                    if (chioneLCDMain == null)
                        chioneLCDMain = (ChioneLCDMain)System.Windows.Application.Current.Properties["ChioneLCDMain"];
                    if (chioneLCDMain != null)
                        chioneLCDMain.Open_Brightness_Rotation_Waiting(i);
                    break;
                case 2:
                    if (boreasLCDMain == null)
                        boreasLCDMain = (BoreasLCDMain)System.Windows.Application.Current.Properties["BoreasLCDMain"];
                    if (boreasLCDMain != null)
                        boreasLCDMain.Open_Brightness_Rotation_Waiting(i);
                    break;
                case 3:
                    if (auraLCDMain == null)
                        auraLCDMain = (AuraLCDMain)System.Windows.Application.Current.Properties["AuraLCDMain"];
                    if (auraLCDMain != null)
                        auraLCDMain.Open_Brightness_Rotation_Waiting(i);
                    break;
            }
        }

        private void ConvertToolButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the media conversion tools through a static helper; the device link plays no
            // part here.
            SyraRexMedia.CallConvertTools();
        }
    }
}
