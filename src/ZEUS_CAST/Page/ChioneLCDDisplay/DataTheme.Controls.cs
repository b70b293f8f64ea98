/*
 * Builds the LCD theme page and runs it. The page shows a preview of up to four reading panels
 * over a background picture or clip, with tabs to pick each panel's reading, title and colour and
 * to add and apply backgrounds. RunSensorPass is the repeating step: it copies names and formatted
 * values from cpuid into fields and fills the panel text blocks through the dispatcher.
 * UpdateInfoData_btn then sends changed slots to the LCD and refreshes the reading list. A panel
 * click sets nInforSlot, which the Save button later uses to choose the UsrData it writes.
 * Background tiles carry their file path in Tag, and BkListIsChecked matches them against the
 * applied path. PerformActions shows a file once ProcessLCDPlayCallback receives its serial
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// DataTheme.xaml 的互動邏輯
    /// </summary>
    public partial class DataTheme : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 1 * 1024 * 1024 * 200 is 209,715,200 bytes; Button_Click_Add refuses larger files and
        /// divides by 1024 * 1024 to print 200 in its message.
        /// </summary>
        private static readonly long MaxFileSize = 1 * 1024 * 1024 * 200; // 200MB

        /// <summary>
        /// Nine preset buttons, captioned 1 to 9 and tagged 0 to 8, all handled by Button_Click;
        /// like every control field here it is null until InitializeComponent has run.
        /// </summary>
        internal StackPanel TestStackPanel;
        /// <summary>
        /// Set to manual load and unload behaviour, so it plays only when Play is called, as
        /// PerformActions and the MediaEnded handler do.
        /// </summary>
        internal MediaElement backgroundMediaViewer;
        /// <summary>
        /// Added after the media element in the preview grid, so it draws above it.
        /// </summary>
        internal Image backgroundImage;
        internal Canvas canvas;
        internal Image overlayImage;
        /// <summary>
        /// The single-panel layout; a click anywhere in it edits panel A.
        /// </summary>
        internal Grid Data4_4;
        internal Grid GridFrameLCD_4_4;
        internal TextBlock Data4_4TexTitle;
        internal TextBlock Data4_4TexData;
        internal TextBlock Data4_4TexDataUnit;
        /// <summary>
        /// Holds the four quarter grids that BuildQuarter adds to it.
        /// </summary>
        internal Grid Data1_4;
        internal Grid B1_Data1_4A;
        internal Grid GridFrameLCD_1_4A;
        internal Grid B2_Data1_4A;
        internal TextBlock Data1_4ATexTitle;
        internal TextBlock Data1_4ATexData;
        internal TextBlock Data1_4ATexDataUnit;
        internal Grid B1_Data1_4B;
        internal Grid GridFrameLCD_1_4B;
        internal Grid B2_Data1_4B;
        internal TextBlock Data1_4BTexTitle;
        internal TextBlock Data1_4BTexData;
        internal TextBlock Data1_4BTexDataUnit;
        internal Grid B1_Data1_4C;
        internal Grid GridFrameLCD_1_4C;
        internal Grid B2_Data1_4C;
        internal TextBlock Data1_4CTexTitle;
        internal TextBlock Data1_4CTexData;
        internal TextBlock Data1_4CTexDataUnit;
        internal Grid B1_Data1_4D;
        internal Grid GridFrameLCD_1_4D;
        internal Grid B2_Data1_4D;
        internal TextBlock Data1_4DTexTitle;
        internal TextBlock Data1_4DTexData;
        internal TextBlock Data1_4DTexDataUnit;
        internal Grid GridFrameLCD_Img;
        internal TabItem TabItem1;
        internal ScrollViewer ScrollViewer_Infor;
        /// <summary>
        /// Reading tiles whose int Tag indexes InformationUi_List; the tile built with the page has
        /// no Tag, which every handler checks for.
        /// </summary>
        internal UniformGrid UniformGridCpuId_Data;
        internal TextBox TextBox_Infor;
        internal Rectangle RectangleInfor_RGB;
        /// <summary>
        /// The hue slider; whatever its Minimum to Maximum range is, the handler maps it onto 0 to
        /// 360 degrees.
        /// </summary>
        internal Slider Slider_Color2;
        /// <summary>
        /// Range 0 to 255, so the byte casts on its value stay in range.
        /// </summary>
        internal Slider SliderInfor_R;
        internal TextBox TextBoxInfor_R;
        internal Slider SliderInfor_G;
        internal TextBox TextBoxInfor_G;
        internal Slider SliderInfor_B;
        internal TextBox TextBoxInfor_B;
        internal TabItem TabItem2;
        internal TabItem TabItem_BkImg;
        /// <summary>
        /// Background picture tiles, each Tag the picture's full path; SetBkAPI counts these before
        /// the tiles of UniformGrid_Mp4.
        /// </summary>
        internal UniformGrid UniformGrid_Img;
        internal TabItem TabItem_BkMp4;
        internal UniformGrid UniformGrid_Mp4;
        internal Button Add;
        /// <summary>
        /// Sits inside the border tagged 0; the rotation text's border is tagged 1 and the third
        /// border 2.
        /// </summary>
        internal TextBlock TextBright;
        internal TextBlock TextRotation;

        // 建立畫面配置
        public void InitializeComponent()
        {
            IsVisibleChanged += isVisibleChanged;

            Grid root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition());

            // 左側：背景按鈕與LCD預覽
            DockPanel previewDock = new DockPanel();
            Grid.SetColumn(previewDock, 0);

            TestStackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int n = 0; n < 9; n++)
            {
                Button bkButton = new Button { Content = (n + 1).ToString() };
                bkButton.Tag = n;
                bkButton.Click += Button_Click;
                TestStackPanel.Children.Add(bkButton);
            }
            DockPanel.SetDock(TestStackPanel, Dock.Top);
            previewDock.Children.Add(TestStackPanel);

            Grid preview = new Grid();

            backgroundMediaViewer = new MediaElement
            {
                LoadedBehavior = MediaState.Manual,
                UnloadedBehavior = MediaState.Manual
            };
            backgroundMediaViewer.MediaEnded += backgroundMediaViewer_MediaEnded;
            preview.Children.Add(backgroundMediaViewer);

            backgroundImage = new Image();
            preview.Children.Add(backgroundImage);

            canvas = new Canvas();
            preview.Children.Add(canvas);

            overlayImage = new Image();
            preview.Children.Add(overlayImage);

            Data4_4 = new Grid();
            Data4_4.MouseDown += MouseDown_GridFrameLCD_4_4;
            GridFrameLCD_4_4 = new Grid();
            StackPanel data4_4Panel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Data4_4TexTitle = new TextBlock();
            Data4_4TexData = new TextBlock();
            Data4_4TexDataUnit = new TextBlock();
            data4_4Panel.Children.Add(Data4_4TexTitle);
            data4_4Panel.Children.Add(Data4_4TexData);
            data4_4Panel.Children.Add(Data4_4TexDataUnit);
            GridFrameLCD_4_4.Children.Add(data4_4Panel);
            Data4_4.Children.Add(GridFrameLCD_4_4);
            preview.Children.Add(Data4_4);

            Data1_4 = new Grid();
            B1_Data1_4A = BuildQuarter(0, 0, out GridFrameLCD_1_4A, out B2_Data1_4A, out Data1_4ATexTitle, out Data1_4ATexData, out Data1_4ATexDataUnit);
            B1_Data1_4B = BuildQuarter(0, 1, out GridFrameLCD_1_4B, out B2_Data1_4B, out Data1_4BTexTitle, out Data1_4BTexData, out Data1_4BTexDataUnit);
            B1_Data1_4C = BuildQuarter(1, 0, out GridFrameLCD_1_4C, out B2_Data1_4C, out Data1_4CTexTitle, out Data1_4CTexData, out Data1_4CTexDataUnit);
            B1_Data1_4D = BuildQuarter(1, 1, out GridFrameLCD_1_4D, out B2_Data1_4D, out Data1_4DTexTitle, out Data1_4DTexData, out Data1_4DTexDataUnit);
            preview.Children.Add(Data1_4);

            GridFrameLCD_Img = new Grid();
            preview.Children.Add(GridFrameLCD_Img);

            previewDock.Children.Add(preview);
            root.Children.Add(previewDock);

            // 右側：設定頁籤
            DockPanel settingDock = new DockPanel();
            Grid.SetColumn(settingDock, 1);

            StackPanel borderPanel = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(borderPanel, Dock.Bottom);

            TabControl tabControl = new TabControl();

            // 資訊頁
            TabItem1 = new TabItem { Header = "Data" };
            TabItem1.PreviewMouseDown += TabItem_PreviewMouseDown;
            TabItem1.MouseDown += TabItem_MouseDown;
            StackPanel inforPanel = new StackPanel();

            ScrollViewer_Infor = new ScrollViewer();
            UniformGridCpuId_Data = new UniformGrid();
            RadioButton inforRadioButton = new RadioButton();
            inforRadioButton.Click += RadioButton_ClickInfor;
            UniformGridCpuId_Data.Children.Add(inforRadioButton);
            ScrollViewer_Infor.Content = UniformGridCpuId_Data;
            inforPanel.Children.Add(ScrollViewer_Infor);

            TextBox_Infor = new TextBox();
            inforPanel.Children.Add(TextBox_Infor);

            RectangleInfor_RGB = new Rectangle();
            inforPanel.Children.Add(RectangleInfor_RGB);

            Slider_Color2 = new Slider();
            Slider_Color2.ValueChanged += Slider_Color2_H_ValueChanged;
            inforPanel.Children.Add(Slider_Color2);

            SliderInfor_R = new Slider { Minimum = 0, Maximum = 255 };
            SliderInfor_R.ValueChanged += SliderInfor_ValueChanged;
            inforPanel.Children.Add(SliderInfor_R);
            TextBoxInfor_R = new TextBox();
            inforPanel.Children.Add(TextBoxInfor_R);

            SliderInfor_G = new Slider { Minimum = 0, Maximum = 255 };
            SliderInfor_G.ValueChanged += SliderInfor_ValueChanged;
            inforPanel.Children.Add(SliderInfor_G);
            TextBoxInfor_G = new TextBox();
            inforPanel.Children.Add(TextBoxInfor_G);

            SliderInfor_B = new Slider { Minimum = 0, Maximum = 255 };
            SliderInfor_B.ValueChanged += SliderInfor_ValueChanged;
            inforPanel.Children.Add(SliderInfor_B);
            TextBoxInfor_B = new TextBox();
            inforPanel.Children.Add(TextBoxInfor_B);

            Button inforButton = new Button { Content = "Save" };
            inforButton.Click += Button_ClickInfor;
            inforPanel.Children.Add(inforButton);

            TabItem1.Content = inforPanel;
            tabControl.Items.Add(TabItem1);

            // 背景頁
            TabItem2 = new TabItem { Header = "Background" };
            TabItem2.PreviewMouseDown += TabItem_PreviewMouseDown;
            TabItem2.MouseDown += TabItem_MouseDown;
            StackPanel bkPanel = new StackPanel();
            TabControl bkTabControl = new TabControl();

            TabItem_BkImg = new TabItem { Header = "Image" };
            UniformGrid_Img = new UniformGrid();
            RadioButton imgRadioButton = new RadioButton();
            imgRadioButton.Click += RadioButton_Click_BkImg;
            UniformGrid_Img.Children.Add(imgRadioButton);
            TabItem_BkImg.Content = UniformGrid_Img;
            bkTabControl.Items.Add(TabItem_BkImg);

            TabItem_BkMp4 = new TabItem { Header = "Video" };
            UniformGrid_Mp4 = new UniformGrid();
            RadioButton mp4RadioButton = new RadioButton();
            mp4RadioButton.Click += RadioButton_Click_BkMp4;
            UniformGrid_Mp4.Children.Add(mp4RadioButton);
            TabItem_BkMp4.Content = UniformGrid_Mp4;
            bkTabControl.Items.Add(TabItem_BkMp4);

            bkPanel.Children.Add(bkTabControl);

            Add = new Button { Content = "Add" };
            Add.Click += Button_Click_Add;
            bkPanel.Children.Add(Add);

            Button applyButton = new Button { Content = "Apply" };
            applyButton.Click += Button_Click_Apply;
            bkPanel.Children.Add(applyButton);

            TabItem2.Content = bkPanel;
            tabControl.Items.Add(TabItem2);

            // 亮度與旋轉
            Border brightBorder = new Border { Tag = 0, Background = Brushes.Transparent };
            brightBorder.MouseDown += Border_MouseDownBrightness_Rotation;
            TextBright = new TextBlock { Text = "Brightness" };
            brightBorder.Child = TextBright;
            borderPanel.Children.Add(brightBorder);

            Border rotationBorder = new Border { Tag = 1, Background = Brushes.Transparent };
            rotationBorder.MouseDown += Border_MouseDownBrightness_Rotation;
            TextRotation = new TextBlock { Text = "Rotation" };
            rotationBorder.Child = TextRotation;
            borderPanel.Children.Add(rotationBorder);

            Border thirdBorder = new Border { Tag = 2, Background = Brushes.Transparent, Child = new TextBlock { Text = "Advanced" } };
            thirdBorder.MouseDown += Border_MouseDownBrightness_Rotation;
            borderPanel.Children.Add(thirdBorder);

            settingDock.Children.Add(borderPanel);
            settingDock.Children.Add(tabControl);
            root.Children.Add(settingDock);

            Content = root;
        }

        /// <summary>
        /// Builds one quarter cell and adds it to Data1_4 itself, so the caller must not add it
        /// again. Data1_4 has a single cell, so row and column fall into it, and StartTheme places
        /// each quarter by its margins.
        /// </summary>
        private Grid BuildQuarter(int row, int column, out Grid frame, out Grid inner, out TextBlock title, out TextBlock data, out TextBlock unit)
        {
            // The outer grid takes the click, so MouseDown_GridFrameLCD_1_4 receives it as sender
            // and compares it with the B1_ field this method's return value is stored in.
            Grid outer = new Grid();
            outer.MouseDown += MouseDown_GridFrameLCD_1_4;
            Grid.SetRow(outer, row);
            Grid.SetColumn(outer, column);

            // frame is added first and inner after it, so the text layer draws above the frame.
            frame = new Grid();
            outer.Children.Add(frame);

            inner = new Grid();
            StackPanel textPanel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            title = new TextBlock();
            data = new TextBlock();
            unit = new TextBlock();
            textPanel.Children.Add(title);
            textPanel.Children.Add(data);
            textPanel.Children.Add(unit);
            inner.Children.Add(textPanel);
            outer.Children.Add(inner);

            Data1_4.Children.Add(outer);
            return outer;
        }

        /// <summary>
        /// A click on the single panel picks panel A for editing.
        /// </summary>
        private void MouseDown_GridFrameLCD_4_4(object sender, MouseButtonEventArgs e)
        {
            // Slot 1 is the number that SlotData maps to usrDataA and that UpdateInfoData_btn
            // sends as data slot 1.
            EditSlot(1);
        }

        /// <summary>
        /// A click on a quarter picks its panel (A to D) for editing.
        /// </summary>
        private void MouseDown_GridFrameLCD_1_4(object sender, MouseButtonEventArgs e)
        {
            // The sender is matched by reference against the grids BuildQuarter returned; any
            // other sender, B1_Data1_4A included, falls to slot 1.
            if (sender == B1_Data1_4B) EditSlot(2);
            else if (sender == B1_Data1_4C) EditSlot(3);
            else if (sender == B1_Data1_4D) EditSlot(4);
            else EditSlot(1);
        }

        /// <summary>
        /// Opens the readings tab with the panel's saved reading, title and colour. Nothing happens
        /// before the settings are loaded (no hardware monitor).
        /// </summary>
        private void EditSlot(int slot)
        {
            // usrDataSs holds the panels of the current layout; without it SlotData would
            // dereference null.
            if (usrDataSs == null)
            {
                return;
            }
            // nInforSlot stays set after this returns; Button_ClickInfor reads it to choose which
            // panel Save writes to.
            nInforSlot = slot;
            TabItem1.IsSelected = true;
            SetInforNo(SlotData(slot));
        }

        /// <summary>
        /// Maps slots 2, 3 and 4 to panels B, C and D; every other number, including 1, 0 or 5,
        /// gives panel A.
        /// </summary>
        private UsrData SlotData(int slot)
        {
            switch (slot)
            {
                case 2: return usrDataSs.usrDataB;
                case 3: return usrDataSs.usrDataC;
                case 4: return usrDataSs.usrDataD;
                default: return usrDataSs.usrDataA;
            }
        }

        /// <summary>
        /// A tab header is clicked: 1 the readings, 2 the backgrounds. Opening the backgrounds marks
        /// the applied one again.
        /// </summary>
        private void TabItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event fires while tunnelling, before TabItem_MouseDown marks the
            // bubbling event handled, so the page is recorded even though the click goes no
            // further.
            tabItem = (TabItem)sender;
            // Any tab other than TabItem2 counts as page 1.
            page = tabItem == TabItem2 ? 2 : 1;
            if (page == 2)
            {
                // UsrBackPath must not be null here, since BkListIsChecked calls Trim on it.
                BkListIsChecked(UsrBackPath);
            }
        }

        /// <summary>
        /// Keeps a click on a tab from reaching the window, which would start moving it.
        /// </summary>
        private void TabItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// A reading is picked in the list (Tag is Infor.No); the title box takes its caption.
        /// </summary>
        private void RadioButton_ClickInfor(object sender, RoutedEventArgs e)
        {
            // The first button of InitializeComponent has no Tag until the list is built.
            if (!(((RadioButton)sender).Tag is int no) || no >= InformationUi_List.Count)
            {
                return;
            }
            // InformationUi_List_No is the index Button_ClickInfor reads later; it changes only
            // for a valid Tag, so clicking the untagged tile keeps the previous pick.
            InformationUi_List_No = no;
            TextBox_Infor.Text = InformationUi_List[no].UiText;
        }

        /// <summary>
        /// The hue slider: its whole range is one turn of the colour wheel at full brightness. It
        /// sets the R, G and B sliders, then shows the colour once.
        /// </summary>
        private void Slider_Color2_H_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = (Slider)sender;
            // The slider position becomes degrees; a value halfway between Minimum and Maximum
            // gives 180.
            InforColorH = (e.NewValue - slider.Minimum) / (slider.Maximum - slider.Minimum) * 360.0;
            double Channel(int n)
            {
                // Channel is the HSV formula at full saturation and value: k is the wheel position
                // shifted by n sextants, and the channel falls from 255 to 0 as min(k, 4 - k)
                // rises from 0 to 1. Example H = 60: R uses k = 0 and gives 255, G uses k = 4 and
                // gives 255, B uses k = 2 and gives 0, so yellow.
                double k = (n + InforColorH / 60.0) % 6.0;
                return Math.Round(255.0 * (1.0 - Math.Max(0.0, Math.Min(Math.Min(k, 4.0 - k), 1.0))));
            }
            // While SliderLockBool is true, each R, G and B change still copies all three sliders
            // into InforColorR, G and B but skips the redraw, so the boxes and swatch update once,
            // at the end, rather than three times with half-set colours.
            SliderLockBool = true;
            SliderInfor_R.Value = Channel(5);
            SliderInfor_G.Value = Channel(3);
            SliderInfor_B.Value = Channel(1);
            SliderLockBool = false;
            ShowInforColor();
        }

        /// <summary>
        /// Every change re-reads all three sliders, so InforColorR, G and B match the sliders after
        /// any one of them fires.
        /// </summary>
        private void SliderInfor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The byte cast truncates, so 127.8 becomes 127.
            InforColorR = (byte)SliderInfor_R.Value;
            InforColorG = (byte)SliderInfor_G.Value;
            InforColorB = (byte)SliderInfor_B.Value;
            if (!SliderLockBool)
            {
                ShowInforColor();
            }
        }

        /// <summary>
        /// Writes the stored channels to the three boxes and paints the swatch; it reads the
        /// fields, not the sliders.
        /// </summary>
        private void ShowInforColor()
        {
            TextBoxInfor_R.Text = InforColorR.ToString();
            TextBoxInfor_G.Text = InforColorG.ToString();
            TextBoxInfor_B.Text = InforColorB.ToString();
            RectangleInfor_RGB.Fill = new SolidColorBrush(Color.FromRgb(InforColorR, InforColorG, InforColorB));
        }

        /// <summary>
        /// Save: the picked reading, the title and the colour go into the edited panel, and the
        /// settings file is written. The list shows the new title from the next pass on.
        /// </summary>
        private void Button_ClickInfor(object sender, RoutedEventArgs e)
        {
            // Nothing is saved before the settings load, or when the picked index lies past the
            // end of the list.
            if (usrDataSs == null || InformationUi_List_No >= InformationUi_List.Count)
            {
                return;
            }
            Infor infor = InformationUi_List[InformationUi_List_No];
            // The panel comes from nInforSlot, the slot the last panel click set in EditSlot.
            UsrData usrData = SlotData(nInforSlot);
            usrData.InforDEVICE = infor.Devices;
            usrData.InforSENSOR = infor.Sensors;
            usrData.InforName = infor.DriveName;
            usrData.Title = TextBox_Infor.Text;
            // The colour is read straight from the sliders, with the same truncation as
            // SliderInfor_ValueChanged.
            usrData.R = (byte)SliderInfor_R.Value;
            usrData.G = (byte)SliderInfor_G.Value;
            usrData.B = (byte)SliderInfor_B.Value;
            SetUserNote(DataTheme_No);
            // RunSensorPass sees this flag on its next run, calls UpdateUiWithLocalizedStrings
            // once and clears it; that call is how the list takes the new title.
            bool_UpdateUiWithLocalizedStrings = true;
        }

        /// <summary>
        /// Adds a picture or clip of up to MaxFileSize: it is copied into the model's image\ or
        /// video\ folder and listed. The folder it came from is offered next time.
        /// </summary>
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = DialogOpenFile_Image;
            // Falls back to MyPictures when the remembered folder no longer exists.
            dialog.InitialDirectory = Directory.Exists(strImageVideoFolder) ? strImageVideoFolder : MyPictures;
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            string file = dialog.FileName;
            // Example: a 210,000,000-byte file exceeds 209,715,200 and is refused before anything
            // is copied or remembered.
            if (new FileInfo(file).Length > MaxFileSize)
            {
                MessageBox.Show("The file is larger than " + MaxFileSize / (1024 * 1024) + " MB.", "ZEUS CAST");
                return;
            }
            // The folder is remembered and stored under "ImageVideoFolder" before the copy, so it
            // is kept even when the copy fails.
            strImageVideoFolder = System.IO.Path.GetDirectoryName(file);
            settingsManager.SetStringValue("ImageVideoFolder", strImageVideoFolder);

            bool picture = IsPicture(file);
            // UsrPath is joined by plain concatenation and so must end with a separator; the
            // extension alone picks the folder, so every non-picture goes to video\.
            string target = UsrPath + (picture ? "image\\" : "video\\") + System.IO.Path.GetFileName(file);
            try
            {
                // Overwrite is on, so adding a file with the same name replaces the earlier copy.
                File.Copy(file, target, true);
            }
            catch (IOException ex)
            {
                // The same file, or a clip that is playing now.
                MessageBox.Show(ex.Message, "ZEUS CAST");
                return;
            }
            if (picture)
            {
                // The old thumbnail for this path is dropped so the relisting builds a new one
                // from the new file.
                imageCache.TryRemove(target, out _);
                FindPage_Img();
                TabItem_BkImg.IsSelected = true;
            }
            else
            {
                // The clip's cached size, length and thumbnail are dropped for the same reason.
                VideoCache().Remove(target);
                FindPage_Mp4();
                TabItem_BkMp4.IsSelected = true;
            }
        }

        /// <summary>
        /// The three bottom borders: Tag 0 brightness, 1 rotation, 2 settings.
        /// </summary>
        private void Border_MouseDownBrightness_Rotation(object sender, MouseButtonEventArgs e)
        {
            // Convert.ToInt32 turns the boxed Tag 0, 1 or 2 into the choice passed on.
            SetOpen_Brightness_Rotation(Convert.ToInt32(((Border)sender).Tag));
        }

        /// <summary>
        /// The background clip of the preview plays in a loop.
        /// </summary>
        private void backgroundMediaViewer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Works because the element is in manual mode: rewinding and calling Play starts the
            // clip again from its first frame.
            backgroundMediaViewer.Position = TimeSpan.Zero;
            backgroundMediaViewer.Play();
        }

        /// <summary>
        /// One pass: clear the panel fields, make sure cpuid exists, copy device names, refresh
        /// localized text if asked, and only when CpuRun is set, format the readings and push the
        /// layout's panels to the preview and the LCD. Each text block update goes through the
        /// dispatcher synchronously, so a pass on another thread waits for the UI thread each time.
        /// </summary>
        public void RunSensorPass()
        {
            // 封裝的方法：獲取 usrData 的 Title
            string GetTitle(UsrData usrData)
            {
                return usrData.Title;
            }

            // 更新 TextBlock 的封裝方法
            void SetTextBlock(TextBlock textBlock, string text, byte R, byte G, byte B)
            {
                // Invoke blocks until the UI thread has run the update; an empty text collapses
                // the block, so it takes no room in its centred stack.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    textBlock.Text = text;
                    textBlock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, R, G, B));
                    textBlock.Visibility = text.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
                }));
            }
            // 初始化
            DTitA = DUitA = DDatA = "";
            // The panel strings and colours are cleared first, so a DataTheme_No below 1, which
            // fills no panel, sends slot 1 with empty text and colour 0, 0, 0.
            Ra = Ga = Ba = 0;

            DTitB = DUitB = DDatB = "";
            Rb = Gb = Bb = 0;


            DTitC = DUitC = DDatC = "";
            Rc = Gc = Bc = 0;


            DTitD = DUitD = DDatD = "";
            Rd = Gd = Bd = 0;

            if (cpuid == null)
            {
                // Init_CpuId gets one try per pass; if cpuid is still null the pass ends here,
                // before any name is read.
                Init_CpuId();

                if (cpuid == null)
                {
                    Console.WriteLine("Error: cpuid is not initialized.");
                    return; // Exit the function if still null
                }
            }
            // Names are read on every pass, even when CpuRun is false.
            CpuName = cpuid.sENSORcpuTEM.deviceName;

            int i, j;

            j = cpuid.ListSensorGpuTEM.Count;
            // Only the first three GPUs are kept, in GpuName1 to GpuName3; with fewer GPUs the
            // remaining names keep whatever they held.
            for (i = 0; i < j; i++)
            {
                if (i == 0)
                {
                    GpuName1 = cpuid.ListSensorGpuTEM[i].deviceName;
                }
                if (i == 1)
                {
                    GpuName2 = cpuid.ListSensorGpuTEM[i].deviceName;
                }
                if (i == 2)
                {
                    GpuName3 = cpuid.ListSensorGpuTEM[i].deviceName;
                }
            }
            // The name lists are rebuilt each pass in cpuid's order, and GetDisplayData's IndexOf
            // searches them in that order.
            DriveName = new List<string>();
            j = cpuid.ListSensorDriveTEM.Count;
            for (i = 0; i < j; i++)
            {
                DriveName.Add(cpuid.ListSensorDriveTEM[i].deviceName);
            }
            MemoryName = new List<string>();
            j = cpuid.ListSensorMemoryTEM.Count;
            for (i = 0; i < j; i++)
            {
                MemoryName.Add(cpuid.ListSensorMemoryTEM[i].deviceName);
            }

            MbName = cpuid.sENSORmbTEM.deviceName;

            FanName = new List<string>();
            j = cpuid.ListSensorFan.Count;
            for (i = 0; i < j; i++)
            {
                // Fans are named by sensorName, not deviceName.
                FanName.Add(cpuid.ListSensorFan[i].sensorName);
            }

            FanNamePWM = new List<string>();
            j = cpuid.ListSensorFanPWM.Count;
            for (i = 0; i < j; i++)
            {
                FanNamePWM.Add(cpuid.ListSensorFanPWM[i].sensorName);
            }

            if (bool_UpdateUiWithLocalizedStrings)
            {
                UpdateUiWithLocalizedStrings();
                bool_UpdateUiWithLocalizedStrings = false;
            }

            // Without CpuRun the pass stops after the names, before any value is formatted or
            // sent.
            if (!CpuRun)
            {
                return;
            }

            // "0.0" rounds to one decimal, e.g. 45.27 becomes "45.3".
            CpuTem = cpuid.sENSORcpuTEM.Value.ToString("0.0");
            CpuUti = cpuid.sENSORcpuUTI.Value.ToString("0.0");
            CpuPow = cpuid.sENSORcpuPOW.Value.ToString("0.0");
            CpuClo = cpuid.sENSORcpuCLO.Value.ToString("0.0");
            CpuVol = cpuid.sENSORcpuVOL.Value.ToString("0.0");
            j = cpuid.ListSensorGpuTEM.Count;
            // The utilization, clock and voltage lists are indexed with the temperature list's
            // count, so each must hold at least as many entries as ListSensorGpuTEM.
            for (i = 0; i < j; i++)
            {
                if (i == 0)
                {
                    GpuTem1 = cpuid.ListSensorGpuTEM[i].Value.ToString("0.0");
                    GpuUti1 = cpuid.ListSensorGpuUTI[i].Value.ToString("0.0");
                    GpuClo1 = cpuid.ListSensorGpuCLO[i].Value.ToString("0.0");
                    GpuVol1 = cpuid.ListSensorGpuVOL[i].Value.ToString("0.0");
                }
                if (i == 1)
                {
                    GpuTem2 = cpuid.ListSensorGpuTEM[i].Value.ToString("0.0");
                    GpuUti2 = cpuid.ListSensorGpuUTI[i].Value.ToString("0.0");
                    GpuClo2 = cpuid.ListSensorGpuCLO[i].Value.ToString("0.0");
                    GpuVol2 = cpuid.ListSensorGpuVOL[i].Value.ToString("0.0");

                }
                if (i == 2)
                {
                    GpuTem3 = cpuid.ListSensorGpuTEM[i].Value.ToString("0.0");
                    GpuUti3 = cpuid.ListSensorGpuUTI[i].Value.ToString("0.0");
                    GpuClo3 = cpuid.ListSensorGpuCLO[i].Value.ToString("0.0");
                    GpuVol3 = cpuid.ListSensorGpuVOL[i].Value.ToString("0.0");
                }
            }
            DriveTem = new List<string>();
            DriveUti = new List<string>();
            j = cpuid.ListSensorDriveTEM.Count;
            for (i = 0; i < j; i++)
            {
                DriveTem.Add(cpuid.ListSensorDriveTEM[i].Value.ToString("0.0"));
                // The same rule holds here: ListSensorDriveUTI must be at least as long as
                // ListSensorDriveTEM.
                DriveUti.Add(cpuid.ListSensorDriveUTI[i].Value.ToString("0.0"));
            }
            MemoryTem = new List<string>();
            j = cpuid.ListSensorMemoryTEM.Count;
            for (i = 0; i < j; i++)
            {
                MemoryTem.Add(cpuid.ListSensorMemoryTEM[i].Value.ToString("0.0"));
            }

            MbTem = cpuid.sENSORmbTEM.Value.ToString("0.0");
            MbUti = cpuid.sENSORmbUTI.Value.ToString("0.0");

            FanValue = new List<string>();
            j = cpuid.ListSensorFan.Count;
            for (i = 0; i < j; i++)
            {
                // Fan values use "0", whole numbers, e.g. 1234.6 becomes "1235".
                FanValue.Add(cpuid.ListSensorFan[i].Value.ToString("0"));
            }

            FanValuePWM = new List<string>();
            j = cpuid.ListSensorFanPWM.Count;
            for (i = 0; i < j; i++)
            {
                FanValuePWM.Add(cpuid.ListSensorFanPWM[i].Value.ToString("0"));
            }

            // While the reading list is still empty, each pass asks the UI thread to rebuild it;
            // the first such pass also seeds every layout's panels with default device names.
            if (InformationUi_List.Count == 0)
            {
                if (NoteInitBool)
                {
                    NoteInitBool = false;
                    // Defaults for all four sets: A the CPU, B and C the first GPU, D the
                    // motherboard; only InforName is set.
                    classDisplay.usrDataS1.usrDataA.InforName = CpuName;
                    classDisplay.usrDataS1.usrDataB.InforName = GpuName1;
                    classDisplay.usrDataS1.usrDataC.InforName = GpuName1;
                    classDisplay.usrDataS1.usrDataD.InforName = MbName;


                    classDisplay.usrDataS2.usrDataA.InforName = CpuName;
                    classDisplay.usrDataS2.usrDataB.InforName = GpuName1;
                    classDisplay.usrDataS2.usrDataC.InforName = GpuName1;
                    classDisplay.usrDataS2.usrDataD.InforName = MbName;


                    classDisplay.usrDataS3.usrDataA.InforName = CpuName;
                    classDisplay.usrDataS3.usrDataB.InforName = GpuName1;
                    classDisplay.usrDataS3.usrDataC.InforName = GpuName1;
                    classDisplay.usrDataS3.usrDataD.InforName = MbName;


                    classDisplay.usrDataS4.usrDataA.InforName = CpuName;
                    classDisplay.usrDataS4.usrDataB.InforName = GpuName1;
                    classDisplay.usrDataS4.usrDataC.InforName = GpuName1;
                    classDisplay.usrDataS4.usrDataD.InforName = MbName;

                    SetUserNote(0);
                }
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(UpdateUiWithLocalizedStrings));
            }

            // Layout 1 fills only the single panel, from usrDataA.
            if (DataTheme_No == 1)
            {
                string DisplayTitle = GetTitle(usrDataSs.usrDataA);
                string[] DisplayData = GetDisplayData(usrDataSs.usrDataA);
                Ra = usrDataSs.usrDataA.R;
                Ga = usrDataSs.usrDataA.G;
                Ba = usrDataSs.usrDataA.B;

                SetTextBlock(Data4_4TexTitle, DisplayTitle, Ra, Ga, Ba);
                SetTextBlock(Data4_4TexData, DisplayData[0], Ra, Ga, Ba);
                SetTextBlock(Data4_4TexDataUnit, DisplayData[1], Ra, Ga, Ba);

                DTitA = DisplayTitle;
                DDatA = DisplayData[0];
                DUitA = DisplayData[1];
            }
            // Any layout above 1 fills all four quarters, although UpdateInfoData_btn sends panel
            // B to no slot and panel D only from layout 3 up.
            if (DataTheme_No > 1)
            {
                string DisplayTitle1 = GetTitle(usrDataSs.usrDataA);
                string[] DisplayData1 = GetDisplayData(usrDataSs.usrDataA);
                Ra = usrDataSs.usrDataA.R;
                Ga = usrDataSs.usrDataA.G;
                Ba = usrDataSs.usrDataA.B;

                string DisplayTitle2 = GetTitle(usrDataSs.usrDataB);
                string[] DisplayData2 = GetDisplayData(usrDataSs.usrDataB);
                Rb = usrDataSs.usrDataB.R;
                Gb = usrDataSs.usrDataB.G;
                Bb = usrDataSs.usrDataB.B;

                string DisplayTitle3 = GetTitle(usrDataSs.usrDataC);
                string[] DisplayData3 = GetDisplayData(usrDataSs.usrDataC);
                Rc = usrDataSs.usrDataC.R;
                Gc = usrDataSs.usrDataC.G;
                Bc = usrDataSs.usrDataC.B;

                string DisplayTitle4 = GetTitle(usrDataSs.usrDataD);
                string[] DisplayData4 = GetDisplayData(usrDataSs.usrDataD);
                Rd = usrDataSs.usrDataD.R;
                Gd = usrDataSs.usrDataD.G;
                Bd = usrDataSs.usrDataD.B;

                // 更新 TextBlock
                SetTextBlock(Data1_4ATexTitle, DisplayTitle1, Ra, Ga, Ba);
                SetTextBlock(Data1_4ATexData, DisplayData1[0], Ra, Ga, Ba);
                SetTextBlock(Data1_4ATexDataUnit, DisplayData1[1], Ra, Ga, Ba);

                SetTextBlock(Data1_4BTexTitle, DisplayTitle2, Rb, Gb, Bb);
                SetTextBlock(Data1_4BTexData, DisplayData2[0], Rb, Gb, Bb);
                SetTextBlock(Data1_4BTexDataUnit, DisplayData2[1], Rb, Gb, Bb);

                SetTextBlock(Data1_4CTexTitle, DisplayTitle3, Rc, Gc, Bc);
                SetTextBlock(Data1_4CTexData, DisplayData3[0], Rc, Gc, Bc);
                SetTextBlock(Data1_4CTexDataUnit, DisplayData3[1], Rc, Gc, Bc);

                SetTextBlock(Data1_4DTexTitle, DisplayTitle4, Rd, Gd, Bd);
                SetTextBlock(Data1_4DTexData, DisplayData4[0], Rd, Gd, Bd);
                SetTextBlock(Data1_4DTexDataUnit, DisplayData4[1], Rd, Gd, Bd);

                DTitA = DisplayTitle1;
                DDatA = DisplayData1[0];
                DUitA = DisplayData1[1];

                DTitB = DisplayTitle2;
                DDatB = DisplayData2[0];
                DUitB = DisplayData2[1];

                DTitC = DisplayTitle3;
                DDatC = DisplayData3[0];
                DUitC = DisplayData3[1];

                DTitD = DisplayTitle4;
                DDatD = DisplayData4[0];
                DUitD = DisplayData4[1];

            }

            // Sending comes after the text blocks are set and reads the DTit, DDat and DUit fields
            // written just above.
            UpdateInfoData_btn();
        }

        /// <summary>
        /// The reading of the Infor entry that usrData names, as {value, unit}; two empty strings for
        /// None or before the first reading. A GPU or fan whose name is not found (new settings have
        /// none) gives the first one, as SetInforNo picks it.
        /// </summary>
        private string[] GetDisplayData(UsrData usrData)
        {
            // Sensor 32 gives "%" and any other sensor "°C"; fans replace the unit below.
            string value = "";
            string unit = usrData.InforSENSOR == 32 ? "%" : "°C";
            switch (usrData.InforDEVICE)
            {
                case 4:
                    // Device 4 reads the CPU pair and 400 the motherboard pair; a device code with
                    // no case leaves value empty, giving two empty strings.
                    value = usrData.InforSENSOR == 32 ? CpuUti : CpuTem;
                    break;
                case 20:
                    // Example: an InforName equal to GpuName2 gives index 1, so sensor 32 reads
                    // GpuUti2; a name not among the three gives -1, clamped to 0.
                    int gpu = Math.Max(0, Array.IndexOf(new[] { GpuName1, GpuName2, GpuName3 }, usrData.InforName));
                    value = usrData.InforSENSOR == 32 ? new[] { GpuUti1, GpuUti2, GpuUti3 }[gpu] : new[] { GpuTem1, GpuTem2, GpuTem3 }[gpu];
                    break;
                case 400:
                    value = usrData.InforSENSOR == 32 ? MbUti : MbTem;
                    break;
                case 1:
                case 2:
                    // Device 1 reads the fan speed lists with unit RPM, device 2 the PWM lists
                    // with unit %.
                    List<string> names = usrData.InforDEVICE == 1 ? FanName : FanNamePWM;
                    List<string> values = usrData.InforDEVICE == 1 ? FanValue : FanValuePWM;
                    int fan = Math.Max(0, names.IndexOf(usrData.InforName));
                    // Before the first value pass the value list can be shorter than the name
                    // list, which yields an empty value.
                    value = fan < values.Count ? values[fan] : "";
                    unit = usrData.InforDEVICE == 1 ? "RPM" : "%";
                    break;
            }
            // An empty or null value, such as a GPU field never filled, drops the unit too, so the
            // panel shows nothing.
            if (string.IsNullOrEmpty(value))
            {
                return new[] { "", "" };
            }
            return new[] { value, unit };
        }

        /// <summary>
        /// After each sensor pass: sends the panels of the layout (A; A and C; A, C and D) to the
        /// LCD's data slots 1, 3 and 4, and shows each reading beside its name in the list.
        /// </summary>
        private void UpdateInfoData_btn()
        {
            // Values of DataTheme_No below 1 still send slot 1, carrying the cleared fields.
            SendInfoSlot(1, DTitA, DDatA, DUitA, Ra, Ga, Ba);
            if (DataTheme_No > 1)
            {
                SendInfoSlot(3, DTitC, DDatC, DUitC, Rc, Gc, Bc);
            }
            if (DataTheme_No > 2)
            {
                SendInfoSlot(4, DTitD, DDatD, DUitD, Rd, Gd, Bd);
            }

            foreach (UIElement child in UniformGridCpuId_Data.Children)
            {
                // Tag 0 and tiles without an int Tag keep their caption; only entries from 1 on
                // get a reading appended.
                if (child is RadioButton radioButton && radioButton.Tag is int no && no > 0 && no < InformationUi_List.Count)
                {
                    Infor infor = InformationUi_List[no];
                    // A temporary UsrData lets this entry go through the same lookup the panels
                    // use.
                    string[] data = GetDisplayData(new UsrData { InforDEVICE = infor.Devices, InforSENSOR = infor.Sensors, InforName = infor.DriveName });
                    // Example: "CPU  45.3 °C"; with no reading the trailing spaces are trimmed,
                    // leaving the plain name.
                    radioButton.Content = (infor.UiName + "  " + data[0] + " " + data[1]).TrimEnd();
                }
            }
        }

        /// <summary>
        /// Sends one data slot, unless the LCD already shows the same.
        /// </summary>
        private void SendInfoSlot(int slot, string title, string value, string unit, byte r, byte g, byte b)
        {
            // The key joins all six parts with tabs, e.g. "CPU\t45.3\t°C\t255\t0\t0", so any
            // change of text or colour counts as new.
            string shown = string.Join("\t", title, value, unit, r, g, b);
            // The key is stored only when SendInfoData returns more than 0, so a send that returns
            // 0 or less is tried again next pass; strInfoSent must accept index 4.
            if (shown != strInfoSent[slot] && _messenger.SendInfoData(slot, title, value, unit, r, g, b) > 0)
            {
                strInfoSent[slot] = shown;
            }
        }

        private void ImgAddFile() { }

        /// <summary>
        /// Tag is the preset index, 0 to 8.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SetBkAPI(Convert.ToInt32(((System.Windows.Controls.Button)sender).Tag));
        }

        /// <summary>
        /// Preset button n applies the n-th background of the lists, pictures first, then clips.
        /// </summary>
        private void SetBkAPI(int n)
        {
            // ApiNo is recorded even when n picks no tile.
            ApiNo = n;
            // Pictures come first, then clips. Example: 3 pictures and 2 clips make n = 4 the
            // second clip, and n = 5 or more does nothing; a tile without Tag still takes a place
            // in the count but is refused.
            List<UIElement> tiles = UniformGrid_Img.Children.Cast<UIElement>().Concat(UniformGrid_Mp4.Children.Cast<UIElement>()).ToList();
            if (n < 0 || n >= tiles.Count || !(tiles[n] is RadioButton tile) || tile.Tag == null)
            {
                return;
            }
            // BkInt 1 marks a picture, 2 a clip.
            BkInt = UniformGrid_Img.Children.Contains(tile) ? 1 : 2;
            radioButtonNw = tile;
            // Button_Click_Apply gets null sender and arguments, so it must not rely on them;
            // radioButtonNw and BkInt carry the choice.
            Button_Click_Apply(null, null);
        }

        // Method to add MyLCDPlayData
        public void AddMyLCDPlayData(long processSN, string fileName)
        {
            // sendTime is in Unix milliseconds, the same clock ProcessLCDPlayCallback subtracts
            // from.
            var newData = new MyLCDPlayData
            {
                processSN = processSN,
                fileName = fileName,
                sendTime = DateTimeOffset.Now.ToUnixTimeMilliseconds() // Convert to Unix timestamp in milliseconds
            };
            MyLCDPlayDataList.Add(newData);

            // Output the added data to the console
            Console.WriteLine($"ZEUS CAST: Added: ProcessSN={newData.processSN}, FileName={newData.fileName}, SendTime={newData.sendTime}");
        }

        // Method to process a command using cmdSN
        public void ProcessLCDPlayCallback(long cmdSN)
        {
            // Calculate current Unix timestamp in milliseconds
            long currentTimestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            // Find the corresponding MyLCDPlayData based on cmdSN
            var item = MyLCDPlayDataList.FirstOrDefault(data => data.processSN == cmdSN);
            // The entry is handled only when the found item has a nonzero processSN; the clean-up
            // below runs only in that case too.
            if(item.processSN != 0)
            {
                // Calculate the elapsed time
                long elapsedTime = currentTimestamp - item.sendTime;
                Console.WriteLine($"ZEUS CAST: Elapsed Time for ProcessSN={item.processSN}: {elapsedTime} milliseconds");

                // Perform actions based on the processed data (if needed)
                PerformActions(item);

                // Remove the processed item from the list
                MyLCDPlayDataList.Remove(item);

                // Remove items older than 1 minute
                foreach (var data in MyLCDPlayDataList.Where(data => (currentTimestamp - data.sendTime) > 60000).ToList())
                {
                    Console.WriteLine($"ZEUS CAST: Removing outdated data: ProcessSN={data.processSN}, FileName={data.fileName}, SendTime={data.sendTime}");
                }

                // Entries older than 60,000 ms, one minute, are dropped whether or not they
                // matched; the loop above only logs them, using the same timestamp so both agree.
                MyLCDPlayDataList.RemoveAll(data => (currentTimestamp - data.sendTime) > 60000);
            }
        }

        /// <summary>
        /// Shows the confirmed file in the preview, sized to the LCD's width and height, then
        /// resets the clock of this model's LCD window.
        /// </summary>
        private void PerformActions(MyLCDPlayData data)
        {
            string filePath = data.fileName;
            int width = nLCDDisplayWidth;
            int height = nLCDDisplayHeight;

            Console.WriteLine("ZEUS CAST: Processing "+ data.fileName);

            // Lower-casing lets ".JPG" count as a picture; the list below matches
            // PictureExtensions.
            string extension = System.IO.Path.GetExtension(data.fileName).ToLower();

            // 如果是圖片格式
            if (extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".bmp")
            {
                byte[] resizedData = null;
                // nCropMethod 0 calls ResizeImage with a black colour argument; any other value
                // calls ResizeAndCropImage.
                if (nCropMethod == 0)
                {
                    resizedData = GallaRo.SyraRexMedia.ResizeImage(filePath, width, height, false, System.Drawing.Color.Black);
                }
                else
                {
                    resizedData = GallaRo.SyraRexMedia.ResizeAndCropImage(filePath, width, height, false);
                }
                // The clip is stopped and cleared first so only the picture stays.
                backgroundMediaViewer.Stop(); // 停止MediaElement
                backgroundMediaViewer.Source = null; // 清除Source
                backgroundImage.Source = GallaRo.SyraRexMedia.GetImageFromByteArray(resizedData); // 使用backgroundImage顯示圖片
            }
            else 
            {
                // 如果不是圖片格式，則假設為影片格式
                Uri videoUri = new Uri(filePath); // 使用Uri處理路徑
                // clearImagePath goes into the picture layer, which draws above the clip in the
                // preview.
                string staticImagePath = clearImagePath; // 靜態圖片
                backgroundImage.Source = new BitmapImage(new Uri(staticImagePath, UriKind.RelativeOrAbsolute)); // 使用Uri加載靜態圖片
                // videoUri was built from filePath, which must be absolute, since the Uri
                // constructor throws UriFormatException on a relative path.
                backgroundMediaViewer.Source = videoUri; // 使用Uri處理影片路徑
                // Removing before adding keeps exactly one subscription, the one
                // InitializeComponent made included, so the clip restarts once per end.
                backgroundMediaViewer.MediaEnded -= backgroundMediaViewer_MediaEnded;
                backgroundMediaViewer.MediaEnded += backgroundMediaViewer_MediaEnded; // 添加事件處理程序
                backgroundMediaViewer.Play(); // 播放影片
            }

            // The LCD window of this model (screenSize) gets its clock position reset.
            if (screenSize == 2 && boreasLCDMain != null)
            {
                // The tests run in order: screenSize 2 with a null boreasLCDMain falls to the next
                // test, where 2 is not 3, so chioneLCDMain gets the reset; screenSize 3 reaches
                // only auraLCDMain.
                boreasLCDMain.ResetClockPosition(255);
            }else if (screenSize != 3 && chioneLCDMain != null)
            {
                chioneLCDMain.ResetClockPosition(255);
            }
            else if (auraLCDMain != null)
            {
                auraLCDMain.ResetClockPosition(255);
            }
        }


        /// <summary>
        /// Marks the background tiles against path s: a matching tile gets SetTileLock state 2 and
        /// every other tagged tile state 1, while tiles without Tag are left alone. Matching
        /// ignores case and, in the first test, spaces at either end; s must not be null, since it
        /// is trimmed.
        /// </summary>
        public void BkListIsChecked(string s)
        {
            // The last marked tile is set back first, even if it is no longer in either grid.
            if (radioButtonOd != null)
            {
                SetTileLock(radioButtonOd, 1);
            }

            foreach (var child in UniformGrid_Img.Children)
            {
                if (child is RadioButton radioButton)
                {
                    if (radioButton.Tag != null)
                    {
                        if (radioButton.Tag.ToString().Trim().Equals(s.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            Console.WriteLine(string.Format("UniformGrid_Img {0} same as(1)", radioButton.Tag)); SetTileLock(radioButton, 2);
                        }
                        else if (radioButton.Tag.ToString().Equals(s, StringComparison.OrdinalIgnoreCase))
                        {
                            Console.WriteLine(string.Format("UniformGrid_Img {0} same as(2)", radioButton.Tag)); SetTileLock(radioButton, 2);
                        }
                        else
                        {
                            SetTileLock(radioButton, 1);
                        }
                    }
                }
            }

            // Clip tiles follow the same rule, and a path can match in both grids.
            foreach (var child in UniformGrid_Mp4.Children)
            {
                if (child is RadioButton radioButton)
                {
                    Console.WriteLine(radioButton.Tag);

                    if (radioButton.Tag != null)
                    {
                        Console.WriteLine(string.Format("UniformGrid_Mp4 {0}", radioButton.Tag));

                        if (radioButton.Tag.ToString().Trim().Equals(s.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            SetTileLock(radioButton, 2);
                        }
                        else
                        {
                            SetTileLock(radioButton, 1);
                        }
                    }
                }
                
            }


        }





        /// <summary>
        /// IsPicture uses PictureExtensions; VideoExtensions only filters the clip listing, so a
        /// .gif is listed as a clip.
        /// </summary>
        private static readonly string[] PictureExtensions = { ".jpg", ".jpeg", ".png", ".bmp" };
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".avi", ".gif" };

        /// <summary>
        /// The extensions that PerformActions shows as a picture; any other file plays as a clip.
        /// </summary>
        private static bool IsPicture(string file)
        {
            // GetExtension includes the dot and is lower-cased, so "a.PNG" counts; a file without
            // extension does not.
            return PictureExtensions.Contains(System.IO.Path.GetExtension(file).ToLower());
        }

        /// <summary>
        /// Lists the pictures of the model's image\ folder as tiles; their thumbnails are made in the
        /// background and kept in imageCache.
        /// </summary>
        private void FindPage_Img()
        {
            // Directory.GetFiles throws if the folder does not exist; files are sorted by full
            // path, and clearing the grid also removes the untagged tile.
            imageFiles = Directory.GetFiles(UsrPath + "image\\").Where(IsPicture).OrderBy(f => f).ToArray();
            UniformGrid_Img.Children.Clear();
            foreach (string file in imageFiles)
            {
                Image image = new Image();
                BkUi(UniformGrid_Img, image, 1, file);
                // GetOrAdd creates an empty entry for a new path, which later listings reuse;
                // until IsDataLoaded is set the tile has no picture.
                ImageData imageData = imageCache.GetOrAdd(file, f => new ImageData());
                if (imageData.IsDataLoaded)
                {
                    image.Source = imageData.Thumbnail;
                }
                else
                {
                    // The task is discarded, so the listing does not wait for thumbnails.
                    _ = CreateNewLCDThumbnail(file);
                }
            }
            // Locks the applied background's tile, whose delete BkUi left on.
            BkListIsChecked(UsrBackPath);
        }

        /// <summary>
        /// Lists the clips of the model's video\ folder as tiles; their data is kept in the LCD
        /// main's _LcdUIVideoCache.
        /// </summary>
        private void FindPage_Mp4()
        {
            // Only files with a VideoExtensions extension are listed, sorted by full path.
            mp4Files = Directory.GetFiles(UsrPath + "video\\").Where(f => VideoExtensions.Contains(System.IO.Path.GetExtension(f).ToLower())).OrderBy(f => f).ToArray();
            UniformGrid_Mp4.Children.Clear();
            IDictionary<string, VideoData> cache = VideoCache();
            foreach (string file in mp4Files)
            {
                Image image = new Image();
                BkUi(UniformGrid_Mp4, image, 2, file);
                // The entry is in the cache before loading starts, so LoadVideosFile fills the
                // same object the cache holds.
                if (!cache.TryGetValue(file, out VideoData videoData))
                {
                    videoData = new VideoData();
                    cache[file] = videoData;
                }
                if (videoData.IsDataLoaded)
                {
                    image.Source = videoData.Thumbnail;
                }
                else
                {
                    // 100 caps the longer side of the thumbnail at 100 pixels.
                    LoadVideosFile(file, videoData, 100);
                }
            }
            BkListIsChecked(UsrBackPath);
        }

        /// <summary>
        /// screenSize 2 uses boreasLCDMain's cache, 3 auraLCDMain's and any other value
        /// chioneLCDMain's; the chosen window must exist.
        /// </summary>
        private IDictionary<string, VideoData> VideoCache()
        {
            if (screenSize == 2)
            {
                return boreasLCDMain._LcdUIVideoCache;
            }
            if (screenSize == 3)
            {
                return auraLCDMain._LcdUIVideoCache;
            }
            return chioneLCDMain._LcdUIVideoCache;
        }

        /// <summary>
        /// Reads a clip's frame size and length, and its frame at one second (the first frame of a
        /// shorter clip) as a thumbnail of at most maxDimension a side, then shows it on the clip's
        /// tile. The player loads on its own; this returns at once.
        /// </summary>
        private void LoadVideosFile(string filePath, VideoData videoCacheItem, int maxDimension)
        {
            // Muted, with scrubbing on so that a seek while paused decodes the frame at the new
            // position.
            MediaPlayer player = new MediaPlayer { IsMuted = true, ScrubbingEnabled = true };
            player.MediaOpened += delegate
            {
                // Sizes are clamped to 1 so the scale ratio below never divides by zero.
                int width = Math.Max(1, player.NaturalVideoWidth);
                int height = Math.Max(1, player.NaturalVideoHeight);
                videoCacheItem.Dimensions = (width, height);
                videoCacheItem.Duration = player.NaturalDuration.HasTimeSpan ? player.NaturalDuration.TimeSpan : TimeSpan.Zero;
                player.Pause();
                // Example: a 10-second clip is seeked to 1 s; a 0.8-second clip, or one with no
                // known length, stays at 0.
                player.Position = videoCacheItem.Duration > TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : TimeSpan.Zero;

                // The frame is drawn once the player has decoded it after the seek.
                System.Windows.Threading.DispatcherTimer wait = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                wait.Tick += delegate
                {
                    wait.Stop();
                    // Example: 1920 by 1080 with maxDimension 100 gives a ratio of min(0.0521,
                    // 0.0926) = 0.0521, so 100 by 56 after truncation.
                    double scaleRatio = Math.Min((double)maxDimension / width, (double)maxDimension / height);
                    int w = Math.Max(1, (int)(width * scaleRatio));
                    int h = Math.Max(1, (int)(height * scaleRatio));
                    DrawingVisual visual = new DrawingVisual();
                    using (DrawingContext dc = visual.RenderOpen())
                    {
                        dc.DrawVideo(player, new Rect(0, 0, w, h));
                    }
                    RenderTargetBitmap frame = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
                    frame.Render(visual);
                    // Freezing makes the bitmap unchangeable, so it can stay in the cache after
                    // the player is closed.
                    frame.Freeze();
                    player.Close();

                    videoCacheItem.Thumbnail = frame;
                    videoCacheItem.IsDataLoaded = true;
                    // The tile is looked up again by its Tag path because the listing may have
                    // been rebuilt during the wait; if none matches, only the cache is updated.
                    RadioButton radioButton = UniformGrid_Mp4.Children.OfType<RadioButton>().FirstOrDefault(rb => rb.Tag as string == filePath);
                    if (radioButton != null && radioButton.Content is Grid grid)
                    {
                        Image image = grid.Children.OfType<Image>().FirstOrDefault();
                        if (image != null)
                        {
                            image.Source = frame;
                        }
                        // "mm\:ss" shows only the minutes and seconds parts, e.g. 75 seconds as
                        // 01:15; hours are not shown.
                        radioButton.ToolTip = string.Format("Filename: {0}\nDimensions: {1}x{2}\nLength: {3:mm\\:ss}", System.IO.Path.GetFileName(filePath), width, height, videoCacheItem.Duration);
                    }
                };
                wait.Start();
            };
            player.MediaFailed += delegate (object sender, ExceptionEventArgs e)
            {
                Console.WriteLine("DataTheme:LoadVideosFile(" + filePath + ") :Failed to load video: " + e.ErrorException.Message);
                // Only the failure is logged; the cache entry stays unloaded, so the next listing
                // tries the file again.
                player.Close();
            };
            // Open returns at once; the handlers above run when the file opens or fails.
            player.Open(new Uri(filePath));
        }


        /// <summary>
        /// Marks the tiles against one fixed file path through BkListIsChecked; only tiles whose
        /// Tag equals that path get state 2.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            string filePath = @"H:\visual studio c#\2024\ZEUS_CAST(240819)\ZEUS CAST\ZEUS CAST\bin\Debug\ChioneLCD\image\Default_wallpaper01.jpg";
            BkListIsChecked(filePath);
        }
    }
}
