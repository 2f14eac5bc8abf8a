/*
 * Starts the WPF desktop app and sets up its process-wide networking, sign-in and appearance. When
 * the debugUrl command-line option is present, the constructor does no setup, OnStartup shows only
 * a WebBrowserDialogView, and OnExit returns early. Otherwise the constructor routes every http
 * and https WebRequest through Create so each carries a user agent, hooks TLS certificate
 * validation, extracts a bundled runtime and disables web caching. OnStartup installs portal
 * credential callbacks and runs DoStartup, which applies the saved theme and text size, shows
 * sign-in, opens an operation view or the start screen, and restores window placement. Closing the
 * main window stores its placement, and OnExit saves AppSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ESRI.ArcGIS.AppCore;
using ESRI.ArcGIS.AppCore.Dialogs;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs;
using Microsoft.Win32;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    internal partial class App : Application, IWebRequestCreate
    {
        private readonly AppSettings _appSettings = new AppSettings();
        /// <summary>
        /// Holds the user's Yes/No answer for each lowercased host authority (host plus any
        /// non-default port), so later requests to the same authority reuse the answer instead of
        /// prompting again; it is created only outside browser mode.
        /// </summary>
        private Dictionary<string, bool> _certificateValidationResults;
        /// <summary>
        /// Applied by Create to every HttpWebRequest; it is null until SetUserAgentName assigns it.
        /// </summary>
        private string USER_AGENT;
        private bool browserMode;

        public App()
        {
            browserMode = Util.HasCommandLineOption("debugUrl");
            if (browserMode)
                return;

            // Registering this instance for both schemes sends every WebRequest.Create call for
            // http and https URLs through Create below, including calls made inside libraries.
            WebRequest.RegisterPrefix("http://", this);
            WebRequest.RegisterPrefix("https://", this);
            _certificateValidationResults = new Dictionary<string, bool>();
            // Process-wide hook that sends TLS certificate checks to ValidateCertificate, so the
            // results dictionary has to exist before this assignment.
            ServicePointManager.ServerCertificateValidationCallback = ValidateCertificate;
            InstallRuntime();

            // Set the license info
            ArcGISRuntime.SetLicense(
                "YOUR_RUNTIME_LICENSE_STRING");

            // Explicitly disable caching
            ArcGISWebClient.DefaultCachePolicy =
                new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

            // Runs last in the constructor; until it runs, Create assigns a null user agent.
            SetUserAgentName();
        }
        /// <summary>
        /// Extracts the runtime archive next to the executing assembly. If the extracted folder
        /// already exists the method returns, which avoids the exception ExtractToDirectory throws
        /// when target files already exist, so extraction happens only on a run where that folder
        /// is absent.
        /// </summary>
        private void InstallRuntime()
        {
            var folder = Assembly.GetExecutingAssembly().Location;
            folder = Path.GetDirectoryName(folder);
            if (Directory.Exists(folder + @"\ArcGISRuntime10.2.5"))
                return;
            ZipFile.ExtractToDirectory(folder + @"\ArcGISRuntime10.2.5.zip", folder);
        }

        /// <summary>
        /// Browser mode opens a single window from the debugUrl, title and debug options and skips
        /// sign-in. Otherwise the portal callbacks are set before DoStartup, so any sign-in it
        /// starts can already prompt for credentials.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (browserMode)
            {
                var url = Util.GetCommandLineOption("debugUrl");
                var title = Util.GetCommandLineOption("title");
                // bool.Parse throws unless the debug option's value is true or false, ignoring
                // case, so browser mode needs that option.
                var allowDebug = bool.Parse(Util.GetCommandLineOption("debug"));
                var window = new WebBrowserDialogView {Title = title, Url = url, AllowDebug = allowDebug};
                window.Show();
                return;
            }

            // Set Custom Portal Properties
            Portal.ClientAppType = @"Operations Dashboard";
            // The portal calls these when a resource needs a token, integrated Windows
            // authentication or a client certificate; the first two share CredentialChallenge and
            // differ only in the PortalAuthentication value passed.
            Portal.TokenChallengeCallback = TokenChallenge;
            Portal.NetworkChallengeCallback = NetworkChallenge;
            Portal.CertificateChallengeCallback = CertificateChallenge;
            Portal.SignedOut += (o, s) => OnSignedOut();

            this.DoStartup();
        }

        private ArcGIS.Client.IdentityManager.Credential CredentialChallenge(string url,
            PortalAuthentication authentication)
        {
            if (MainViewModel.Instance != null && MainViewModel.Instance.DoNotPromptCredentials.Contains(new Uri(url).Authority.ToLower()))
                return null;
            // Bring up a signin dialog
            var currentWindow = Current != null ? Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive) : null;
            // The owner is the active window found just above, or null when no window is active or
            // Current is null.
            var signInDialog = new ServiceSignInDialogViewModel(url, authentication);
            if (DialogManager.ShowDialog(signInDialog, currentWindow) == true)
                return signInDialog.Credential;
            if (MainViewModel.Instance != null)
                MainViewModel.Instance.DoNotPromptCredentials.Add(new Uri(url).Authority.ToLower());
            return null;
        }

        private ArcGIS.Client.IdentityManager.Credential TokenChallenge(string url)
        {
            return CredentialChallenge(url, PortalAuthentication.Required);
        }

        private ArcGIS.Client.IdentityManager.Credential NetworkChallenge(string url)
        {
            return CredentialChallenge(url, PortalAuthentication.OptionalNeedIntegratedAuth);
        }

        /// <summary>
        /// Asks Util to select a client authentication certificate for the URL; returns null when
        /// none is selected, otherwise a credential carrying only the URL and that certificate.
        /// </summary>
        private ArcGIS.Client.IdentityManager.Credential CertificateChallenge(string url)
        {
            var clientAuthenticationCertificate = Util.SelectClientAuthenticationCertificate(url, null);
            if (clientAuthenticationCertificate == null)
                return null;

            return new ArcGIS.Client.IdentityManager.Credential
            {
                Url = url,
                ClientCertificate = clientAuthenticationCertificate
            };
        }

        private async void DoStartup()
        {
            var oldShutdownMode = ShutdownMode;
            // OnExplicitShutdown keeps the app alive while the sign-in dialog is open and closes
            // and no main window exists yet; the previous mode is restored only after MainWindow
            // is set.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Ensure there is default value if there is no saved value
            if (AppSettings.Current.Theme == null) AppSettings.Current.Theme = Theme.Light.ToString();
            // Light is treated as what the merged dictionaries already hold, so only a different
            // saved theme is applied; SetTheme throws if the saved name cannot be parsed as a
            // Theme.
            if (!AppSettings.Current.Theme.Equals(Theme.Light.ToString())) SetTheme(AppSettings.Current.Theme);

            if (AppSettings.Current.WidgetTextSize == null)
                AppSettings.Current.WidgetTextSize = WidgetTextSize.Small.ToString();
            // Likewise Small is treated as already loaded; any other saved size is parsed and
            // applied, and Enum.Parse throws for an unknown name.
            if (!AppSettings.Current.WidgetTextSize.Equals(WidgetTextSize.Small.ToString()))
                SetTextSize((WidgetTextSize) Enum.Parse(typeof(WidgetTextSize), AppSettings.Current.WidgetTextSize));

            // TouchMode is stored as a string; a null or empty value becomes "false".
            if (string.IsNullOrEmpty(AppSettings.Current.TouchMode))
                AppSettings.Current.TouchMode = "false";

            // The dialog is asked to sign in silently unless portal selection is allowed and a
            // portalUrl option differs from the saved URL.
            var signInSilently = true;
            if (AppSettings.Current.AllowPortalSelection)
            {
                // A command line option was used to specify the portal url
                var portalUrl = Util.GetCommandLineOption("portalUrl");
                if (!string.IsNullOrEmpty(portalUrl) && !portalUrl.Equals(AppSettings.Current.PortalUrl))
                {
                    AppSettings.Current.PortalUrl = portalUrl; // Override the current value temporarily
                    signInSilently = false;
                }
            }

            // The callback downloads add-in updates and then builds the cross-platform and desktop
            // add-in caches one after another, forwarding the extdbg option to the cross-platform
            // cache.
            var signInDialog =
                new SignInDialogViewModel(AppSettings.Current, signInSilently, async () =>
                {
                    await AddInHelper.DownloadUpdates();
                    await CrossPlatformAddInHelper.InitializeCache(Util.GetCommandLineOption("extdbg"));
                    await AddInHelper.InitializeCache();
                })
                {
                    Title = ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization.StringResources.AppTitle
                };

            // Only an explicit false ends the app; a null result continues like true. Shutdown is
            // called directly because the explicit shutdown mode set above would otherwise keep
            // the process running with no window.
            if (DialogManager.ShowDialog(signInDialog) == false)
            {
                Shutdown();
                return;
            }
            var viewModel = new MainViewModel();
            var itemId = Util.GetCommandLineOption("open");
            if (!string.IsNullOrEmpty(itemId)) //Have a command line argument to open a specific operation view
            {
                // If the requested item fails to load, the start screen is shown instead.
                if (!await LoadOperationView(viewModel, itemId))
                    viewModel.ShowStartScreen();
            }
            else
            {
                var load = true;
                // Only when the user cannot configure views is the most recent operation view
                // (index 0 of RecentOperationViews) reopened. load becomes false only if that
                // reopen succeeds, so having no recent views and a failed load both end on the
                // start screen.
                if (!viewModel.CanConfigure && AppSettings.Current.RecentItems.ContainsKey("RecentOperationViews") && AppSettings.Current.RecentItems["RecentOperationViews"].Count > 0)
                    load = !await LoadOperationView(viewModel, AppSettings.Current.RecentItems["RecentOperationViews"][0]);
                if (load)
                    viewModel.ShowStartScreen();
            }

            // The view located for MainViewModel is expected to be a Window.
            var result = ViewLocator.LocateAndBind(viewModel) as Window;

            result.Closing += window_Closing;
            if (AppSettings.Current.WindowPos != null)
            {
                // WindowPos is written by window_Closing in invariant culture, for example
                // "10,20,800,600", and read back by Rect.Parse; the saved bounds are applied only
                // if Screen.IsVisible accepts the rectangle, otherwise the window keeps its
                // default placement.
                var rect = Rect.Parse(AppSettings.Current.WindowPos);
                if (Screen.IsVisible(rect))
                {
                    result.Left = rect.Left;
                    result.Top = rect.Top;
                    result.Width = rect.Width;
                    result.Height = rect.Height;
                }
            }
            result.Show();
            // The saved state is applied after Show, and a saved Minimized state opens as Normal.
            if (AppSettings.Current.WindowState != null)
            {
                var windowState = (WindowState) Enum.Parse(typeof(WindowState), AppSettings.Current.WindowState);
                result.WindowState = windowState == WindowState.Minimized ? WindowState.Normal : windowState;
            }
            MainWindow = result;
            ShutdownMode = oldShutdownMode; //Revert shutdown mode to whatever it was
        }

        /// <summary>
        /// Runs on the portal's SignedOut event and clears the cached cross-platform and desktop
        /// add-in data and the loaded color ramps.
        /// </summary>
        private void OnSignedOut()
        {
            // Remove cached cross platform add-in information
            CrossPlatformAddInHelper.ClearCache();

            // Remove cached desktop add-in information
            AddInHelper.RemoveAll();

            // Remove cached color ramps
            ColorRampSet.UnloadColorRampSets();
        }

        /// <summary>
        /// Replaces the merged dictionary at index 0, the theme slot, with the chosen theme's XAML
        /// and records the name in AppSettings. Enum.Parse throws for an unknown name; a value
        /// outside the three cases changes no dictionary but still updates the setting.
        /// </summary>
        public void SetTheme(string theme)
        {
            var dict = new ResourceDictionary();
            var newTheme = (Theme) Enum.Parse(typeof(Theme), theme);
            switch (newTheme)
            {
                case Theme.Light:
                    dict.Source = new Uri("pack://application:,,,/Resources/Styles/LightTheme.xaml");
                    // Removing before inserting keeps the count and order of the merged
                    // dictionaries, so index 1 still holds the text sizes that SetTextSize
                    // replaces.
                    Current.Resources.MergedDictionaries.RemoveAt(0);
                    Current.Resources.MergedDictionaries.Insert(0, dict);
                    break;
                case Theme.Medium:
                    dict.Source = new Uri("pack://application:,,,/Resources/Styles/MediumTheme.xaml");
                    Current.Resources.MergedDictionaries.RemoveAt(0);
                    Current.Resources.MergedDictionaries.Insert(0, dict);
                    break;
                case Theme.Dark:
                    dict.Source = new Uri("pack://application:,,,/Resources/Styles/DarkTheme.xaml");
                    Current.Resources.MergedDictionaries.RemoveAt(0);
                    Current.Resources.MergedDictionaries.Insert(0, dict);
                    break;
            }
            AppSettings.Current.Theme = newTheme.ToString();
        }

        /// <summary>
        /// Follows the same pattern as SetTheme but works on merged dictionary index 1 and loads
        /// the size styles from the AppCore assembly; the setting is saved even for a value with no
        /// case.
        /// </summary>
        public void SetTextSize(WidgetTextSize size)
        {
            var dict = new ResourceDictionary();
            var newSize = size;
            switch (newSize)
            {
                case WidgetTextSize.Small:
                    dict.Source = new Uri("/ESRI.ArcGIS.AppCore;component/Resources/Styles/SmallTextSizes.xaml",
                        UriKind.RelativeOrAbsolute);
                    Current.Resources.MergedDictionaries.RemoveAt(1);
                    Current.Resources.MergedDictionaries.Insert(1, dict);
                    break;
                case WidgetTextSize.Medium:
                    dict.Source = new Uri("/ESRI.ArcGIS.AppCore;component/Resources/Styles/MediumTextSizes.xaml",
                        UriKind.RelativeOrAbsolute);
                    Current.Resources.MergedDictionaries.RemoveAt(1);
                    Current.Resources.MergedDictionaries.Insert(1, dict);
                    break;
                case WidgetTextSize.Large:
                    dict.Source = new Uri("/ESRI.ArcGIS.AppCore;component/Resources/Styles/LargeTextSizes.xaml",
                        UriKind.RelativeOrAbsolute);
                    Current.Resources.MergedDictionaries.RemoveAt(1);
                    Current.Resources.MergedDictionaries.Insert(1, dict);
                    break;
            }
            AppSettings.Current.WidgetTextSize = size.ToString();
        }

        /// <summary>
        /// Starts the load and waits up to 1.5 seconds. If it is still running, the dialog is shown
        /// modally. If the load reports false, the dialog is shown unless it already was, and false
        /// is returned. For example, a load that finishes in 0.4 seconds with true returns true and
        /// never shows a dialog.
        /// </summary>
        private async Task<bool> LoadOperationView(MainViewModel mainViewModel, string itemId)
        {
            var loadoperationView = new LoadOperationViewDialogViewModel(mainViewModel);
            var task = loadoperationView.LoadOperationView(itemId);
            await Task.WhenAny(task,Task.Delay(1500));
            var hasShown = false;
            if (!task.IsCompleted)
            {
                DialogManager.ShowDialog(loadoperationView);
                hasShown = true;
            }
            if (!task.Result)
            {
                if (!hasShown)
                    DialogManager.ShowDialog(loadoperationView);
                return false;
            }
            return true;
        }

        /// <summary>
        /// If SaveCurrentOperationView returns false the close is cancelled and nothing is stored.
        /// Otherwise the bounds are stored as an invariant-culture string that DoStartup parses
        /// back, along with the window state.
        /// </summary>
        private void window_Closing(object sender, CancelEventArgs e)
        {
            var mainVM = MainWindow.DataContext as MainViewModel;
            if (mainVM != null && !mainVM.SaveCurrentOperationView())
            {
                e.Cancel = true;
                return;
            }
            var window = sender as Window;
            AppSettings.Current.WindowPos = new Rect(window.Left, window.Top, window.Width, window.Height)
                .ToString(CultureInfo.InvariantCulture);

            AppSettings.Current.WindowState = window.WindowState.ToString();
            if (mainVM != null) mainVM.Operation = null;
        }

        /// <summary>
        /// Closes helper browser processes, clears the secure image cache, signs out trial portals
        /// and saves AppSettings, which writes the theme, text size and window placement stored
        /// earlier.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (browserMode)
                return;
            BrowserProcessManager.CloseAllProcess();
            SecureImageCache.Instance.Clear();
            if (Portal.IsTrial)
                Portal.SignOut();
            AppSettings.Current.Save();
            base.OnExit(e);
        }

        /// <summary>
        /// First attaches the portal's current client certificate to an HttpWebRequest that has
        /// none when its host appears in Portal.Url. A certificate with no policy errors is
        /// accepted. Otherwise a stored answer for the lowercased authority is reused, a sender
        /// that is not an HttpWebRequest is rejected, or the user is asked and the answer stored. A
        /// self-signed certificate on host:8443 prompts once; host:443 prompts separately.
        /// </summary>
        private bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var httpWebRequest = sender as HttpWebRequest;
            if (Portal.CurrentClientCertificate != null &&
                httpWebRequest != null && httpWebRequest.ClientCertificates.Count == 0 &&
                Portal.Url.Contains(httpWebRequest.Host))
                httpWebRequest.ClientCertificates.Add(Portal.CurrentClientCertificate);

            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;
            if (httpWebRequest != null && _certificateValidationResults.ContainsKey(httpWebRequest.RequestUri.Authority.ToLower()))
                return _certificateValidationResults[httpWebRequest.RequestUri.Authority.ToLower()];
            if (httpWebRequest == null)
                return false;
            var continueMessage = DialogManager.ShowMessageBox(string.Format(ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources.ValidateCertificateMessage, string.Format("{0}://{1}",httpWebRequest.RequestUri.Scheme, httpWebRequest.RequestUri.Authority)), ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources.ValidateCertificateCaption,
                                                               MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // The key is checked again because an answer for this authority may have been stored
            // while this prompt was open, and Add throws on a duplicate key.
            if (httpWebRequest != null && !_certificateValidationResults.ContainsKey(httpWebRequest.RequestUri.Authority.ToLower()))
                _certificateValidationResults.Add(httpWebRequest.RequestUri.Authority.ToLower(), continueMessage == MessageBoxResult.Yes);
            return continueMessage == MessageBoxResult.Yes;
        }
        /// <summary>
        /// Create a request to the given URI.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public WebRequest Create(Uri uri)
        {
            // CreateDefault uses the framework's built-in creators and ignores the prefixes
            // registered to this class, so this call does not come back into Create.
            var request = WebRequest.CreateDefault(uri);
            if (request is HttpWebRequest)
                ((HttpWebRequest) request).UserAgent = USER_AGENT;
            return request;
        }

        /// <summary>
        /// Reads the Windows product name from the registry, swallowing any error, and falls back
        /// to Environment.OSVersion text when the name is null or empty. It then fills the user
        /// agent with the assembly version in both {0} slots, the product name, and x64 or x86
        /// based on the operating system's bitness, not the process's.
        /// </summary>
        private void SetUserAgentName()
        {
            string productName = null;
            try
            {
                var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                if(regKey == null)
                {
                    return;
                }
                productName = (string)regKey.GetValue("ProductName");
            }
            catch { /* swallow errors */ }

            if (string.IsNullOrEmpty(productName))
                productName = (Environment.OSVersion.VersionString);

            USER_AGENT = string.Format("OperationsDashboard-Windows-{0}:ArcGISWPF-{0}+dev/{1}/{2}",
                Assembly.GetExecutingAssembly().GetName().Version,
                productName, Environment.Is64BitOperatingSystem ? "x64" : "x86");
        }
    }
}
