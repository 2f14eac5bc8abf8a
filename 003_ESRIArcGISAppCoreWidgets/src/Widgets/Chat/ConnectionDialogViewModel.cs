/*
 * Dialog view model holding one bindable value, the port, kept as text and raising change
 * notification when set.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class ConnectionDialogViewModel : ESRI.ArcGIS.AppCore.Infrastructure.Framework.DialogViewModel
    {
        public ConnectionDialogViewModel()
        {
        }

        private string _port;
        public string Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value, () => Port); }
        }
    }
}
