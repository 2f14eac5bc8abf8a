using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    // Shows a view model's view as a modal dialog. The owner is a window, or a view model whose
    // view is in an open window; the active window otherwise.
    public static class DialogManager
    {
        public static bool? ShowDialog(object viewModel, object owner = null)
        {
            var view = ViewLocator.LocateAndBind(viewModel);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            var ownerWindow = FindWindow(owner);
            if (ownerWindow != null && ownerWindow != window)
            {
                window.Owner = ownerWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            var dialogViewModel = viewModel as DialogViewModel;
            PropertyChangedEventHandler closer = (s, e) =>
            {
                if (e.PropertyName == "DialogResult" && dialogViewModel.DialogResult != null && window.IsVisible)
                    window.DialogResult = dialogViewModel.DialogResult;
            };
            if (dialogViewModel != null)
                dialogViewModel.PropertyChanged += closer;
            try
            {
                var result = window.ShowDialog();
                return dialogViewModel != null && dialogViewModel.DialogResult != null ? dialogViewModel.DialogResult : result;
            }
            finally
            {
                if (dialogViewModel != null)
                    dialogViewModel.PropertyChanged -= closer;
            }
        }

        public static MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            var owner = FindWindow(null);
            return owner == null
                ? MessageBox.Show(message, caption, button, image)
                : MessageBox.Show(owner, message, caption, button, image);
        }

        public static bool? ShowFileDialog(FileDialog dialog, object owner)
        {
            var window = FindWindow(owner);
            return window == null ? dialog.ShowDialog() : dialog.ShowDialog(window);
        }

        private static Window FindWindow(object owner)
        {
            var window = owner as Window;
            if (window != null || Application.Current == null)
                return window;
            var windows = Application.Current.Windows.OfType<Window>().ToList();
            return (owner == null ? null : windows.FirstOrDefault(w => w.DataContext == owner))
                ?? windows.FirstOrDefault(w => w.IsActive)
                ?? Application.Current.MainWindow;
        }
    }
}
