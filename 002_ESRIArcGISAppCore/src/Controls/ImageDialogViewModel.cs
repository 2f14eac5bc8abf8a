using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Controls
{
    internal class ImageDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Starts with the scheme prefix so the user only types the rest of the image address.
        /// </summary>
        private string _url = "http://";
        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value, "Url"); }
        }
    }
}
