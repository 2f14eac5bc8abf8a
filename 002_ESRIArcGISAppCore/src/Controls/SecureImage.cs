/*
 * Setting Source immediately downloads and decodes the image on the calling thread and replaces
 * DisplayImage. Setting it to null clears the image.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Controls
{
    // An image at a portal address, fetched with the signed-in user's token.
    public class SecureImage
    {
        private Uri _source;

        public Uri Source
        {
            get { return _source; }
            set
            {
                _source = value;
                DisplayImage = value == null ? null : Load(value);
            }
        }

        public ImageSource DisplayImage { get; private set; }

        // A relative address is a resource of a loaded assembly ("/Assembly;component/...").
        private static ImageSource Load(Uri uri)
        {
            if (!uri.IsAbsoluteUri)
                return new BitmapImage(new Uri("pack://application:,,," + uri.OriginalString));
            var token = Portal.CurrentToken;
            if (!uri.IsFile && !string.IsNullOrEmpty(token))
                uri = new Uri(uri + (string.IsNullOrEmpty(uri.Query) ? "?" : "&") + "token=" + Uri.EscapeDataString(token));
            using (var client = new WebClient())
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image no longer depends on
                // it afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(client.DownloadData(uri));
                image.EndInit();
                return image;
            }
        }
    }
}
