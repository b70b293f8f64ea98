/*
 * Lists the app version and the firmware of each connected device as ButtonVer rows, and marks
 * each row latest or out of date against a version list fetched from an update server. Each time
 * the page becomes visible the panel is cleared, the list is downloaded and parsed from JSON, the
 * app row is updated, and one row is appended per device the main window holds, through SetVer,
 * SetVerLCD, SetVerDigital or SetVerHL. Versions are compared as integers that ParseVersion makes
 * by dropping the dots. Rows offering an update open their Tag link when clicked, and rows marked
 * latest are disabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ZEUS_CAST.Page.AeolusP2;
using ZEUS_CAST.Page.AtlasDigitalDisplay;
using ZEUS_CAST.Page.AuraLCDDisplay;
using ZEUS_CAST.Page.BoreasDigitalDisplay;
using ZEUS_CAST.Page.BoreasLCDDisplay;
using ZEUS_CAST.Page.ChioneDigitalDisplay;
using ZEUS_CAST.Page.ChioneLCDDisplay;
using ZEUS_CAST.Page.ChioneVA;
using ZEUS_CAST.Themes;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZEUS_CAST.Page.Setting
{
    public partial class SetVersion : UserControl
    {
        Main winmain;
        HIDB534II hid534;
        HIDB53AII hid53A;
        HIDB538II hid538;
        HIDB53CII hid53C;
        HIDB533 hid533;
        ChioneLCDMain lChioneLCDMain;
        BoreasLCDMain lBoreasLCDMain;
        AuraLCDMain lAuraLCDMain;
        /// <summary>
        /// Holds the last list parsed; a failed download leaves it unchanged, and it is empty
        /// before the first success.
        /// </summary>
        List<SerVer> ListSerVer = new List<SerVer>();
        /// <summary>
        /// One entry of the online version list. HID is matched against a device product code or
        /// the app name, and Ve is a dotted version string compared through ParseVersion.
        /// </summary>
        [Serializable]
        public class SerVer
        {
            public string HID { get; set; }
            public string Ve { get; set; }
        }
        /// <summary>
        /// Set and closed only by Writer.
        /// </summary>
        RegistryKey Key;
        public SetVersion()
        {
            InitializeComponent();
        }
        private async void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine("ZEUS CAST: SetVersion: VisibleChanged {0} -> {1}", (bool)e.OldValue, (bool)e.NewValue);
            if ((bool)e.NewValue)
            {
                // Fetched once and reused on later shows.
                if (winmain == null)
                {
                    winmain = (Main)Application.Current.Properties["winmain"];
                }
                // Rows are rebuilt on every show, so clearing first keeps earlier rows from piling
                // up.
                StackPanel_Ver.Children.Clear();

                // Shows the running version right away, before the download finishes.
                this.ZeusVer.Verno = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion; //系統取得
                try
                {
                    using var http = new HttpClient();
                    // An HttpRequestException from this download jumps to the fallback below,
                    // which still lists the devices.
                    var response = await http.GetStringAsync("https://updates.vendor.example/Software/ZeusCast/Version.php");
                    ListSerVer = JsonConvert.DeserializeObject<List<SerVer>>(response);
                    // The app row is compared only on this path; the fallback leaves it with the
                    // version set above and whatever latest state it had before.
                    SetVerApp();
                    // Rows follow this order and appear only for devices the main window currently
                    // holds, so a device without an object adds no row.
                    if (winmain.hIDB534 != null)
                    {
                        hid534 = winmain.hIDB534;
                        SetVer("B534", hid534.USB_30H());
                    }
                    if (winmain.lBoreasLCDMain != null)
                    {
                        lBoreasLCDMain = winmain.lBoreasLCDMain;
                        SetVerLCD("B53B", lBoreasLCDMain.strFWVersion_AP);
                    }
                    if (winmain.lChioneLCDMain != null)
                    {
                        lChioneLCDMain = winmain.lChioneLCDMain;
                        SetVerLCD("B53D", lChioneLCDMain.strFWVersion_AP);
                    }
                    if (winmain.lAuraLCDMain != null)
                    {
                        lAuraLCDMain = winmain.lAuraLCDMain;
                        SetVerLCD("B547", lAuraLCDMain.strFWVersion_AP);
                    }
                    if (winmain.hIDB53A != null)
                    {
                        hid53A = winmain.hIDB53A;
                        SetVerDigital("B53A");
                    }
                    if (winmain.hIDB538 != null)
                    {
                        hid538 = winmain.hIDB538;
                        SetVerDigital("B538");
                    }
                    if (winmain.hIDB53C != null)
                    {
                        hid53C = winmain.hIDB53C;
                        SetVerDigital("B53C");
                    }
                    if (winmain.hIDB541 != null)
                    {
                        // The firmware numbers are displayed in hexadecimal, so high 1 and low 10
                        // show as "1.A", while SetVerHL compares their decimal values.
                        SetVerHL("B541", winmain.hIDB541.FirmwareVer_H, winmain.hIDB541.FirmwareVer_L, winmain.hIDB541.FirmwareVer_H.ToString("X") + "." + winmain.hIDB541.FirmwareVer_L.ToString("X"));
                    }
                    if (winmain.hIDB542 != null)
                    {
                        SetVerHL("B542", winmain.hIDB542.FirmwareVer_H, winmain.hIDB542.FirmwareVer_L, winmain.hIDB542.FirmwareVer_H.ToString("X") + "." + winmain.hIDB542.FirmwareVer_L.ToString("X"));
                    }
                    if (winmain.hIDB533 != null)
                    {
                        hid533 = winmain.hIDB533;
                        SetVerDigital("B533");
                        SetVer("B533", hid533.USB_30H());
                    }
                }
                catch (HttpRequestException ex)
                {
                    MessageBox.Show("ZEUS CAST: Unable to download remote version information." + "：" + ex.Message, "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Without a download the same rows are still built against ListSerVer as last
                    // parsed; when it is empty, SetVer and SetVerHL rows show an update, and
                    // SetVerLCD and SetVerDigital rows show latest.
                    if (winmain.hIDB534 != null)
                    {
                        hid534 = winmain.hIDB534;
                        SetVer("B534", hid534.USB_30H());
                    }
                    if (winmain.lBoreasLCDMain != null)
                    {
                        lBoreasLCDMain = winmain.lBoreasLCDMain;
                        SetVerLCD("B53B", lBoreasLCDMain.strFWVersion_AP);
                    }
                    if (winmain.lChioneLCDMain != null)
                    {
                        lChioneLCDMain = winmain.lChioneLCDMain;
                        SetVerLCD("B53D", lChioneLCDMain.strFWVersion_AP);
                    }
                    if (winmain.lAuraLCDMain != null)
                    {
                        lAuraLCDMain = winmain.lAuraLCDMain;
                        SetVerLCD("B547", lAuraLCDMain.strFWVersion_AP);
                    }
                    if (winmain.hIDB53A != null)
                    {
                        hid53A = winmain.hIDB53A;
                        SetVerDigital("B53A");
                    }
                    if (winmain.hIDB538 != null)
                    {
                        hid538 = winmain.hIDB538;
                        SetVerDigital("B538");
                    }
                    if (winmain.hIDB53C != null)
                    {
                        hid53C = winmain.hIDB53C;
                        SetVerDigital("B53C");
                    }
                    if (winmain.hIDB541 != null)
                    {
                        SetVerHL("B541", winmain.hIDB541.FirmwareVer_H, winmain.hIDB541.FirmwareVer_L, winmain.hIDB541.FirmwareVer_H.ToString("X") + "." + winmain.hIDB541.FirmwareVer_L.ToString("X"));
                    }
                    if (winmain.hIDB542 != null)
                    {
                        SetVerHL("B542", winmain.hIDB542.FirmwareVer_H, winmain.hIDB542.FirmwareVer_L, winmain.hIDB542.FirmwareVer_H.ToString("X") + "." + winmain.hIDB542.FirmwareVer_L.ToString("X"));
                    }
                    if (winmain.hIDB533 != null)
                    {
                        hid533 = winmain.hIDB533;
                        SetVerDigital("B533");
                        SetVer("B533", hid533.USB_30H());
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure lands here and stops adding the remaining rows. This
                    // includes a short firmware reply in SetVer or a version string that ParseVersion cannot
                    // parse.
                    MessageBox.Show("ZEUS CAST: An exception occurred while processing version information." + "：" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Compares the running app version with the "ZEUS CAST" entry. With no matching entry isLatest
        /// stays true, so the button shows as latest and is disabled.
        /// </summary>
        public void SetVerApp()
        {
            bool isLatest = true;
            string HID = "ZEUS CAST";
            string appVersion = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion; //系統取得
            // When several entries share the name, the last one decides.
            foreach (SerVer obj in ListSerVer)
            {
                if (HID.Equals(obj.HID))
                {
                    // For example, "1.2.3" against "1.2.4" gives 123 against 124, so the update
                    // button is shown.
                    isLatest = (ParseVersion(appVersion) >= ParseVersion(obj.Ve));
                }
            }
            this.ZeusVer.Verno = appVersion;
            this.ZeusVer.Tag = "https://updates.vendor.example/Software/ZeusCast/ZeusCast.php";
            // Removing the handler before adding it keeps exactly one, even though this runs on
            // every successful show.
            this.ZeusVer.Click -= ButtonVer_Click;
            this.ZeusVer.Click += ButtonVer_Click;
            if (isLatest)
            {
                this.ZeusVer.LatVis = Visibility.Visible;
                this.ZeusVer.UpVis = Visibility.Hidden;
                // Disabling the row keeps its link from being opened when there is nothing newer.
                this.ZeusVer.IsEnabled = false;
            }
            else
            {
                this.ZeusVer.LatVis = Visibility.Hidden;
                this.ZeusVer.UpVis = Visibility.Visible;
            }
        }
        /// <summary>
        /// Builds a row from the version string that the LCD device object reports. isLatest starts
        /// true and is never changed here, so the row is always shown as latest and disabled, and
        /// the online list is not consulted. An unrecognised pid gives a row with an empty name,
        /// version and link.
        /// </summary>
        public void SetVerLCD(string pid, string strVersion)
        {
            string Name = "";
            string Ver = "";
            string Ver_Download = "";
            bool isLatest = true;
            ButtonVer bv = new ButtonVer();

            switch (pid)
            {
                case "B53B":
                    Name = "BOREAS LCD Display";
                    Ver = strVersion;
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B53B.php";
                    break;
                case "B53D":
                    Name = "Chione LCD Display";
                    Ver = strVersion;
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B53D.php";
                    break;
                case "B547":
                    Name = "Aura LCD Display";
                    Ver = strVersion;
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B547.php";
                    break;
            }
            bv.Tname = Name;
            bv.Verno = Ver;
            bv.Tag = Ver_Download;
            bv.Click += ButtonVer_Click;
            if (isLatest)
            {
                bv.LatVis = Visibility.Visible;
                bv.UpVis = Visibility.Hidden;
                bv.IsEnabled = false;
            }
            else
            {
                bv.LatVis = Visibility.Hidden;
                bv.UpVis = Visibility.Visible;
            }
            StackPanel_Ver.Children.Add(bv);
        }
        /// <summary>
        /// Builds a row from a firmware reply whose bytes 2 and 3 hold the major and minor numbers,
        /// displayed as "major.minor". isLatest starts false, so a pid with no entry in ListSerVer
        /// shows an update, and when several entries match the last one decides. A pid outside the
        /// switch leaves the name, version and link empty.
        /// </summary>
        public void SetVer(string pid, byte[] H30)
        {
            string Name = ""; string Ver = ""; string Ver_Download = "";
            int H_M = H30[2];
            int L_M = H30[3];
            // Weights the major number by ten to match ParseVersion: bytes 1 and 2 give 12, the same as
            // ParseVersion("1.2").
            int VerNo = (H_M * 10) + L_M;
            ButtonVer bv = new ButtonVer();
            bool isLatest = false;
            foreach (SerVer obj in ListSerVer)
            {
                if (pid.Equals(obj.HID))
                {
                    isLatest = (VerNo >= ParseVersion(obj.Ve));
                }
            }
            switch (pid)
            {
                case "B534":
                    Name = "AEOLUS P2";
                    Ver = (H_M).ToString() + "." + (L_M).ToString();
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B534.php";
                    break;
                case "B53B":
                    Name = "BOREAS LCD Display";
                    Ver = (H_M).ToString() + "." + (L_M).ToString();
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B53B.php";
                    break;
                case "B53D":
                    Name = "Chione LCD Display";
                    Ver = (H_M).ToString() + "." + (L_M).ToString();
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B53D.php";
                    break;
                case "B547":
                    Name = "Aura LCD Display";
                    Ver = (H_M).ToString() + "." + (L_M).ToString();
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B547.php";
                    break;
                case "B533":
                    Name = "CHIONE VA";
                    Ver = (H_M).ToString() + "." + (L_M).ToString();
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B533.php";
                    break;
            }
            bv.Tname = Name;
            bv.Verno = Ver;
            bv.Tag = Ver_Download;
            bv.Click += ButtonVer_Click;
            if (isLatest)
            {
                bv.LatVis = Visibility.Visible;
                bv.UpVis = Visibility.Hidden;
                bv.IsEnabled = false;
            }
            else
            {
                bv.LatVis = Visibility.Hidden;
                bv.UpVis = Visibility.Visible;
            }
            StackPanel_Ver.Children.Add(bv);
        }
        /// <summary>
        /// Digital-display devices use fixed version strings and no download link. They are always
        /// shown as latest and disabled, so their empty Tag is never opened. Another pid, such as
        /// B533 whose row SetVer builds, adds no row here.
        /// </summary>
        public void SetVerDigital(string pid)
        {
            string Name = ""; string Ver = ""; string Ver_Download = "";
            ButtonVer bv = new ButtonVer();
            switch (pid)
            {
                case "B53A":
                    Name = "BOREAS";
                    Ver = "1.0";
                    Ver_Download = "";
                    break;
                case "B53C":
                    Name = "CHIONE";
                    Ver = "1.0";
                    Ver_Download = "";
                    break;
                case "B538":
                    Name = "ATLAS";
                    Ver = "1.2";
                    Ver_Download = "";
                    break;
                default:
                    return;
            }
            bv.Tname = Name;
            bv.Verno = Ver;
            bv.Tag = Ver_Download;
            bv.Click += ButtonVer_Click;
            bv.LatVis = Visibility.Visible;
            bv.UpVis = Visibility.Hidden;
            bv.IsEnabled = false;
            StackPanel_Ver.Children.Add(bv);
        }
        /// <summary>
        /// Works like SetVer, except that the caller supplies the high and low numbers and the
        /// display string. VerNo weights H by ten, so H 1 and L 2 give 12, equal to
        /// ParseVersion("1.2"). Both pids share one download page.
        /// </summary>
        public void SetVerHL(string pid, int H, int L, string ShowVer)
        {
            string Name = ""; string Ver_Download = "";
            int VerNo = (H * 10) + L;
            bool isLatest = false;
            foreach (SerVer obj in ListSerVer)
            {
                if (pid.Equals(obj.HID))
                {
                    isLatest = (VerNo >= ParseVersion(obj.Ve));
                }
            }
            ButtonVer bv = new ButtonVer();
            switch (pid)
            {
                case "B541":
                    Name = "Hermes M7";
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B541.php";
                    break;
                case "B542":
                    Name = "Hermes M7 Dongle";
                    Ver_Download = "https://updates.vendor.example/Software/ZeusCast/B541.php";
                    break;
            }
            bv.Tname = Name;
            bv.Verno = ShowVer;
            bv.Tag = Ver_Download;
            bv.Click += ButtonVer_Click;
            if (isLatest)
            {
                bv.LatVis = Visibility.Visible;
                bv.UpVis = Visibility.Hidden;
                bv.IsEnabled = false;
            }
            else
            {
                bv.LatVis = Visibility.Hidden;
                bv.UpVis = Visibility.Visible;
            }
            StackPanel_Ver.Children.Add(bv);
        }
        /// <summary>
        /// Starts a process on the clicked row's Tag, which the builder methods set to the row's
        /// download page; only rows left enabled can raise Click.
        /// </summary>
        private void ButtonVer_Click(object sender, RoutedEventArgs e)
        {
            string URL = ((Button)sender).Tag.ToString();
            Process.Start(URL);
        }
        /// <summary>
        /// Opens the given subkey of the current user hive with write access, stores data under
        /// name, and then closes the key.
        /// </summary>
        public void Writer(string name, string data)
        {
            string keyPath = @"";
            Key = Registry.CurrentUser.OpenSubKey(keyPath, true);
            Key.SetValue(name, data);
            Console.WriteLine("name " + name + " data " + data);
            Key.Close();
        }
        /// <summary>
        /// Removes every dot and reads the rest as one decimal integer: "1.2" gives 12 and "1.2.4"
        /// gives 124. Text with any other non-digit character throws FormatException, and a null
        /// string throws on Replace.
        /// </summary>
        internal static int ParseVersion(string VerS)
        {
            return Convert.ToInt32(VerS.Replace(".", ""));
        }
    }
}
