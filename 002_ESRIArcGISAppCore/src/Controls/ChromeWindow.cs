/*
 * Window base that exposes its caption-button actions as bindable commands, so a templated chrome
 * can show the system menu, minimize, maximize or restore, and close through ICommand bindings.
 * Each command is created on the first read of its property and reused afterwards. Each one
 * forwards to a SystemCommands call or to Close on this same window. IsHidden is a dependency
 * property whose change callback calls Hide or Show, so a binding can control visibility without
 * closing the window.
 */
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class ChromeWindow : Window
    {
        #region Constructors

        //Empty constructor
        public ChromeWindow()
        { }

        #endregion

        #region Commands

        /// <summary>
        /// Stays null until ShowSystemMenuCommand is first read; the getter then creates it once
        /// and returns that same instance on every later read.
        /// </summary>
        private DelegateCommand _showSystemMenuCommand;
        /// <summary>
        /// This will show the system menu command.
        /// </summary>
        public ICommand ShowSystemMenuCommand
        {
            get
            {
                if (_showSystemMenuCommand == null)
                {
                    _showSystemMenuCommand = new DelegateCommand
                    (new System.Action<object>(ShowSystemMenu));
                }
                return _showSystemMenuCommand;
            }
        }

        /// <summary>
        /// Places the menu relative to the window. When the window is not maximized, it opens 5 to
        /// the right of Left and 35 below Top, so a window at (100, 200) opens it at (105, 235).
        /// When the window is maximized, Left and Top are ignored and the point is fixed at (0,
        /// 30).
        /// </summary>
        private void ShowSystemMenu(object obj)
        {
            if (WindowState != WindowState.Maximized)
            {    //  this happens when we use WindowsStyle=None.... no icon at top/left
                SystemCommands.ShowSystemMenu(this, new Point(Left + 5, Top + 35));
            }
            else
            {
                SystemCommands.ShowSystemMenu(this, new Point(0, 2 * 15));
            }
        }

        private DelegateCommand _minimizeWindowCommand;
        /// <summary>
        /// This will minimize the window.
        /// </summary>
        public ICommand MinimizeWindowCommand
        {
            get
            {
                if (_minimizeWindowCommand == null)
                {
                    _minimizeWindowCommand = new DelegateCommand
                        (new System.Action<object>(MinimizeWindow));
                }
                return _minimizeWindowCommand;
            }
        }
        private void MinimizeWindow(object obj)
        {
            SystemCommands.MinimizeWindow(this);
        }
        private DelegateCommand _maximizeWindowCommand;
        /// <summary>
        /// This will maximize or restore the window.
        /// </summary>
        public ICommand MaximizeWindowCommand
        {
            get
            {
                if (_maximizeWindowCommand == null)
                {
                    _maximizeWindowCommand = new DelegateCommand
                        (new System.Action<object>(MaximizeWindow));
                }
                return _maximizeWindowCommand;
            }
        }
        /// <summary>
        /// Toggles the state: a maximized window is restored, and any other state, normal or
        /// minimized, is maximized.
        /// </summary>
        private void MaximizeWindow(object obj)
        {
            if (WindowState == WindowState.Maximized)
            {
                SystemCommands.RestoreWindow(this);
            }
            else
            {
                SystemCommands.MaximizeWindow(this);
            }
        }
        private DelegateCommand _closeWindowCommand;
        /// <summary>
        /// This will close the window.
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                if (_closeWindowCommand == null)
                {
                    _closeWindowCommand = new DelegateCommand
                        (new System.Action<object>(CloseWindow));
                }
                return _closeWindowCommand;
            }
        }

        private void CloseWindow(object obj)
        {
            Close();
        }

        #endregion

        #region IsHidden Property

        /// <summary>
        /// Registered with a default of false and IsHiddenChanged as its change callback.
        /// </summary>
        public static readonly DependencyProperty IsHiddenProperty =
            DependencyProperty.Register("IsHidden", typeof(bool), typeof(ChromeWindow), new UIPropertyMetadata(false, IsHiddenChanged));

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        /// <summary>
        /// Runs only when the value actually changes, so setting IsHidden to its current value
        /// calls neither Hide nor Show. True calls Hide, which keeps the window object alive for a
        /// later Show; false calls Show.
        /// </summary>
        private static void IsHiddenChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every time that the IsHidden property changes...
            ChromeWindow win = d as ChromeWindow;

            if ((bool)e.NewValue == true)
            {
                // The new value of IsHidden is true...
                win.Hide();
            }
            else
            {
                // The new value of IsHidden is false....
                win.Show();
            }
        }
        
        #endregion
    }
}
