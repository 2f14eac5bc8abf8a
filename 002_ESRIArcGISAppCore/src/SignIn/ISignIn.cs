using System.ComponentModel;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.SignIn
{
    // One way of signing in, shown by the sign-in dialog.
    public interface ISignIn : INotifyPropertyChanged
    {
        bool IsBusy { get; }
        Task<bool> SignIn();
    }
}
