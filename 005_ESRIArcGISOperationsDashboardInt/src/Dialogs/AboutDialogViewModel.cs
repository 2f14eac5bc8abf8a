/*
 * Shows an about dialog. It reports the product version of the running assembly and of the
 * assembly that defines ESRI.ArcGIS.Client.Map, and it can open a fixed web address.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using System;
using System.Dynamic;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    class AboutDialogViewModel : DialogViewModel
    {
        public static void ShowAboutDialog(object owner)
        {
            var dlgModel = new AboutDialogViewModel();
            DialogManager.ShowDialog(dlgModel, owner);
        }

        public AboutDialogViewModel()
        {
            var exeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // ProductVersion is read from the version resource of the file at the assembly's
            // Location.
            Version = System.Diagnostics.FileVersionInfo.GetVersionInfo(exeAssembly.Location).ProductVersion;

            var mapAssembly = typeof(ESRI.ArcGIS.Client.Map).Assembly;
            RuntimeVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(mapAssembly.Location).ProductVersion;
        }

        public string Version
        { 
            get;
            set;
        }

        public string RuntimeVersion
        {
            get;
            set;
        }

        public void VisitEsriDotCom()
        {
            // Uses Process.Start to have the operating system open the fixed address.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.mapvendor.example"));
        }
    }
}
