using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    /// <summary>
    /// Edits how often the view refreshes its data; the view changes only on Ok.
    /// </summary>
    internal class RefreshSettingsDialogViewModel : DialogViewModel
    {
        private readonly OperationViewModel _operation;
        private int _interval;

        public RefreshSettingsDialogViewModel(OperationViewModel operation)
        {
            _operation = operation;
            Interval = operation.Interval;
            IntervalType = operation.IntervalType;
        }

        /// <summary>
        /// Seconds between refreshes.
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set
            {
                // OK is enabled only for a positive interval.
                if (SetProperty(ref _interval, value))
                    NotifyPropertyChanged(() => CanOk);
            }
        }

        public IntervalType IntervalType { get; set; }

        public override bool CanOk
        {
            get { return Interval > 0; }
        }

        public override void Ok()
        {
            if (_operation.Interval != Interval || _operation.IntervalType != IntervalType)
            {
                _operation.Interval = Interval;
                _operation.IntervalType = IntervalType;
                _operation.Modified = true;
            }
            base.Ok();
        }
    }
}
