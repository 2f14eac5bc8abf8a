/*
 * Base for dialog view models: DialogResult stays null until Ok sets it to true or Cancel sets it
 * to false, and CanOk is always true unless a subclass overrides it.
 */
namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    abstract class DialogViewModel : ViewModel
    {
        bool? _dialogResult;
        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                SetProperty(ref _dialogResult, value);
            }
        }

        public virtual void Cancel()
        {
            DialogResult = false;
        }

        public virtual bool CanOk
        {
            get { return true; }
        }

        public virtual void Ok()
        {
            DialogResult = true;
        }
    }
}
