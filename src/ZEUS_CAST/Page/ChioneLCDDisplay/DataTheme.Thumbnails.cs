/*
 * Loads thumbnails for file paths already in the cache: the data is loaded off the UI thread, then
 * the matching radio button in the image grid gets the thumbnail and a tooltip, with a semaphore
 * limiting concurrent loads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics.Eventing.Reader;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    public partial class DataTheme : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Keyed by file path, the same string each radio button holds as its Tag.
        /// </summary>
        private readonly ConcurrentDictionary<string, ImageData> imageCache = new ConcurrentDictionary<string, ImageData>();
        /// <summary>
        /// Up to 14 loads run at once; other callers wait asynchronously.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(14);

        private async Task CreateNewLCDThumbnail(string file)
        {
            await this.semaphore.WaitAsync();
            try
            {
                ImageData imageData;
                // Does nothing if the path has no entry or is already loaded, so the entry must be
                // cached before this is called.
                if (this.imageCache.TryGetValue(file, out imageData) && !imageData.IsDataLoaded)
                {
                    // 백그라운드에서 로드
                    await Task.Run(() => this.LoadImageFile(file, imageData, 80));

                    // UI 스레드에서 Thumbnail 업데이트
                    await this.Dispatcher.InvokeAsync(() =>
                    {
                        // If no button's Tag equals the path, the loaded thumbnail is not shown.
                        var existingItem = this.UniformGrid_Img.Children.OfType<System.Windows.Controls.RadioButton>()
                                           .FirstOrDefault(rb => rb.Tag as string == file);
                        if (existingItem != null)
                        {
                            var grid = existingItem.Content as Grid;
                            if (grid != null && grid.Children.Count > 0)
                            {
                                var image = grid.Children.OfType<System.Windows.Controls.Image>().FirstOrDefault();
                                if (image != null)
                                {
                                    image.Source = imageData.Thumbnail;
                                }
                            }
                            // Set even when no Image is found in the Grid.
                            existingItem.ToolTip = string.Format("Filename: {0}\nDimensions: {1}x{2}", System.IO.Path.GetFileName(file), imageData.Dimensions.Item1, imageData.Dimensions.Item2);
                        }
                    });
                }
            }
            finally
            {
                // In finally, so an exception while loading or updating still frees the slot.
                this.semaphore.Release();
            }
        }
    }
}
