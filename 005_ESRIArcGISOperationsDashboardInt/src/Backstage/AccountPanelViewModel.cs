namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
  using System;
  using System.Configuration;
  using System.Diagnostics;
  using System.Reflection;

  using ESRI.ArcGIS.AppCore.Infrastructure;
  using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
  using ESRI.ArcGIS.Client;
  using ESRI.ArcGIS.Client.Portal;

  /// <summary>
  /// View model that controls the Account panel.
  /// </summary>
  internal class AccountPanelViewModel : ViewModel
  {
    /// <summary>
    /// Initializes a new instance of the AccountPanelViewModel class.
    /// </summary>
    public AccountPanelViewModel()
    {
      // get the app assembly
      Assembly currentAssembly = Assembly.GetExecutingAssembly();

      // using file info class gets the version number off of the assembly.
      this.Version = FileVersionInfo.GetVersionInfo(currentAssembly.Location).ProductVersion;

      // The Map type comes from the runtime SDK assembly, so this reports the runtime version,
      // separate from the application version read above.
      Assembly esriMapAssembly = typeof(Map).Assembly;
      this.RuntimeVersion = FileVersionInfo.GetVersionInfo(esriMapAssembly.Location).ProductVersion;
    }

    /// <summary>
    /// Gets the user from the main view model.
    /// </summary>
    public ArcGISPortalUser User
    {
      get { return MainViewModel.Instance.CurrentUser; }
    }

    /// <summary>
    /// Gets the user role from the main view model.
    /// </summary>
    public UserRole? UserRole
    {
      // Unlike User, this dereferences CurrentUser, so it requires a signed-in user when read.
      get { return MainViewModel.Instance.CurrentUser.Role; }
    }

    /// <summary>
    /// Gets a value indicating what the current units are.
    /// </summary>
    public string DisplayUnits
    {
      get
      {
        // Every value other than Metric, including any added later, is shown as US standard.
        return (Portal.CurrentUnits != PortalUnits.Metric) ? Resources.Localization.StringResources.UnitsUSStandard : Resources.Localization.StringResources.UnitsMetric;
      }
    }

    /// <summary>
    /// Gets the culture display name.
    /// </summary>
    public string CultureDisplayName
    {
      get
      {
        // Null or empty culture is passed through unchanged, so the constructor below only ever
        // gets a non-empty name.
        if (string.IsNullOrEmpty(this.User.Culture))
        {
          return this.User.Culture;
        }

        // The constructor throws CultureNotFoundException for a name it does not recognize.
        System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(this.User.Culture);
        return ci.DisplayName;
      }
    }

    /// <summary>
    /// Gets or sets the version.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets the runtime version.
    /// </summary>
    public string RuntimeVersion { get; set; }

    /// <summary>
    /// Shows the terms of use.
    /// </summary>
    public void ShowTermsOfUse()
    {
      // The link comes from the termsOfUse app setting; launch failures here are not caught.
      Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["termsOfUse"]));
    }

    /// <summary>
    /// Shows the privacy policy.
    /// </summary>
    public void ShowPrivacyPolicy()
    {
      Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["privacyPolicy"]));
    }

    /// <summary>
    /// Shows the send feedback.
    /// </summary>
    public void SendFeedback()
    {
      string url_email = string.Format(
          "mailto:{0}?subject={1}",
          "feedback@dashboard.example",
          "Operations Dashboard feedback");

      // The catch also swallows failures outside design time, such as no mail handler being
      // registered, so feedback then silently does nothing.
      try
      {
        Process.Start(new ProcessStartInfo(url_email));
      }
      catch
      {
        // do nothing, the IDE in design time will hit this code path when the designer loads
      }
    }
  }
}
