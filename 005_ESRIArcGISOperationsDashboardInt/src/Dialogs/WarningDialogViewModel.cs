/*
 * Builds one HTML string describing a list of warnings for the dialog to show. The constructor
 * walks the warnings in order and writes one paragraph for each: the warning's image inlined as
 * base64 PNG, a non-breaking space and its caption, then a link when a URL is set. GetBase64Image
 * loads each image URI through a SecureImage and re-encodes its displayed bitmap as PNG bytes. The
 * result is stored once in Details.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    internal class WarningDialogViewModel : DialogViewModel
    {
        public WarningDialogViewModel(IList<WarningItemViewModel> warnings)
        {
            var stringBuilder = new StringBuilder();
            foreach (var warning in warnings)
            {
                stringBuilder.Append("<p>");

                var base64ImageString = GetBase64Image(warning.ImageUri);
                stringBuilder.AppendFormat("<img src='data:image/png;base64,{0}'/>", base64ImageString);
                stringBuilder.Append("&nbsp;" + warning.Caption);

                if (!String.IsNullOrEmpty(warning.Url))
                {
                    // The URL serves as both the link target and its visible text.
                    stringBuilder.AppendFormat("<br><a href=\"{0}\">{1}</a>", warning.Url, warning.Url);
                }
                stringBuilder.Append("</p>");
            }
            Details = stringBuilder.ToString();
        }

        public string Details { get; private set; }

        private string GetBase64Image(Uri uri)
        {
            var secureImage = new SecureImage() { Source = uri };

            using (var memStream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(secureImage.DisplayImage as BitmapSource));
                encoder.Save(memStream);
                var imageBytes = memStream.ToArray();
                return Convert.ToBase64String(imageBytes);
            }
        }

    }
}
