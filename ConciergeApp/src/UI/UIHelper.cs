using System;
using System.Windows.Media.Imaging;

namespace ConciergeApp.UI
{
    /// <summary>
    /// 画面部品の共通処理
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// パスまたはpack URIの画像を読み込む。読み込みは即時に行い、ファイルを開いたままにしない。
        /// </summary>
        public static BitmapImage getBitmapImage(string path)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
            // OnLoad reads the whole image at EndInit, so the file is not kept open. Freeze lets
            // other threads use the image.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
