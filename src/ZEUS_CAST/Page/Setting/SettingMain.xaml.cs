using GallaRo;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ZEUS_CAST.Lang;

namespace ZEUS_CAST.Page.Setting
{
    /// <summary>
    /// The SETTINGS page: temperature unit, run at logon, close button, logging and language,
    /// with the version list (SetVersion) on a second tab.
    /// </summary>
    public partial class SettingMain : UserControl
    {
        /// <summary>
        /// The saved settings. Values are 1 or 2: Temperature 1 °C, 2 °F; AutoRun, LogOut 2 on,
        /// 1 off; Minimize 1 the close button hides to the tray, 2 it exits.
        /// </summary>
        [Serializable]
        public class UserSetting
        {
            public int Temperature { get; set; } = 1;
            public int AutoRun { get; set; } = 1;
            public int Minimize { get; set; } = 1;
            public int LogOut { get; set; } = 2;
            public string Language { get; set; } = "en-US";
        }

        public UserSetting Nset = new UserSetting();

        private const string FileName = "Setting.uo";
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string RunName = "ZEUS CAST";

        Main winmain;

        /// <summary>
        /// Runs inside Main's constructor, before Properties["winmain"] is set, so the window is
        /// taken only when the page is shown.
        /// </summary>
        public SettingMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the saved language, or English when none is saved. App calls it at start, before
        /// Main is built.
        /// </summary>
        public static void LoadLanguage()
        {
            UserSetting saved = HidTool.FileRead<UserSetting>(HidTool.APP_PATH + FileName);
            LanguageManager.Instance.SetLanguage(saved == null ? "en-US" : saved.Language);
        }

        /// <summary>
        /// Loads the saved settings into Nset; when there are none, the defaults are written so the
        /// next start loads a file. There is one settings file, so mode (Main passes 2) picks
        /// nothing.
        /// </summary>
        public void FileReadUser(int mode)
        {
            UserSetting saved = HidTool.FileRead<UserSetting>(HidTool.APP_PATH + FileName);
            if (saved == null)
            {
                Nset = new UserSetting();
                FileWriteUser();
            }
            else
            {
                Nset = saved;
            }
        }

        private bool FileWriteUser()
        {
            return HidTool.FileWrite<UserSetting>(HidTool.APP_PATH + FileName, Nset);
        }

        /// <summary>
        /// Main.HookSetting: called by Main.SetSetting after it took the value. Stores it, saves
        /// it and applies what Main does not: the Run entry (mod 2) and logging (mod 4).
        /// </summary>
        public void HookSetting(int mod, int no)
        {
            switch (mod)
            {
                case 1:
                    Nset.Temperature = no;
                    break;
                case 2:
                    Nset.AutoRun = no;
                    SetAutoRun(no);
                    break;
                case 3:
                    Nset.Minimize = no;
                    break;
                case 4:
                    Nset.LogOut = no;
                    // Main reads "Log" at start.
                    Log.nEnable = no;
                    new SyraRexRegSettingsManager(@"Software\ZEUSCAST").SetDWordValue("Log", no);
                    break;
            }
            FileWriteUser();
            ShowSetting(mod, no);
        }

        /// <summary>
        /// 2 puts the program into the current user's Run key, so it starts at logon; 1 takes it
        /// out.
        /// </summary>
        private void SetAutoRun(int no)
        {
            SyraRexRegSettingsManager run = new SyraRexRegSettingsManager(RunKey);
            if (no == 2)
            {
                run.SetStringValue(RunName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"");
            }
            else
            {
                run.DeleteRegistryValue(RunKey, RunName);
            }
        }

        /// <summary>
        /// Shows the values Main works with (its Minimize starts at 1 whatever was saved).
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (winmain == null)
                {
                    winmain = (Main)Application.Current.Properties["winmain"];
                }
                ShowSetting(1, winmain.Temperature);
                ShowSetting(2, winmain.AutoRun);
                ShowSetting(3, winmain.Minimize);
                ShowSetting(4, winmain.LogOut);
                LanguageEn.IsChecked = LanguageManager.Instance.CurrentLanguage == "en-US";
                LanguageTw.IsChecked = LanguageManager.Instance.CurrentLanguage == "zh-TW";
            }
        }

        /// <summary>
        /// Checks the button whose Tag is "mod,no".
        /// </summary>
        private void ShowSetting(int mod, int no)
        {
            RadioButton[] buttons = { Temperature1, Temperature2, AutoRun1, AutoRun2, Minimize1, Minimize2, LogOut1, LogOut2 };
            foreach (RadioButton button in buttons)
            {
                if (button.Tag.Equals(mod + "," + no))
                {
                    button.IsChecked = true;
                }
            }
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            string[] tag = ((RadioButton)sender).Tag.ToString().Split(',');
            if (winmain == null)
            {
                winmain = (Main)Application.Current.Properties["winmain"];
            }
            winmain.SetSetting(Convert.ToInt32(tag[0]), Convert.ToInt32(tag[1]));
        }

        /// <summary>
        /// Sets the language (ChangeService, which lets LanguageManager swap the strings), has Main
        /// rebuild its menu (ChangeInfoClick), and saves the choice.
        /// </summary>
        private void Language_Click(object sender, RoutedEventArgs e)
        {
            string code = ((RadioButton)sender).Tag.ToString();
            ChangeInfo.Service.ChangeLanguagePublish(code);
            ChangeInfoClick.ChangeLanguagePublish(code);
            Nset.Language = code;
            FileWriteUser();
        }
    }
}
