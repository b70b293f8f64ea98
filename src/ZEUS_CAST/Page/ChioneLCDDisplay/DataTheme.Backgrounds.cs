/*
 * Runs the LCD theme editor's background picker and its sensor-info list. BkUi builds one tile per
 * background file, and LoadImageFile fills each tile's thumbnail later. A single click stores the
 * tile in radioButtonNw. Button_Click_Apply then unlocks the old radioButtonOd through
 * SetTileLock, locks the new tile, plays the file, stores its path in one of four user slots and
 * writes the settings file. UpdateUiWithLocalizedStrings rebuilds InformationUi_List and one
 * button per entry in the same order, which SetInforNo relies on when it indexes by entry number.
 * A two-second DispatcherTimer drives sensor passes, and bBusyProcess guards each tick.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GASerialControl;
using static GallaRo.HidTool;
using ZEUS_CAST.Lang;
using ZEUS_CAST.Themes;
namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// DataTheme.xaml 的互動邏輯
    /// </summary>
	public partial class DataTheme : UserControl
	{
        /// <summary>
        /// Decodes filePath into a thumbnail that fits a maxDimension square and stores it in
        /// imageCacheItem, then updates the matching tile on the UI thread. The file is decoded
        /// twice, once at full size only to read its pixel size and once at the scaled size. If
        /// anything throws, a packaged placeholder image is shown instead.
        /// </summary>
        private void LoadImageFile(string filePath, ImageData imageCacheItem, int maxDimension = 100)
        {
            try
            {
                // 第一步：不設定解碼大小，先載入原圖以取得原始尺寸
                BitmapImage originalBitmap = new BitmapImage();
                originalBitmap.BeginInit();
                originalBitmap.UriSource = new Uri(filePath);
                originalBitmap.CacheOption = BitmapCacheOption.OnLoad;
                originalBitmap.EndInit();

                // These sizes feed the scale ratio below. The smaller of the two ratios keeps both
                // sides within maxDimension and keeps the aspect ratio.
                int originalWidth = originalBitmap.PixelWidth;
                int originalHeight = originalBitmap.PixelHeight;

                // 計算縮放比例
                double scaleRatio = Math.Min(
                    (double)maxDimension / originalWidth,
                    (double)maxDimension / originalHeight
                );

                // 第二步：根據原始尺寸計算縮放比例，並設定解碼參數重新載入
                BitmapImage scaledBitmap = new BitmapImage();
                scaledBitmap.BeginInit();
                scaledBitmap.UriSource = new Uri(filePath);
                scaledBitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Example with maxDimension 100: a 400x200 image gives min(0.25, 0.5) = 0.25 and
                // decodes to 100x50. A 50x40 image gives min(2, 2.5) = 2, so small images are
                // decoded larger, at 100x80.
                scaledBitmap.DecodePixelWidth = (int)(originalWidth * scaleRatio);
                scaledBitmap.DecodePixelHeight = (int)(originalHeight * scaleRatio);
                scaledBitmap.EndInit();

                // After Freeze, the bitmap built on this thread can be used by the UI-thread
                // lambda below and by any other thread that reads the cache item.
                scaledBitmap.Freeze(); // 確保跨執行緒安全

                // 取得實際縮圖的尺寸
                int actualWidth = scaledBitmap.PixelWidth;
                // The actual decoded size is read back instead of reusing the computed numbers,
                // and it is what the tooltip reports.
                int actualHeight = scaledBitmap.PixelHeight;

                // 更新緩存
                imageCacheItem.Thumbnail = scaledBitmap;
                imageCacheItem.Dimensions = (actualWidth, actualHeight);
                // The success path is the only place that sets IsDataLoaded. The catch block below
                // leaves Dimensions and IsDataLoaded as they were.
                imageCacheItem.IsDataLoaded = true;

                Console.WriteLine($"LoadImageFile({filePath}) : Success to get image data({actualWidth}x{actualHeight})");

                // 更新UI上的圖片
                this.Dispatcher.InvokeAsync(() => {
                    // 使用路徑尋找對應的 RadioButton
                    var radioButton = this.UniformGrid_Img.Children.OfType<RadioButton>()
                        .FirstOrDefault(rb => rb.Tag as string == filePath);

                    // The tile is found by its Tag, which BkUi set to the same path. If the grid
                    // has been rebuilt and no tile matches, only the cache is updated.
                    if (radioButton != null)
                    {
                        // 獲取包含Image的Grid
                        var grid = radioButton.Content as Grid;
                        if (grid != null && grid.Children.Count > 0)
                        {
                            // 獲取Image
                            var image = grid.Children.OfType<Image>().FirstOrDefault();
                            if (image != null)
                            {
                                // 將緩存的圖片設置到Image上
                                image.Source = imageCacheItem.Thumbnail;
                            }
                        }
                        // This replaces the filename-only tooltip that BkUi set with the file name
                        // plus the decoded dimensions.
                        radioButton.ToolTip = $"Filename: {Path.GetFileName(filePath)}\n" +
                            $"Dimensions: {imageCacheItem.Dimensions.Item1}x{imageCacheItem.Dimensions.Item2}";
                    }
                });
            }
            catch (Exception ex)
            {
                // 可加上日誌或顯示錯誤圖示
                Console.WriteLine("DataTheme:LoadImageFile(" + filePath + ") :Failed to load image: " + ex.Message);

                // 嘗試本地的placeholder圖示作為替代
                this.Dispatcher.Invoke(() =>
                {
                    // 使用本地的placeholder圖示作為替代
                    BitmapImage errorImage = new BitmapImage();
                    // The fallback runs synchronously on the UI thread through Invoke. The
                    // placeholder comes from the application's own resources, not from filePath.
                    errorImage.BeginInit();
                    errorImage.UriSource = new Uri("pack://application:,,,/Img/Common/FAIL_placeholder.png");      //改成讀取本機圖片
                    errorImage.EndInit();

                    // 設置錯誤圖片到緩存
                    imageCacheItem.Thumbnail = errorImage;

                    // 使用路徑尋找對應的 RadioButton
                    var radioButton = this.UniformGrid_Img.Children.OfType<RadioButton>()
                        .FirstOrDefault(rb => rb.Tag as string == filePath);

                    // Only the image is swapped here. The tooltip keeps the filename-only text
                    // from BkUi because no dimensions are known.
                    if (radioButton != null)
                    {
                        // 獲取包含Image的Grid
                        var grid = radioButton.Content as Grid;
                        if (grid != null && grid.Children.Count > 0)
                        {
                            // 獲取Image
                            var image = grid.Children.OfType<Image>().FirstOrDefault();
                            if (image != null)
                            {
                                // 將緩存的圖片設置到Image上
                                image.Source = imageCacheItem.Thumbnail;
                            }
                        }
                    }
                });
            }
        }

        // 更新影片路徑的方法
        private void UpdateTextBlockWithVideoPath(string fullPath)
        {
            // Uses a 36-character limit. With that limit CondensePath keeps 16 characters on each
            // side of "...".
            CondensePath(fullPath, 36); // 根據需要調整
        }

        /// <summary>
        /// Shortens a path longer than maxLength to its first and last keepLength characters joined
        /// by "...". Example: a 50-character path with maxLength 36 gives keepLength (36 - 3) / 2 =
        /// 16, so the result is 16 + 3 + 16 = 35 characters, one less than the limit because the
        /// division rounds down.
        /// </summary>
        private string CondensePath(string path, int maxLength)
        {
            // 如果路徑小於或等於限制，直接返回
            if (path.Length <= maxLength)
                return path;

            // 計算前後保留的字符數
            int keepLength = (maxLength - 3) / 2; // 減 3 是為了保留中間的 "..."

            // 提取前綴和後綴
            string prefix = path.Substring(0, keepLength);
            string suffix = path.Substring(path.Length - keepLength, keepLength);

            // 返回精簡後的路徑
            return prefix + "..." + suffix;
        }

        // Click 事件處理
        private void Image_Click(object sender, MouseButtonEventArgs e, string videoPath)
        {
            // An empty or null path does nothing. Otherwise screenSize picks which cache is
            // checked: 2 uses boreasLCDMain, 3 uses auraLCDMain, and any other value uses
            // chioneLCDMain.
            if (!string.IsNullOrEmpty(videoPath))
            {
                if (screenSize == 2)
                {
                    // 檢查是否已經加載完整資料
                    if (boreasLCDMain._LcdUIVideoCache.TryGetValue(videoPath, out VideoData _videoCache))
                    {
                        // An entry that exists but is not fully loaded starts LoadVideosFile with
                        // a 100-pixel limit, and the click ends there. A loaded entry, or a path
                        // missing from the cache, only logs the selection.
                        if (!_videoCache.IsDataLoaded)
                        {
                            // 異步加載完整資料
                            LoadVideosFile(videoPath, _videoCache, 100);
                            return;
                        }
                    }

                    // 更新 UI
                    Console.WriteLine($"Video selected: {videoPath}");
                }else if(screenSize == 3)
                {
                    // 檢查是否已經加載完整資料
                    if (auraLCDMain._LcdUIVideoCache.TryGetValue(videoPath, out VideoData _videoCache))
                    {
                        if (!_videoCache.IsDataLoaded)
                        {
                            // 異步加載完整資料
                            LoadVideosFile(videoPath, _videoCache, 100);
                            return;
                        }
                    }

                    // 更新 UI
                    Console.WriteLine($"Video selected: {videoPath}");
                }
                else
                {
                    // 檢查是否已經加載完整資料
                    if (chioneLCDMain._LcdUIVideoCache.TryGetValue(videoPath, out VideoData _videoCache))
                    {
                        if (!_videoCache.IsDataLoaded)
                        {
                            // 異步加載完整資料
                            LoadVideosFile(videoPath, _videoCache, 100);
                            return;
                        }
                    }

                    // 更新 UI
                    Console.WriteLine($"Video selected: {videoPath}");
                }

                
            }
        }
        /// <summary>
        /// Adds one tile to u: an 88x88 Grid with the thumbnail at index 0 and the delete button at
        /// index 1. SetTileLock reads Children[1] as the delete button, so keep this order. i 1 wires the
        /// image handlers, i 2 the video handlers, and any other value wires none. filePath is the file
        /// path and is stored in both buttons' Tag.
        /// </summary>
        private void BkUi(UniformGrid u,Image image,int i,string filePath,bool b=false)
        {
            // The outer RadioButton is the selectable tile. radioButton2, built below, is the
            // small delete or lock button placed on top of the thumbnail.
            RadioButton radioButton = new RadioButton();
            radioButton.Style = (Style)FindResource("RadioButton-LCD-LISTImage");

            // 將 filePath 儲存再 Tag 中
            radioButton.Tag = filePath;
            // A path containing "Default_" anywhere counts as a built-in background. Its delete
            // button gets the style without a delete action.
            bool isDefault = !(filePath.IndexOf("Default_") == -1);
            if (i == 1)
            {
                radioButton.Click += RadioButton_Click_BkImg;
                radioButton.MouseDoubleClick += RadioButton_DoubleClick_BkImg;
            }
            if (i == 2)
            {
                radioButton.Click += RadioButton_Click_BkMp4;
                radioButton.MouseDoubleClick += RadioButton_DoubleClick_BkMp4;
            }
            
            RadioButton radioButton2 = new RadioButton();
            radioButton2.Style = (Style)FindResource("RadioButton-LCD-LISTImageDelete");
            radioButton2.Tag = filePath;
            if (isDefault)
            {
                radioButton2.Style = (Style)FindResource("RadioButton-LCD-LISTImageDeleteNull");
            }

            // This test comes after the Default_ test, so the lock style wins for the applied
            // background. The comparison trims and ignores case. That tile becomes radioButtonOd
            // so Apply can unlock it later, and gets its delete handler only then.
            if (radioButton2.Tag.ToString().Trim().Equals(UsrBackPath.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                radioButton2.Style = (Style)FindResource("RadioButton-LCD-LISTImageLock");
                radioButtonOd = radioButton;
            }

            // A tile that was just made radioButtonOd gets no delete handler. SetTileLock adds the
            // handler once Apply unlocks that tile.
            if (i == 1 && radioButtonOd != radioButton)
            {
                radioButton2.Click += RadioButton_Click_DeleteImg;
            }
            if (i == 2 && radioButtonOd != radioButton)
            {
                radioButton2.Click += RadioButton_Click_DeleteMp4;
            }
            // Every tile's image routes left-button-up to Image_Click, whatever the value of i.
            // Image_Click only acts on paths found in a video cache.
            image.MouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                Image_Click(sender, e, filePath);
            };

            
            
            image.HorizontalAlignment = HorizontalAlignment.Center;
            image.VerticalAlignment = VerticalAlignment.Center;
            image.Stretch = Stretch.Uniform;
            // 80 is the upper limit for the thumbnail inside the 88x88 grid, and Stretch.Uniform
            // keeps its aspect ratio.
            image.MaxWidth = 80;
            image.MaxHeight = 80;

            // 創建一個 Grid 用來疊加 Image 和 RadioButton
            Grid grid = new Grid();
            grid.Width = 88;
            grid.Height = 88;
            grid.Children.Add(image);
            grid.Children.Add(radioButton2);

            // 設置 RadioButton 的 Content 為此 Grid
            radioButton.Content = grid;
            // A new RadioButton has no ToolTip, so this always sets the file name. LoadImageFile
            // later replaces it with the name and dimensions.
            if (string.IsNullOrEmpty(radioButton.ToolTip?.ToString()))
            {
                radioButton.ToolTip = $"Filename: {Path.GetFileName(filePath)}";
            }
            u.Children.Add(radioButton);
        }

        /// <summary>
        /// Copies the clicked color block's brush into the preview rectangle and its red, green and
        /// blue bytes into the three sliders. The block's Background must be a SolidColorBrush.
        /// </summary>
        private void RadioButtonColorBlock_Click(object sender, RoutedEventArgs e)
        {
            SolidColorBrush solidColorBrush;
            solidColorBrush = ((RadioButtonColorBlock)sender).Background as SolidColorBrush;
            RectangleInfor_RGB.Fill = solidColorBrush;
            SliderInfor_R.Value = solidColorBrush.Color.R;
            SliderInfor_G.Value = solidColorBrush.Color.G;
            SliderInfor_B.Value = solidColorBrush.Color.B;
        }

        /// <summary>
        /// Commits the tile picked by a click in radioButtonNw as the background. A missing tile or
        /// one without a Tag returns before anything changes.
        /// </summary>
        private void Button_Click_Apply(object sender, RoutedEventArgs e)
        {
            if(radioButtonNw?.Tag == null)
            {
                return;
            }
            if(radioButtonOd != null)
            {
                // The previous tile is unlocked first so that it gets its delete button back. The
                // new tile is then locked, which removes its delete action.
                SetTileLock(radioButtonOd, 1);
            }             
            SetTileLock(radioButtonNw, 2);
            radioButtonOd = radioButtonNw;
            string s= radioButtonOd.Tag.ToString();
            UsrBackPath = s;
            Console.WriteLine("radioButtonOd "+s);
            // UsrBackPath is updated before the file plays. BkUi compares new tiles against
            // UsrBackPath to decide which one gets the lock.
            PlayBGFile(s, nLCDDisplayWidth, nLCDDisplayHeight);
            int backSort;
            // The extension test ignores case, so ".MP4" also counts as video (2). Every other
            // extension is stored as an image (1).
            if (System.IO.Path.GetExtension(s).ToLower().Equals(".mp4")) {backSort=2;} else {backSort = 1;}
            // Only DataTheme_No 1 to 4 change a slot. Any other value still writes the settings
            // file without changing any slot.
            if (DataTheme_No == 1) { classDisplay.usrDataS1.UsrBackSort = backSort; classDisplay.usrDataS1.UsrBackPath = s; }
            if (DataTheme_No == 2) { classDisplay.usrDataS2.UsrBackSort = backSort; classDisplay.usrDataS2.UsrBackPath = s; }
            if (DataTheme_No == 3) { classDisplay.usrDataS3.UsrBackSort = backSort; classDisplay.usrDataS3.UsrBackPath = s; }
            if (DataTheme_No == 4) { classDisplay.usrDataS4.UsrBackSort = backSort; classDisplay.usrDataS4.UsrBackPath = s; }
            FileWrite(Appl + UsrFile, classDisplay);
            Console.WriteLine($"S1 {classDisplay.usrDataS1.UsrBackSort} {classDisplay.usrDataS1.UsrBackPath}");
            Console.WriteLine($"S2 {classDisplay.usrDataS2.UsrBackSort} {classDisplay.usrDataS2.UsrBackPath}");
            Console.WriteLine($"S3 {classDisplay.usrDataS3.UsrBackSort} {classDisplay.usrDataS3.UsrBackPath}");
            Console.WriteLine($"S4 {classDisplay.usrDataS4.UsrBackSort} {classDisplay.usrDataS4.UsrBackPath}");
        }
        
        /// <summary>
        /// Sets a tile's delete button for i = 1 (unlocked) or i = 2 (locked). It returns early
        /// when the tile has no Grid content or the grid holds fewer than two children. Children[1]
        /// must be the delete button that BkUi adds second.
        /// </summary>
        public void SetTileLock(RadioButton R,int i)
        {
            // This test looks for "Default" anywhere in the path. BkUi tests for "Default_".
            bool isDefault = !(R.Tag.ToString().IndexOf("Default") == -1);
            Grid? Gr;
            Gr = (Grid)R.Content;
            if(Gr == null) { return; }
            if(Gr.Children.Count <= 1) { return; }
            RadioButton R_Del;
            R_Del = (RadioButton)Gr.Children[1];
            // The tile's own delete handler is off while it is locked and back on when unlocked.
            RoutedEventHandler delete = UniformGrid_Img.Children.Contains(R) ? new RoutedEventHandler(RadioButton_Click_DeleteImg) : RadioButton_Click_DeleteMp4;
            // Removing the handler before adding it back, at most once, keeps repeated unlocks
            // from attaching the same delete handler more than once.
            R_Del.Click -= delete;
            // Unlocking a user file shows the working delete style. Unlocking a default file, or
            // locking any file, first sets the no-action style, which i = 2 then replaces with the
            // lock style.
            if (i==1& !isDefault)
            {
                R.IsChecked = false;
                R_Del.Style = (Style)FindResource("RadioButton-LCD-LISTImageDelete");
            }
            else
            {
                R.IsChecked = false;
                R_Del.Style = (Style)FindResource("RadioButton-LCD-LISTImageDeleteNull");
            }
            if (i == 2)
            {
                R_Del.Style = (Style)FindResource("RadioButton-LCD-LISTImageLock");
            }
            else
            {
                R_Del.Click += delete;
            }
        }
        
        /// <summary>
        /// A single click only records the choice and whether it is an image (1) or a video (2).
        /// Nothing is applied until Button_Click_Apply runs.
        /// </summary>
        private void RadioButton_Click_BkImg(object sender, RoutedEventArgs e)
        {
            BkInt = 1;
            radioButtonNw = (RadioButton)sender;
        }  
        
        private void RadioButton_Click_BkMp4(object sender, RoutedEventArgs e)
        {
            BkInt = 2;
            radioButtonNw = (RadioButton)sender;
        }

        /// <summary>
        /// A double click records the tile and applies it at once. Button_Click_Apply does not read
        /// its sender or arguments, so nulls are passed.
        /// </summary>
        private void RadioButton_DoubleClick_BkImg(object sender, RoutedEventArgs e)
        {
            BkInt = 1;
            radioButtonNw = (RadioButton)sender;
            Button_Click_Apply(null, null);
        }

        private void RadioButton_DoubleClick_BkMp4(object sender, RoutedEventArgs e)
        {
            BkInt = 2;
            radioButtonNw = (RadioButton)sender;
            Button_Click_Apply(null, null);
        }

        // RadioButton 的單擊事件處理
        public void RadioButton_Click_DeleteImg(object sender, RoutedEventArgs e)
        {
            // The delete button sits inside the tile, whose click must not pick the deleted file.
            e.Handled = true;
            // 獲取被點擊的 RadioButton
            RadioButton? selectedRadioButton = (RadioButton)sender;
            // Files whose names start with "Default_" are never deleted, and the click then does
            // nothing. The applied tile has no delete handler while it is locked, so it cannot
            // reach this code.
            string s = selectedRadioButton.Tag.ToString();
            if (!Path.GetFileName(s).StartsWith("Default_"))
            {
                // The image list and the grid are cleared before the delete, and FindPage_Img
                // rebuilds them from the folder afterwards. If File.Delete throws, the grid stays
                // empty.
                imageFiles = new string[0];
                UniformGrid_Img.Children.Clear();
                {
                    Console.WriteLine("DeleteImg "+s);
                    System.IO.File.Delete(s);
                    FindPage_Img();
                }
            }
            
        }
        public void RadioButton_Click_DeleteMp4(object sender, RoutedEventArgs e)
        {
            // The delete button sits inside the tile, whose click must not pick the deleted file.
            e.Handled = true;
            // 獲取被點擊的 RadioButton
            RadioButton? selectedRadioButton = (RadioButton)sender;
            // Follows the same rules as the image delete: "Default_" files are kept, and the video
            // grid is cleared and then rebuilt through FindPage_Mp4.
            string s = selectedRadioButton.Tag.ToString();
            if (!Path.GetFileName(s).StartsWith("Default_"))
            {
                mp4Files = new string[0];
                UniformGrid_Mp4.Children.Clear();
                {
                    Console.WriteLine("DeleteMp4 "+s);
                    System.IO.File.Delete(s);
                    FindPage_Mp4();
                }
            }
           
        }


        /// <summary>
        /// Fills a local Hooknew with page, api and this instance. The object is not stored
        /// anywhere after the method returns.
        /// </summary>
        public void Hook(int page,int api,long id)
        {
            Hooknew Hooknew = new Hooknew();
            Hooknew.api = api;
            Hooknew.aru = this;
            Hooknew.page = page;
        }

        /// <summary>
        /// Holds a page number, an api number and the owning DataTheme. page and api start at -1.
        /// </summary>
        class Hooknew
        {
            public int api=-1;
            public DataTheme aru = null!;
            public  int page=-1;
        }

        /// <summary>
        /// Selects the info-list entry that matches a saved slot by device, sensor and name, and
        /// loads its title and color into the editor. If nothing matches, entry 0 is selected with
        /// "None" in white.
        /// </summary>
        private void SetInforNo(UsrData usrData)
        {
            void SetUiInfor(int i, string s, byte r, byte g, byte b)
            {
                // i must be a valid index into the button grid. Because
                // UpdateUiWithLocalizedStrings adds buttons in list order, index i is also entry
                // No i in InformationUi_List.
                if (i < 0 || i >= UniformGridCpuId_Data.Children.Count)
                {
                    Console.WriteLine($"Error: Index {i} is out of range. Valid range is 0 to {UniformGridCpuId_Data.Children.Count - 1}.");
                    return;
                }
                ((RadioButton)UniformGridCpuId_Data.Children[i]).IsChecked = true;
                TextBox_Infor.Text = s;
                SliderInfor_R.Value = r;
                TextBoxInfor_R.Text = r.ToString();
                SliderInfor_G.Value = g;
                TextBoxInfor_G.Text = g.ToString();
                SliderInfor_B.Value = b;
                TextBoxInfor_B.Text = b.ToString();
                InformationUi_List_No = i;
                if (InformationUi_List.Count > 0)
                {
                    // This renames the list entry to the saved title. The button text stays as it
                    // is until the list and grid are rebuilt.
                    InformationUi_List[i].UiName = s;
                }
            }

            string name = usrData.InforName;
            int device = usrData.InforDEVICE;
            int sensor = usrData.InforSENSOR;

            foreach (var info in this.InformationUi_List)
            {
                // Device and sensor must both match before the name is compared. This keeps
                // entries that share a DriveName, such as CPU temperature and CPU load, apart.
                if (device == info.Devices && sensor == info.Sensors)        //防止因include使用同樣DriveName放錯位置
                {
                    // A saved entry with no name takes the DriveName of the first entry matching
                    // device and sensor, or "---". name keeps that value for the rest of the loop.
                    if (name == null)                                                
                    {
                        if (info.DriveName != null) {name = info.DriveName; } else { name = "---"; }
						
                    }
                    if (name.Equals(info.DriveName))                       //正確位置
                    {
                        SetUiInfor(info.No, usrData.Title, usrData.R, usrData.G, usrData.B);
                        // 自動滾動到指定項目
                        int targetOffset = 45 * (info.No / 3);
                        if (targetOffset <= 0) targetOffset = 1; // 確保至少滾動 1 像素
                        ScrollViewer_Infor.ScrollToVerticalOffset(targetOffset);

                        return;
                    }
                }
            }
            // No entry matched device, sensor and name, so the first entry is selected with white
            // color.
            SetUiInfor(0, "None", 255, 255, 255);
        }

        /// <summary>
        /// Creates the timer only when none exists, since StopClock sets it to null. Each tick
        /// calls ClockTimer_Tick every two seconds, and bBusyProcess is cleared so the first tick
        /// is not skipped.
        /// </summary>
        private void StartClock()
        {
            if (this.clockTimer == null)
                this.clockTimer = new DispatcherTimer();
            
            this.clockTimer.Interval = TimeSpan.FromSeconds(2.0);
            this.clockTimer.Tick += new EventHandler(this.ClockTimer_Tick);
            this.bBusyProcess = false;
            this.clockTimer.Start();
        }

        /// <summary>
        /// Stops and drops both the clock timer and MediaTimer, so the next StartClock builds a new
        /// timer. bBusyProcess is cleared so a stop during a pass does not block later ticks.
        /// </summary>
        private void StopClock()
        {
            if (this.clockTimer != null)
            {
                this.clockTimer.Stop();
                this.clockTimer = null;
            }
            if (this.MediaTimer != null)
            {
                this.MediaTimer.Stop();
                this.MediaTimer = null;
            }
            this.bBusyProcess = false;
        }
        /// <summary>
        /// 啟動
        /// </summary>
        public void CpuId_Start()           
        {
            StartClock();
        }
        /// <summary>
        /// 暫停
        /// </summary>
        public void CpuId_Pause()    
        {
            // Resetting pauseEvent holds back whatever waits on it until CpuId_Resume sets it
            // again.
            pauseEvent.Reset(); // 暫停數據處理線程
        }
        /// <summary>
        /// 繼續
        /// </summary>
        public void CpuId_Resume()    
        {
            pauseEvent.Set(); // 恢復數據處理線程
        }
        /// <summary>
        /// 停止
        /// </summary>
        public void CpuId_Stop()     
        {
            // Signals stopEvent and sets ApiNo back to 0. The clock timer keeps running until
            // StopClock is called.
            stopEvent.Set();
            ApiNo = 0; // 重置 ApiNo
        }

        /// <summary>
        /// bBusyProcess makes the tick skip while an earlier pass is still marked running. A pass
        /// runs only when _messenger exists, Status() returns true and fewer than two items are
        /// queued. Otherwise the tick does nothing.
        /// </summary>
        private void ClockTimer_Tick(object sender, EventArgs e)
        {
            if (this.bBusyProcess)
                return;
            this.bBusyProcess = true;
            
            if (this._messenger != null && this._messenger.Status() && this._messenger.GetQueueCount() < 2 )
			{
                RunSensorPass();
            }
                        
            this.bBusyProcess = false;
        }

        // 當語言變更時重新更新UI
        private void OnLanguageChanged(string newLanguage)
        {
            // Rebuilding creates new buttons, so none is checked until SetInforNo runs again.
            UpdateUiWithLocalizedStrings();
        }

        // 更新UI元素的文字
		public void UpdateUiWithLocalizedStrings()
		{
            string txDev;
            string txNit;
            int noDev;
            int noSen;
            // Rebuilds InformationUi_List from the start. Entry 0 is "None", and every later entry
            // takes ++InforNo, so each entry's No equals its list index. Example with one GPU: 1
            // CPU temp, 2 CPU load, 3 GPU temp, 4 GPU load, 5 MB temp, then the fans from 6 on.
            void LoadCPU_ID()
            {
                InforNo = 0;
                this.InformationUi_List.Clear();
                this.InformationUi_List.Add(new Infor
                {
                    Devices = -1,
                    Sensors = 0,
                    UiName = LanguageManager.Instance.GetLocalizedString("StrLcdDataNoneService"),
                    DriveName = "None",
                    No = 0,
                    UiText = string.Empty
                });

                // 添加 CPU 信息
                this.InformationUi_List.Add(new Infor
                {
                    Devices = 4,
                    Sensors = 2,
                    UiName = LanguageManager.Instance.GetLocalizedString("StrLcdCpuTempService"),
                    DriveName = CpuName,
                    No = ++InforNo,
                    UiText = "CPU Temp."
                });
                this.InformationUi_List.Add(new Infor
                {
                    Devices = 4,
                    Sensors = 32,
                    UiName = LanguageManager.Instance.GetLocalizedString("StrLcdCpuUtilizationService"),
                    DriveName = CpuName,
                    No = ++InforNo,
                    UiText = "CPU Load"
                });

                // 可用感應器大於零代表有顯示卡
                if (cpuid.ListSensorGpuTEM.Count >= 1)
                {
                    // 添加 GPU1 信息
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 20,
                        Sensors = 2,
                        UiName = LanguageManager.Instance.GetLocalizedString("StrLcdGpuTemp"),
                        DriveName = GpuName1,
                        No = ++InforNo,
                        UiText = "GPU Temp."
                    });
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 20,
                        Sensors = 32,
                        UiName = LanguageManager.Instance.GetLocalizedString("StrLcdGpuUtilization"),
                        DriveName = GpuName1,
                        No = ++InforNo,
                        UiText = "GPU Load"
                    });
                }

                if (cpuid.ListSensorGpuTEM.Count >= 2)
                {
                    // 添加 GPU2 信息
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 20,
                        Sensors = 2,
                        UiName = LanguageManager.Instance.GetLocalizedString("StrLcdGpu2Temp"),
                        DriveName = GpuName2,
                        No = ++InforNo,
                        UiText = "GPU2 Temp."
                    });
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 20,
                        Sensors = 32,
                        UiName = LanguageManager.Instance.GetLocalizedString("StrLcdGpu2Utilization"),
                        DriveName = GpuName2,
                        No = ++InforNo,
                        UiText = "GPU2 Load"
                    });
                }
                if (cpuid.ListSensorGpuTEM.Count >= 3)
                {
                    // 添加 GPU3 信息
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 20,
                        Sensors = 2,
                        UiName = LanguageManager.Instance.GetLocalizedString("StrLcdGpu3Temp"),
                        DriveName = GpuName3,
                        No = ++InforNo,
                        UiText = "GPU3 Temp."
                    });
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 20,
                        Sensors = 32,
                        UiName = LanguageManager.Instance.GetLocalizedString("StrLcdGpu3Utilization"),
                        DriveName = GpuName3,
                        No = ++InforNo,
                        UiText = "GPU3 Load"
                    });
                }

                // 添加 MB 信息
                this.InformationUi_List.Add(new Infor
                {
                    Devices = 400,
                    Sensors = 2,
                    UiName = LanguageManager.Instance.GetLocalizedString("StrLcdMBTem"),
                    DriveName = MbName,
                    No = ++InforNo,
                    UiText = "MB Temp."
                });

                // 添加風扇信息
                int FanNo = 1;
                // Fans from FanName use device 1 and those from FanNamePWM use device 2, both with
                // sensor 4. The device number is what keeps two fans with the same name apart.
                foreach (string fanName in FanName)
                {
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 1,
                        Sensors = 4,
                        UiName = $"FAN {fanName}",
                        DriveName = fanName,
                        No = ++InforNo,
                        UiText = $"FAN {fanName}"
                    });
                    FanNo++;
                }

                foreach (string fanName in FanNamePWM)
                {
                    this.InformationUi_List.Add(new Infor
                    {
                        Devices = 2,
                        Sensors = 4,
                        UiName = $"FAN {fanName}",
                        DriveName = fanName,
                        No = ++InforNo,
                        UiText = $"FAN {fanName}"
                    });
                    FanNo++;
                }
            }
            // Gives an entry the saved slot's title as UiText when DriveName, device and sensor
            // all match the slot loaded into txDev, noDev and noSen. Each call checks every entry
            // against one slot.
            void UpNickName()
            {
                foreach (var item in InformationUi_List)
                {
                    System.Console.WriteLine("DriveName "+ item.DriveName+" : "+txDev);
                    System.Console.WriteLine("Title " + item.UiText + " : " + txNit);
                    System.Console.WriteLine($"Devices {item.Devices} : {noDev}");
                    System.Console.WriteLine($"Sensors {item.Sensors} : {noSen}");
                    if (txDev.Equals(item.DriveName) & noDev == item.Devices & noSen == item.Sensors)
                    {
                        item.UiText = txNit;
                        System.Console.WriteLine("UpNickName " + txNit);
                    }
                }
            }
            void SetInfor(string s,int No)
            {
                // Each entry becomes a button whose Tag is its No, and the buttons are added in
                // list order. The button text is UiName, not the UiText that UpNickName changes.
                RadioButton radioButton = new RadioButton();
                radioButton.Template = (ControlTemplate)this.winmain.FindResource("RadioButtonTemplate1");
                radioButton.Margin = new Thickness(0, 0, 0, 21);
                radioButton.FontFamily = new FontFamily("Poppins");
                radioButton.FontSize = 16.0;
                radioButton.Foreground = (Brush)new BrushConverter().ConvertFromString("#C5BCBC");
                radioButton.Content = s;
                radioButton.Click += new RoutedEventHandler(this.RadioButton_ClickInfor);
                radioButton.Tag = No;
                this.UniformGridCpuId_Data.Children.Add(radioButton);
            }
            // The list is rebuilt before the grid is cleared and refilled, so grid index and list
            // index stay aligned.
            LoadCPU_ID();
            this.UniformGridCpuId_Data.Children.Clear();
			// Each of the four saved slots A to D is loaded into the captured locals before
			// UpNickName runs. A missing slot or field falls back to 0 or "".
			noDev = usrDataSs?.usrDataA?.InforDEVICE ?? 0;
			noSen = usrDataSs?.usrDataA?.InforSENSOR ?? 0;
            txDev = usrDataSs?.usrDataA?.InforName ?? "";
			txNit = usrDataSs?.usrDataA?.Title ?? "";
            UpNickName();
			noDev = usrDataSs?.usrDataB?.InforDEVICE ?? 0;
			noSen = usrDataSs?.usrDataB?.InforSENSOR ?? 0;
			txDev = usrDataSs?.usrDataB?.InforName ?? "";
			txNit = usrDataSs?.usrDataB?.Title ?? "";
			UpNickName();
			noDev = usrDataSs?.usrDataC?.InforDEVICE ?? 0;
			noSen = usrDataSs?.usrDataC?.InforSENSOR ?? 0;
			txDev = usrDataSs?.usrDataC?.InforName ?? "";
			txNit = usrDataSs?.usrDataC?.Title ?? "";
			UpNickName();
			noDev = usrDataSs?.usrDataD?.InforDEVICE ?? 0;
			noSen = usrDataSs?.usrDataD?.InforSENSOR ?? 0;
			txDev = usrDataSs?.usrDataD?.InforName ?? "";
			txNit = usrDataSs?.usrDataD?.Title ?? "";
			UpNickName();
			// Buttons are created last, after all four nickname passes, one per entry in list
			// order.
			foreach (var item in InformationUi_List)
            {
                SetInfor(item.UiName, item.No);
                System.Console.WriteLine("InformationUi_List "+item.UiText);
            }
        }
	}
}
