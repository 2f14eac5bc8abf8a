/*
 * Code-behind for a dialog window that shows a web page. It exposes Url, DisplayText and
 * AllowDebug as dependency properties that its own markup binds to, and sizes itself to 80% of the
 * screen work area. It also re-raises its web control's ready event as OnReady for the code that
 * opened it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Controls;

namespace ESRI.ArcGIS.AppCore.Dialogs
{
    internal partial class WebBrowserDialogView
    {
        public event EventHandler OnReady;

        #region Constructor

        public WebBrowserDialogView()
        {
            // Set before InitializeComponent so the markup's bindings resolve against this view's
            // own properties from the start.
            DataContext = this;
            InitializeComponent();

            // For a 1920 by 1040 work area this gives 1536 by 832.
            Width = SystemParameters.WorkArea.Width * .8;
            Height = SystemParameters.WorkArea.Height * .8;
        }

        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(WebBrowserDialogView), new PropertyMetadata(null));

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register("DisplayText", typeof(string), typeof(WebBrowserDialogView), new PropertyMetadata(null));

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public static readonly DependencyProperty AllowDebugProperty =
            DependencyProperty.Register("AllowDebug", typeof(bool), typeof(WebBrowserDialogView), new PropertyMetadata(false));

        public bool AllowDebug
        {
            get { return (bool)GetValue(AllowDebugProperty); }
            set { SetValue(AllowDebugProperty, value); }
        }

        #endregion

        private void webControl_OnReady(object sender, EventArgs e)
        {
            // Copying the delegate first keeps a handler removed between the null test and the
            // call from causing a null reference.
            var handler = OnReady;
            if (handler != null) 
                handler(this, EventArgs.Empty);
        }
    }
}
