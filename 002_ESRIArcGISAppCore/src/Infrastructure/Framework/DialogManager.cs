/*
 * Shows views, message boxes and file dialogs modally, with the owner chosen by FindWindow in each
 * case. ShowDialog binds the view through ViewLocator and wraps it in a window when it isn't one.
 * It then wires the named buttons and closes the window once the view model's DialogResult turns
 * non-null; the view model's result wins over the window's. The message box moves to the
 * dispatcher the same way ShowDialog does, but the file dialog does not.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    // Shows a view model's view as a modal dialog. The owner is a window, or a view model whose
    // view is in an open window; the active window otherwise. The view's OKButton runs Ok (enabled
    // by CanOk), its CancelButton closes with false. A call from another thread is shown through
    // the application's dispatcher.
    public static class DialogManager
    {
        public static bool? ShowDialog(object viewModel, object owner = null)
        {
            // Invoke blocks the calling thread until the dialog has closed on the UI thread, so
            // the caller still gets the result.
            if (!OnUiThread())
                return Application.Current.Dispatcher.Invoke(() => ShowDialog(viewModel, owner));
            var view = ViewLocator.LocateAndBind(viewModel);
            // A view that is a Window is shown itself; any other view becomes the content of a new
            // window sized to fit it.
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            JoinButtons(view, window, viewModel as DialogViewModel);
            var ownerWindow = FindWindow(owner);
            // A window can't be its own owner, so that case keeps the default owner and placement.
            if (ownerWindow != null && ownerWindow != window)
            {
                window.Owner = ownerWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            var dialogViewModel = viewModel as DialogViewModel;
            // Setting window.DialogResult closes a modal window; the IsVisible check keeps it from
            // being set on a window that is no longer showing.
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
                // Example: Ok sets DialogResult to true, closer copies it to the window, and true
                // is returned. A window closed from its title bar gives false from ShowDialog,
                // unless the view model already holds a result.
                return dialogViewModel != null && dialogViewModel.DialogResult != null ? dialogViewModel.DialogResult : result;
            }
            finally
            {
                // Unhooking in finally runs even if ShowDialog throws, so the view model keeps no
                // handler tied to this window afterwards.
                if (dialogViewModel != null)
                    dialogViewModel.PropertyChanged -= closer;
            }
        }

        public static MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            if (!OnUiThread())
                return Application.Current.Dispatcher.Invoke(() => ShowMessageBox(message, caption, button, image));
            // With no owner given, this is the active window or else the main window.
            var owner = FindWindow(null);
            return owner == null
                ? MessageBox.Show(message, caption, button, image)
                : MessageBox.Show(owner, message, caption, button, image);
        }

        /// <summary>
        /// When FindWindow finds nothing, for instance with no application, the dialog is shown
        /// without an owner.
        /// </summary>
        public static bool? ShowFileDialog(FileDialog dialog, object owner)
        {
            var window = FindWindow(owner);
            return window == null ? dialog.ShowDialog() : dialog.ShowDialog(window);
        }

        private static bool OnUiThread()
        {
            // With no application there is no dispatcher to move to, so any thread counts as the
            // UI thread.
            return Application.Current == null || Application.Current.Dispatcher.CheckAccess();
        }

        /// <summary>
        /// Buttons are found by name in the view's name scope, and a view without them is left
        /// alone. With a DialogViewModel, the window closes through the closer in ShowDialog;
        /// without one, the buttons set DialogResult directly.
        /// </summary>
        private static void JoinButtons(FrameworkElement view, Window window, DialogViewModel dialogViewModel)
        {
            var ok = view.FindName("OKButton") as Button;
            if (ok != null)
            {
                if (dialogViewModel != null)
                    ok.SetBinding(UIElement.IsEnabledProperty, new Binding("CanOk") { Source = dialogViewModel });
                ok.Click += (s, e) =>
                {
                    if (dialogViewModel != null)
                        dialogViewModel.Ok();
                    else
                        window.DialogResult = true;
                };
            }
            var cancel = view.FindName("CancelButton") as Button;
            if (cancel != null)
                cancel.Click += (s, e) =>
                {
                    if (dialogViewModel != null)
                        dialogViewModel.Cancel();
                    else
                        window.DialogResult = false;
                };
        }

        // Also the owner window the add-in adapters hand to an add-in's Configure.
        public static Window FindWindow(object owner)
        {
            var window = owner as Window;
            // A Window is used as it is; with no application there are no windows to search, so
            // any other owner gives null.
            if (window != null || Application.Current == null)
                return window;
            var windows = Application.Current.Windows.OfType<Window>().ToList();
            // The order is the window whose DataContext is the owner, then the active window, then
            // the main window, which may itself be null.
            return (owner == null ? null : windows.FirstOrDefault(w => w.DataContext == owner))
                ?? windows.FirstOrDefault(w => w.IsActive)
                ?? Application.Current.MainWindow;
        }
    }
}
