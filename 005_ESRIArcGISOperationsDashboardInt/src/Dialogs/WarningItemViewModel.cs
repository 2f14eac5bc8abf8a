/*
 * Holds one warning's caption, link and image for the warning dialog, and opens the link by
 * handing the URL to the operating system's default handler.
 */
using System;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using System.Diagnostics;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    internal class WarningItemViewModel : ViewModel
    {
        public string Caption { get; set; }
        
        public string Url { get; set; }

        public Uri ImageUri { get; set; }

        public void OpenLink()
        {
            var startInfo = new ProcessStartInfo(Url);
            Process.Start(startInfo);
        }
    }
}
