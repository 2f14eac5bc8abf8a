using System;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal static class ExceptionHandlerDialog
    {
        // Tells the user of an error: its message and those of its inner exceptions.
        public static void ShowException(Exception exception, string caption)
        {
            var message = exception.Message;
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
                message += Environment.NewLine + inner.Message;
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
