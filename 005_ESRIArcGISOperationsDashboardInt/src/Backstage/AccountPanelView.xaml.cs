namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Markup;

  using System.Globalization;

  using ESRI.ArcGIS.AppCore.Infrastructure;
  using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
  using ESRI.ArcGIS.Client;
  using ESRI.ArcGIS.Client.Portal;
  using ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs;
  using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;

  /// <summary>
  /// Interaction logic for AccountPanelView.xaml
  /// </summary>
  public partial class AccountPanelView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the AccountPanelView class.
    /// </summary>
    public AccountPanelView()
    {
      InitializeComponent();
    }

    private void TermsOfUseButton_Click(object sender, RoutedEventArgs e)
    {
      ((AccountPanelViewModel)DataContext).ShowTermsOfUse();
    }

    private void PrivacyPolicyButton_Click(object sender, RoutedEventArgs e)
    {
      ((AccountPanelViewModel)DataContext).ShowPrivacyPolicy();
    }

    private void SendFeedbackButton_Click(object sender, RoutedEventArgs e)
    {
      ((AccountPanelViewModel)DataContext).SendFeedback();
    }

    private void AboutButton_Click(object sender, RoutedEventArgs e)
    {
      AboutDialogViewModel.ShowAboutDialog(MainViewModel.Instance);
    }
  }

  /// <summary>
  /// Converts an Portal UserRole into a display string.
  /// </summary>
  internal class PortalUserRoleStringConverter : MarkupExtension, System.Windows.Data.IValueConverter
  {
    /// <summary>
    /// Only need Convert behavior.
    /// </summary>
    /// <param name="serviceProvider">Service provider.</param>
    /// <returns>Returns this.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // Returning the instance lets XAML use the converter inline as a markup extension, with no
      // resource declaration.
      return this;
    }

    /// <summary>
    /// Converts a Portal UserRole into a display string.
    /// </summary>
    /// <param name="value">Value to be converted.</param>
    /// <param name="targetType">The type of object the method should return.</param>
    /// <param name="parameter">Extra data to assist with the convert process.</param>
    /// <param name="culture">The locale.</param>
    /// <returns>Returns the string.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The 'as' cast yields null for a null or non-UserRole value, so a missing or unexpected
      // binding value shows nothing rather than throwing.
      UserRole? role = value as UserRole?;
      if (!role.HasValue)
      {
        return null;
      }

      if (role == UserRole.Administrator)
      {
        return StringResources.UserRoleAdmin;
      }
      else if (role == UserRole.Publisher)
      {
        return StringResources.UserRolePublisher;
      }
      else if (role == UserRole.User)
      {
        return StringResources.UserRoleUser;
      }

      // Any role other than the three mapped above also converts to null, leaving the bound text
      // empty.
      return null;
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="value">Parameter.</param>
    /// <param name="targetType">Parameter.</param>
    /// <param name="parameter">Parameter.</param>
    /// <param name="culture">Parameter.</param>
    /// <returns>Not returned.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The converter is one-way only, so a binding that pushes values back through it throws
      // here.
      throw new NotSupportedException();
    }
  }
}
