/*
 * Drives a weather screen for one of three LCD panel styles, sized by style in the constructor.
 * Nothing refreshes until StartTheme runs. It reads the location index and API key from a
 * per-style settings path, fills the city picker from city.list.json, and starts a one-minute
 * timer whose ticks fetch current conditions for fixed coordinates and show temperature,
 * description and icon. Separately, the button handler looks up the picked city, fetches its
 * weather with the shared HttpClient, and picks a looping background clip from the description;
 * Apply sends that clip's path over the serial messenger, and StopTheme halts the timer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// WeatherTheme.xaml 的互動邏輯
    /// </summary>
    public partial class WeatherTheme : UserControl
    {
        /// <summary>
        /// Shared across instances and used by GetWeather; GetWeatherDataAsync builds its own
        /// client per call instead.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Kept in step with the visual size by SetLCDSize; 480 by 480 until the constructor
        /// changes it.
        /// </summary>
        int nLCDDisplayWidth = 480;
        int nLCDDisplayHeight = 480;

        /// <summary>
        /// 1, 2 and 3 pick the panel family for size, settings path and the main window to notify;
        /// the default arms treat any other value as 1.
        /// </summary>
        private int _Style = 0;
        private int _Mode = 0;

        /// <summary>
        /// Replaced by the stored WeatherAPIKey value when LoadSettings runs, so timer ticks and
        /// city lookups use the stored key.
        /// </summary>
        string strWeatherAPIKey = "YOUR_OPENWEATHERMAP_API_KEY";
        GallaRo.SyraRexRegSettingsManager settingsManager;

        /// <summary>
        /// Loaded from the Location value, falling back to 0 when the settings manager returns
        /// null.
        /// </summary>
        public int locationIndex = 0;

        private GASerialControl.SerialMessenger _messenger;
        private List<City> cities;
        private DispatcherTimer timer;
        ChioneLCDMain chioneLCDMain = null;
        ZEUS_CAST.Page.BoreasLCDDisplay.BoreasLCDMain boreasLCDMain = null;
        ZEUS_CAST.Page.AuraLCDDisplay.AuraLCDMain auraLCDMain = null;

        /// <summary>
        /// Relative path of the clip last chosen by PlayWeatherAnimation; stays empty until a
        /// description matches, so Apply sends nothing before then.
        /// </summary>
        private string strWeatherBGFile = string.Empty;

        public WeatherTheme(GASerialControl.SerialMessenger messenger, int Style, int mode = 0)
        {
            InitializeComponent();
            _messenger = messenger;
            _Style = Style;
            _Mode = mode;

            // Style 3, like any unknown value, falls to the default arm and gets the 480 by 480
            // layout; style 2 is 272 wide by 480 tall.
            switch (_Style)
            {
                default:
                case 1:
                    SetLCDSize(480, 480);
                    break;
                case 2:
                    SetLCDSize(272, 480);
                    break;
            }
        }

        /// <summary>
        /// Gives one size to the layout grid, both background layers, the canvas and the icon
        /// overlay so they stack exactly, and records it in the integer fields, truncating any
        /// fraction.
        /// </summary>
        private void SetLCDSize(double width, double height)
        {
            nLCDDisplayWidth = (int)width;
            nLCDDisplayHeight = (int)height;

            resizableGrid.Width = width;
            resizableGrid.Height = height;
            backgroundMediaViewer.Width = width;
            backgroundMediaViewer.Height = height;
            backgroundImage.Width = width;
            backgroundImage.Height = height;
            canvas.Width = width;
            canvas.Height = height;
            overlayImage.Width = width;
            overlayImage.Height = height;
        }

        /// <summary>
        /// Only stops the refresh timer; the looping background clip keeps playing.
        /// </summary>
        public void StopTheme()
        {
            StopTimer();
        }

        public void StartTheme()
        {
            // 配置計時器每1分鐘更新一次天氣
            LoadSettings();
            // The key must be loaded before the timer's first tick, which comes one minute after
            // Start because a DispatcherTimer does not fire immediately.
            LoadCities();
            ConfigureTimer();
        }

        private void LoadSettings()
        {
            // The manager is created once and reused, so later calls only reread the values.
            if (settingsManager == null)
            {
                switch (_Style)
                {
                    default:
                    case 1:
                        settingsManager = new GallaRo.SyraRexRegSettingsManager(@"Software\ZEUSCAST\CHIONE_LCD_Display\WeatherTheme");
                        break;
                    case 2:
                        settingsManager = new GallaRo.SyraRexRegSettingsManager(@"Software\ZEUSCAST\BOREAS_LCD_Display\WeatherTheme");
                        break;
                    case 3:
                        settingsManager = new GallaRo.SyraRexRegSettingsManager(@"Software\ZEUSCAST\AURA_LCD_Display\WeatherTheme");
                        break;
                }
            }

            // After the switch this holds for every style, since the default arm covers all
            // values; the check only guards the reads.
            if (settingsManager != null)
            {
                locationIndex = settingsManager.GetDWordValue("Location") ?? 0;
                strWeatherAPIKey = settingsManager.GetStringValue("WeatherAPIKey");
            }
        }

        private async Task LoadWeatherData(string apiKey)
        {
            // Queries by fixed latitude and longitude, not by locationIndex or the picked city; a
            // null result from a failed request leaves the current display untouched.
            string weatherData = await GetWeatherDataAsync(apiKey, 25.0330, 121.5654);
            if (!string.IsNullOrEmpty(weatherData))
            {
                WeatherInfo weatherInfo = JsonConvert.DeserializeObject<WeatherInfo>(weatherData);
                // Degrees are Celsius because the request uses units=metric. Only the first
                // weather entry is shown, and its icon code becomes a PNG address on the
                // OpenWeatherMap image host that BitmapImage loads from the web.
                Temperature.Text = $"{weatherInfo.main.temp}°C";
                Description.Text = weatherInfo.weather[0].description;
                overlayImage.Source = new BitmapImage(new Uri("http://openweathermap.org/img/wn/" + weatherInfo.weather[0].icon + ".png"));
            }
        }

        public void Messenger_DataReceived(int returncode, long lQueueSN, string ReceivedMessage)
        {
        }

        private void LoadCities()
        {
            try
            {
                // The path is relative to the process working directory; any read or parse failure
                // shows a message box and leaves cities and the picker unchanged.
                using (var r = new StreamReader("city.list.json"))
                {
                    string json = r.ReadToEnd();
                    cities = JsonConvert.DeserializeObject<List<City>>(json);
                    // Items are strings shaped "name, country"; GetWeather rebuilds the same
                    // string to find the City again, so both formats must stay identical.
                    CityComboBox.ItemsSource = cities.Select(c => c.name + ", " + c.country);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ZEUS CAST: Error loading city list: " + ex.Message);
            }
        }

        private void ConfigureTimer()
        {
            // A DispatcherTimer ticks on the UI thread, which lets the weather handlers set
            // control text directly.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMinutes(1);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void StopTimer()
        {
            if (timer != null)
                timer.Stop();
            // Cleared so a later StartTheme builds a fresh timer.
            timer = null;
        }

        /// <summary>
        /// async void matches the Tick event signature; the await resumes on the UI thread, where
        /// the display is updated.
        /// </summary>
        private async void Timer_Tick(object sender, EventArgs e)
        {
            await LoadWeatherData(strWeatherAPIKey);
        }

        public async Task<string> GetWeatherDataAsync(string apiKey, double lat, double lon)
        {
            // units=metric makes temp come back in degrees Celsius.
            string url = $"https://api.openweathermap.org/data/2.5/weather?lat={lat}&lon={lon}&appid={apiKey}&units=metric";

            using (var client = new HttpClient())
            {
                try
                {
                    // 發送請求
                    HttpResponseMessage response = await client.GetAsync(url);

                    // 確保請求成功
                    response.EnsureSuccessStatusCode();

                    // 讀取回應
                    return await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    // Non-success status codes throw from EnsureSuccessStatusCode and land here as
                    // well; the caller treats null as no data.
                    WeatherTextBlock.Text = "Error retrieving weather data.";
                    return null;
                }
            }
        }

        private async Task GetWeather()
        {
            if (CityComboBox.SelectedItem != null)
            {
                string selectedCity = CityComboBox.SelectedItem.ToString();
                // Maps the displayed string back to a City; when name and country pairs repeat,
                // the first in file order wins.
                City city = cities.FirstOrDefault(c => c.name + ", " + c.country == selectedCity);

                if (city != null)
                {
                    // Queries by the city's numeric id rather than coordinates, and uses the
                    // shared static client.
                    string url = $"http://api.openweathermap.org/data/2.5/weather?id={city.id}&appid={strWeatherAPIKey}&units=metric";

                    try
                    {
                        string response = await client.GetStringAsync(url);
                        JObject weatherData = JObject.Parse(response);
                        // Reads the reply through JObject indexing instead of WeatherInfo; a
                        // missing key makes the chain throw, and the catch shows the exception
                        // message.
                        string description = weatherData["weather"][0]["description"].ToString();
                        string temp = weatherData["main"]["temp"].ToString();

                        WeatherTextBlock.Text = $"Weather: {description}, Temperature: {temp}°C";

                        PlayWeatherAnimation(description);
                    }
                    catch (Exception ex)
                    {
                        WeatherTextBlock.Text = "Error retrieving weather data.(" + ex.Message + ")";
                    }
                }
            }
        }

        private async void GetWeatherButton_Click(object sender, RoutedEventArgs e)
        {
            await GetWeather();
        }

        private void PlayWeatherAnimation(string description)
        {
            string videoPath = String.Empty;

            // Checks run in order, match case-sensitively, and the first hit wins. "overcast
            // clouds" contains "clouds" and gets cloudy.mp4, and "thunderstorm with light rain"
            // hits "rain" before "thunderstorm" and gets rain.mp4. A description matching nothing
            // leaves the current clip and strWeatherBGFile as they were.
            if (description.Contains("clear"))
            {
                videoPath = "Weather/Videos/sunny.mp4";
            }
            else if (description.Contains("clouds"))
            {
                videoPath = "Weather/Videos/cloudy.mp4";
            }
            else if (description.Contains("rain"))
            {
                videoPath = "Weather/Videos/rain.mp4";
            }
            else if (description.Contains("thunderstorm"))
            {
                videoPath = "Weather/Videos/thunderstorm.mp4";
            }
            else if (description.Contains("snow"))
            {
                videoPath = "Weather/Videos/snow.mp4";
            }
            else if (description.Contains("fog") || description.Contains("mist"))
            {
                videoPath = "Weather/Videos/fog.mp4";
            }
            else if (description.Contains("overcast"))
            {
                videoPath = "Weather/Videos/overcast.mp4";
            }
            else if (description.Contains("windy"))
            {
                videoPath = "Weather/Videos/windy.mp4";
            }

            if (!string.IsNullOrEmpty(videoPath))
            {
                strWeatherBGFile = videoPath;
                backgroundMediaViewer.Source = new Uri(videoPath, UriKind.Relative);
                // Detaching before attaching keeps exactly one handler however many times a clip
                // is chosen, so each end of the clip restarts it once.
                backgroundMediaViewer.MediaEnded -= backgroundMediaViewer_MediaEnded;
                backgroundMediaViewer.MediaEnded += backgroundMediaViewer_MediaEnded;

                backgroundMediaViewer.Play();
            }
        }

        private void backgroundMediaViewer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinds and reassigns the source so the clip loops, using the last path chosen by
            // PlayWeatherAnimation.
            backgroundMediaViewer.Position = TimeSpan.Zero;
            backgroundMediaViewer.Source = new Uri(strWeatherBGFile, UriKind.RelativeOrAbsolute);
            backgroundMediaViewer.Play();
        }

        /// <summary>
        /// SendPlayFile receives the relative path exactly as stored.
        /// </summary>
        private void Button_Click_Apply(object sender, RoutedEventArgs e)
        {
            // Sends the weather clip the page plays to the panel.
            if (!string.IsNullOrEmpty(strWeatherBGFile))
                _messenger.SendPlayFile(strWeatherBGFile);
        }

        private void Border_MouseDownBrightness_Rotation(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each clickable Border carries its option number in Tag; a null Tag converts to 0,
            // and non-numeric text throws FormatException.
            int nVal = Convert.ToInt32(((System.Windows.Controls.Border)sender).Tag);
            SetOpen_Brightness_Rotation(nVal);
        }

        /// <summary>
        /// Forwards the option to the current style's main window, fetched from application-wide
        /// properties under a per-style key and cached in a field. While the lookup yields null
        /// nothing happens, and it is tried again on the next click.
        /// </summary>
        private void SetOpen_Brightness_Rotation(int i)
        {
            switch (_Style)
            {
                default:
                case 1:
                    if (chioneLCDMain == null)
                    {
                        chioneLCDMain = (ChioneLCDMain)System.Windows.Application.Current.Properties["ChioneLCDMain"];
                    }
                    if (chioneLCDMain != null)
                    {
                        chioneLCDMain.Open_Brightness_Rotation_Waiting(i);
                    }
                    break;
                case 2:
                    if (boreasLCDMain == null)
                    {
                        boreasLCDMain = (ZEUS_CAST.Page.BoreasLCDDisplay.BoreasLCDMain)System.Windows.Application.Current.Properties["BoreasLCDMain"];
                    }
                    if (boreasLCDMain != null)
                    {
                        boreasLCDMain.Open_Brightness_Rotation_Waiting(i);
                    }
                    break;
                case 3:
                    if (auraLCDMain == null)
                    {
                        auraLCDMain = (ZEUS_CAST.Page.AuraLCDDisplay.AuraLCDMain)System.Windows.Application.Current.Properties["AuraLCDMain"];
                    }
                    if (auraLCDMain != null)
                    {
                        auraLCDMain.Open_Brightness_Rotation_Waiting(i);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shape of each entry in city.list.json as Json.NET binds it; id feeds the city query, and
        /// name and country form the picker text.
        /// </summary>
        public class City
        {
            public int id { get; set; }
            public string name { get; set; }
            public string country { get; set; }
            public Coord coord { get; set; }
        }

        public class Coord
        {
            public double lon { get; set; }
            public double lat { get; set; }
        }

        /// <summary>
        /// Holds the parts of the current-weather reply that LoadWeatherData reads, and Json.NET
        /// skips other fields by default. weather is an array, and entry 0 is the one shown.
        /// </summary>
        public class WeatherInfo
        {
            public Main main { get; set; }
            public Weather[] weather { get; set; }

            public class Main
            {
                public double temp { get; set; }
                public int humidity { get; set; }
            }

            public class Weather
            {
                public string description { get; set; }
                public string icon { get; set; }
            }
        }
    }
}
