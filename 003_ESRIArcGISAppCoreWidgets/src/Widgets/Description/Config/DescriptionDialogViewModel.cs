/*
 * Holds editable copies of a description widget's caption and description for its configuration
 * dialog. The widget itself changes only when the caller copies the values back after the dialog
 * closes. ShowHelp opens a help page whose base address comes from the helpUrl app setting.
 */
using System.Diagnostics;
using System.Configuration;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Description.Config
{
    internal class DescriptionDialogViewModel : DialogViewModel
    {
        private string _caption;
        private string _description;

        public DescriptionDialogViewModel(DescriptionWidget descriptionWidget)
        {
            this.Caption = descriptionWidget.Caption;
            this.Description = descriptionWidget.Description;
        }

        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value, "Caption"); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        public void ShowHelp()
        {
            // A missing helpUrl setting concatenates as an empty string, leaving only the relative
            // page path.
            Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["helpUrl"] + "windows-desktop/author/description-widget.htm"));
        }
    }
}
