using System.Windows;

namespace ZEUS_CAST
{
    /// <summary>
    /// App.xaml 的互動邏輯: the start. StartupUri opens Page/Main.xaml.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ZEUS_CAST.Page.Setting.SettingMain.LoadLanguage(); // the saved language, before Main exists
        }
    }
}
