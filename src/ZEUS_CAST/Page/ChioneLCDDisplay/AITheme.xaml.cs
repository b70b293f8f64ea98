/*
 * A WPF user control for an AI theme page. The constructor sizes the preview layers for the chosen
 * style. StartTheme opens a registry settings manager under a per-style key. Serial replies update
 * the brightness and rotation labels or reopen the brightness/rotation dialog, which is run by the
 * style's main LCD page found in Application.Current.Properties. The rest is an OpenAI fine-tuning
 * flow: upload a JSONL file, create a fine-tune job, poll it, then request completions. Every step
 * after the upload uses the Authorization header that UploadFileAsync leaves on the shared static
 * HttpClient.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GASerialControl;
using System.IO;
using GallaRo;
using ZEUS_CAST.Page.BoreasLCDDisplay;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Net.Http;
using ZEUS_CAST.Page.AuraLCDDisplay;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// AITheme.xaml 的互動邏輯
    /// </summary>
    /// 

    public partial class AITheme : UserControl
    {
        /// <summary>
        /// Device style selector: 1 and 2 are handled by the constructor and LoadSettings, 3 only
        /// by LoadSettings and SetOpen_Brightness_Rotation, and any other value falls back to the
        /// CHIONE behaviour.
        /// </summary>
        private int _Style;
        private int _Mode;
        /// <summary>
        /// Pixel size of the LCD preview; overwritten by SetLCDSize from the constructor, so these
        /// initial values only hold before construction finishes.
        /// </summary>
        private int nLCDDisplayWidth = 480;
        private int nLCDDisplayHeight = 480;
        /// <summary>
        /// Static, so one instance is shared by every AITheme; a default Authorization header set
        /// on it by one instance is sent by all later requests from any instance.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Replaced from APIKeyManager.GetAPIKeyFromRegistry() at the start of UploadFileAsync and
        /// UseFineTunedModel_refresh before either builds a request.
        /// </summary>
        private string apiKey = "YOUR_OPENAI_API_KEY"; // Replace with your actual OpenAI API key

        ////设置参数用
        private SyraRexRegSettingsManager settingsManager;

        private GASerialControl.SerialMessenger _messenger;//存储 SerialMessenger 对象
        private int currentIndex;
        /// <summary>
        /// Main LCD pages are fetched lazily from Application.Current.Properties by
        /// SetOpen_Brightness_Rotation and cached here after the first successful lookup.
        /// </summary>
        ChioneLCDMain chioneLCDMain;
        BoreasLCDMain boreasLCDMain;
        AuraLCDMain auraLCDMain;

        /// <summary>
        /// InitializeComponent must run before SetLCDSize, because SetLCDSize writes to named XAML
        /// elements that do not exist until then. For example, Style 2 gives a 272×480 preview,
        /// while Style 3 takes the default branch and gets 480×480.
        /// </summary>
        public AITheme(SerialMessenger messenger, int Style, int mode = 0) // 在构造函数中添加一个 SerialMessenger 参数
        {
            InitializeComponent();
            _messenger = messenger; // 存储 SerialMessenger 对象
            _Style = Style;
            _Mode = mode;
            // 使用传递进来的 Style 参数
            switch (_Style)
            {
                case 1://CHIONE
                    {
                        SetLCDSize(480, 480);
                    }
                    break;
                case 2://BOREAS
                    {
                        SetLCDSize(272, 480);
                    }
                    break;
                default:
                    {
                        SetLCDSize(480, 480);
                    }
                    break;
            }
        }
        /// <summary>
        /// Applies one size to all five stacked layers so the background, media, canvas and overlay
        /// stay aligned pixel for pixel; the double is truncated to int for the stored size.
        /// </summary>
        void SetLCDSize(double width, double height)
        {
            nLCDDisplayWidth = (int)width;
            nLCDDisplayHeight = (int)height;

            // 更新 resizableGrid 的大小
            resizableGrid.Width = width;
            resizableGrid.Height = height;

            // 更新 backgroundMediaViewer 的大小
            backgroundMediaViewer.Width = width;
            backgroundMediaViewer.Height = height;

            // 更新 backgroundImage 的大小
            backgroundImage.Width = width;
            backgroundImage.Height = height;

            // 更新 canvas 的大小
            canvas.Width = width;
            canvas.Height = height;

            // 更新 overlayImage 的大小
            overlayImage.Width = width;
            overlayImage.Height = height;

        }
        public void StopTheme()
        {

        }
        /// <summary>
        /// Called to activate the page; it only ensures the settings manager exists, and no values
        /// are read from it here.
        /// </summary>
        public void StartTheme()
        {
            // 加载设置
            LoadSettings();
        }
        #region 设置参数
        /// <summary>
        /// The manager is created once per instance, and repeated StartTheme calls reuse it. The
        /// registry path depends on _Style, and unknown styles share the CHIONE path.
        /// </summary>
        private void LoadSettings()
        {
            // 初始化设置管理器
            if (settingsManager == null)
            {
                switch (_Style)
                {
                    case 1://CHIONE
                        {
                            settingsManager = new SyraRexRegSettingsManager(@"Software\ZEUSCAST\CHIONE_LCD_Display\AI");
                        }
                        break;
                    case 2://BOREAS
                        {
                            settingsManager = new SyraRexRegSettingsManager(@"Software\ZEUSCAST\BOREAS_LCD_Display\AI");
                        }
                        break;
                    case 3://AURA
                        {
                            settingsManager = new SyraRexRegSettingsManager(@"Software\ZEUSCAST\AURA_LCD_Display\AI");
                        }
                        break;
                    default:
                        {
                            settingsManager = new SyraRexRegSettingsManager(@"Software\ZEUSCAST\CHIONE_LCD_Display\AI");
                        }
                        break;
                }

            }

            if (settingsManager == null)
                return;
        }
        #endregion

        /// <summary>
        /// The UI changes are queued on the control's Dispatcher because WPF elements may only be
        /// changed from their owning thread. Returncodes 989 and 991 reopen the dialog with index
        /// 4, while 1000 and 2000 append a unit to the raw text; for example, 1000 with "75" shows
        /// "75 %". Other codes are ignored.
        /// </summary>
        public void Messenger_DataReceived(int returncode, long lQueueSN, string ReceivedMessage)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (returncode)
                {
                    case 989:
                        {
                            SetOpen_Brightness_Rotation(4);
                        }
                        break;
                    case 991:
                        {
                            SetOpen_Brightness_Rotation(4);
                        }
                        break;
                    case 1000:
                        {
                            TextBright.Text = ReceivedMessage + " %";
                        }
                        break;
                    case 2000:
                        {
                            TextRotation.Text = ReceivedMessage + " °";
                        }
                        break;
                    default:
                        break;
                }
            }));

        }

        #region 调节屏幕亮度和显示方向
        /// <summary>
        /// Each clickable Border carries its option index in Tag, which is converted to int and
        /// passed on unchanged.
        /// </summary>
        private void Border_MouseDownBrightness_Rotation(object sender, MouseButtonEventArgs e)
        {
            int i = Convert.ToInt32((sender as Border).Tag);
            SetOpen_Brightness_Rotation(i);
        }


        /// <summary>
        /// Delegates to the main page for the current style. If the page is not yet registered in
        /// Application.Current.Properties, the field stays null and the call is skipped, and the
        /// lookup is retried on the next call.
        /// </summary>
        private void SetOpen_Brightness_Rotation(int i)
        {
            switch (_Style)
            {
                case 1://CHIONE
                    {
                        // 检查 chioneLCDMain 是否为 null，如果是，则从 App.Properties 中获取
                        if (chioneLCDMain == null)
                        {
                            chioneLCDMain = (ChioneLCDMain)Application.Current.Properties["ChioneLCDMain"];
                        }
                        if (chioneLCDMain != null)
                            chioneLCDMain.Open_Brightness_Rotation_Waiting(i);
                    }
                    break;
                case 2://BOREAS
                    {
                        if (boreasLCDMain == null)
                        {
                            boreasLCDMain = (BoreasLCDMain)Application.Current.Properties["BoreasLCDMain"];
                        }
                        if (boreasLCDMain != null)
                            boreasLCDMain.Open_Brightness_Rotation_Waiting(i);
                    }
                    break;
                case 3://AURA
                    {
                        if (auraLCDMain == null)
                        {
                            auraLCDMain = (AuraLCDMain)Application.Current.Properties["AuraLCDMain"];
                        }
                        if (auraLCDMain != null)
                            auraLCDMain.Open_Brightness_Rotation_Waiting(i);
                    }
                    break;
                default:
                    {
                        if (chioneLCDMain == null)
                        {
                            chioneLCDMain = (ChioneLCDMain)Application.Current.Properties["ChioneLCDMain"];
                        }
                        if (chioneLCDMain != null)
                            chioneLCDMain.Open_Brightness_Rotation_Waiting(i);
                        break;
                    }


            }
        }
        #endregion



        /// <summary>
        /// Runs the three fine-tuning steps in order. Each step returns null after having already
        /// shown its own error, which stops the chain there.
        /// </summary>
        private async void StartFineTuning()
        {
            string fileId = await UploadFileAsync("path/to/your/data.jsonl");
            if (fileId != null)
            {
                string fineTuneId = await CreateFineTuneAsync(fileId);
                if (fineTuneId != null)
                {
                    await MonitorFineTuneAsync(fineTuneId);
                }
            }
        }
        /// <summary>
        /// Returns the uploaded file's id, or null after a message box on an HTTP error or
        /// exception. The form sends the bytes as the "file" part and "fine-tune" as "purpose".
        /// </summary>
        private async Task<string> UploadFileAsync(string filePath)
        {
            apiKey = APIKeyManager.GetAPIKeyFromRegistry();
            try
            {
                var fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));
                fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/jsonl");

                using (var form = new MultipartFormDataContent())
                {
                    form.Add(fileContent, "file", Path.GetFileName(filePath));
                    form.Add(new StringContent("fine-tune"), "purpose");

                    // This sets the header on the shared client's defaults, not on this one
                    // request, so CreateFineTuneAsync, MonitorFineTuneAsync and UseFineTunedModel
                    // keep using this key afterwards.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", apiKey);
                    var response = await client.PostAsync("https://api.openai.com/v1/files", form);
                    var responseString = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        dynamic result = JsonConvert.DeserializeObject(responseString);
                        return result.id;
                    }
                    else
                    {
                        MessageBox.Show("ZEUS CAST: Error uploading file: " + responseString);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ZEUS CAST: Exception uploading file: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sets no header of its own and relies on the Authorization header left on the shared
        /// client by UploadFileAsync. It posts the file id and base model as JSON and returns the
        /// job id, or null after a message box.
        /// </summary>
        private async Task<string> CreateFineTuneAsync(string fileId)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(new
                {
                    training_file = fileId,
                    model = "curie" // Chose the appropriate base model
                }), Encoding.UTF8, "application/json");

                var response = await client.PostAsync("https://api.openai.com/v1/fine-tunes", content);
                var responseString = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    dynamic result = JsonConvert.DeserializeObject(responseString);
                    return result.id;
                }
                else
                {
                    MessageBox.Show("ZEUS CAST: Error creating fine-tune: " + responseString);
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ZEUS CAST: Exception creating fine-tune: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Takes the job id from CreateFineTuneAsync. Any exception, including a network error or a
        /// reply that cannot be parsed, is shown in a message box and ends the monitoring.
        /// </summary>
        private async Task MonitorFineTuneAsync(string fineTuneId)
        {
            try
            {
                // Polls until the status is exactly "succeeded" or "failed". An error response,
                // or a body with no status, is reported and ends the loop.
                while (true)
                {
                    var response = await client.GetAsync($"https://api.openai.com/v1/fine-tunes/{fineTuneId}");
                    var responseString = await response.Content.ReadAsStringAsync();
                    dynamic result = JsonConvert.DeserializeObject(responseString);

                    string status = result.status;
                    if (!response.IsSuccessStatusCode || status == null)
                    {
                        MessageBox.Show("ZEUS CAST: Error monitoring fine-tune: " + responseString);
                        break;
                    }
                    if (status == "succeeded" || status == "failed")
                    {
                        MessageBox.Show($"ZEUS CAST: Fine-tune {status}");
                        break;
                    }

                    // 60000 ms is one minute between polls.
                    await Task.Delay(60000); // Check status every minute
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ZEUS CAST: Exception monitoring fine-tune: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses async void, so nothing can await it or observe its exceptions; every failure is
        /// therefore caught and shown in a message box. It also depends on the shared client's
        /// header set by UploadFileAsync.
        /// </summary>
        private async void UseFineTunedModel(string model)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(new
                {
                    model = model,
                    prompt = "Translate the following English text to French: 'I love programming!'",
                    max_tokens = 60
                }), Encoding.UTF8, "application/json");

                var response = await client.PostAsync("https://api.openai.com/v1/completions", content);
                var responseString = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    dynamic result = JsonConvert.DeserializeObject(responseString);
                    // Only the first choice is shown, with surrounding whitespace trimmed.
                    MessageBox.Show("ZEUS CAST: " + result.choices[0].text.ToString().Trim());
                }
                else
                {
                    MessageBox.Show("ZEUS CAST: Error using fine-tuned model: " + responseString);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ZEUS CAST: Exception using fine-tuned model: " + ex.Message);
            }
        }
        /// <summary>
        /// Unlike UseFineTunedModel, this creates its own client, which hides the static field. It
        /// sets its own header, so it does not depend on UploadFileAsync having run, and the client
        /// is disposed when the method returns. Errors reach the caller: a non-success status
        /// becomes an Exception carrying the response body, and network exceptions propagate
        /// unchanged.
        /// </summary>
        public async Task<string> UseFineTunedModel_refresh(string model)
        {
            //set api_Key
            apiKey = APIKeyManager.GetAPIKeyFromRegistry();
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", apiKey);
            var content = new StringContent(JsonConvert.SerializeObject(new
            {
                model = model,
                prompt = "Translate the following English text to French: 'I love programming!'",
                max_tokens = 60
            }), Encoding.UTF8, "application/json");

            var response = await client.PostAsync("https://api.openai.com/v1/completions", content);
            var responseString = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                dynamic result = JsonConvert.DeserializeObject(responseString);
                // Returns the trimmed text of the first choice; an empty choices array would throw
                // here instead of returning.
                return result.choices[0].text.ToString().Trim();
            }
            else
            {
                throw new Exception("Error using fine-tuned model: " + responseString);
            }
        }
    }
}
