using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.AppCore.SignIn;
using System.Windows.Media;


namespace ESRI.ArcGIS.AppCore.Widgets.Infrastructure
{
    /// <summary>
    /// Saved application settings between app sessions.
    /// </summary>
    public class AppSettings : ApplicationSettingsBase, ISignInAppSettings
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AppSettings class.
        /// </summary>
        public AppSettings()
        {
            // RecentItems is null on first run, before any user setting has been saved. Create an
            // empty dictionary so the shared reference set below is never null.
            if (RecentItems == null)
                RecentItems = new SerializableDictionary<string, StringCollection>();

            // Hands this settings dictionary to the common RecentItems helper. It must run after
            // the null check above.
            ESRI.ArcGIS.AppCore.Infrastructure.Common.RecentItems.SerializableDictionary = RecentItems;

            // Current always points at the most recently constructed instance. Constructing
            // another AppSettings replaces it.
            Current = this;
        }
      
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Gets the current settings.
        /// </summary>
        public static AppSettings Current { get; private set; }

        /// <summary>
        /// Store the window position and size on the screen.
        /// </summary>
        [UserScopedSetting()]
        public string WindowPos
        {
            get { return (string) this["windowPos"]; }
            set { this["windowPos"] = value; }
        }

        /// <summary>
        /// Store the window state
        /// </summary>
        [UserScopedSetting()]
        public string WindowState
        {
            get { return (string) this["windowState"]; }
            set { this["windowState"] = value; }
        }

        /// <summary>
        /// Returns the recent list of items used by the tool.
        /// </summary>
        [UserScopedSetting]
        public SerializableDictionary<string, StringCollection> RecentItems
        {
            get { return (SerializableDictionary<string, StringCollection>) this["RecentItems"]; }
            set { this["RecentItems"] = value; }
        }

        /// <summary>
        /// The widget setting associated with the current user.
        /// </summary>
        [UserScopedSetting]
        public SerializableDictionary<string, string> WidgetSettings
        {
            get { return (SerializableDictionary<string, string>) this["WidgetSettings"]; }
            set { this["WidgetSettings"] = value; }
        }

        /// <summary>
        /// Returns the search items historically. 
        /// </summary>
        [UserScopedSetting]
        public string[] SearchListHistory
        {
            get { return (string[]) this["searchListHistory"]; }
            set { this["searchListHistory"] = value; }
        }

        /// <summary>
        /// Returns the current application theme
        /// </summary>
        [UserScopedSetting]
        public string Theme
        {
            get { return (string) this["Theme"]; }
            set
            {
                this["Theme"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(@"Theme"));
            }
        }

        /// <summary>
        /// Returns the current application Touch Mode
        /// </summary>
        [UserScopedSetting]
        public string TouchMode
        {
            get { return (string)this["TouchMode"]; }
            set
            {
                this["TouchMode"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(@"TouchMode"));
            }
        }
        /// <summary>
        /// Returns the current application Text Size
        /// </summary>
        [UserScopedSetting]
        public string WidgetTextSize
        {
            get { return (string)this["WidgetTextSize"]; }
            set
            {
                this["WidgetTextSize"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs(@"WidgetTextSize"));
            }
        }

        /// <summary>
        /// Returns the portal history "urls".
        /// </summary>
        [UserScopedSetting]
        public List<string> PortalHistory
        {
            get
            {
                List<string> list = (List<string>)this["portalHistory"];
                // When no portal history has been stored, it is seeded with the ArcGIS Online
                // portal. This getter therefore never returns null.
                if (list == null)
                {
                    this["portalHistory"] = new List<string>() { @"https://www.arcgis.com" };
                }
                return  (List<string>)this["portalHistory"];
            }
            set { this["portalHistory"] = value; }
        }

        /// <summary>
        /// Trial portal url
        /// </summary>
        public string TrialUrl
        {
            get { return @"https://www.arcgis.com"; }
        }

        /// <summary>
        /// Trial portal user name
        /// </summary>
        public string TrialUserName
        {
            get { return @"<trial-user-name>"; }
        }

        /// <summary>
        /// Trial portal password
        /// </summary>
        public string TrialPassword
        {
            get { return @"<trial-password>"; }
        }

        /// <summary>
        /// Specifies whether portal url can be changed from the app settings. In shared mode, this property always returns false.
        /// </summary>
        public bool AllowPortalSelection
        {
            // Selection is allowed only when the config file defines no portalUrl key.
            get { return ConfigurationManager.AppSettings[@"portalUrl"] == null; }
        }

        /// <summary>
        /// Gets/sets the Portal URL
        /// </summary>
        [UserScopedSetting()]
        public string PortalUrl
        {
            get
            {
                // A portalUrl in the config file takes precedence over the user setting.
                string portalUrl = Convert.ToString(ConfigurationManager.AppSettings[@"portalUrl"]);
                string setting = string.IsNullOrEmpty(portalUrl) ? (string) this["portalUrl"] : portalUrl;
              
                return string.IsNullOrEmpty(setting) ? null : setting.TrimEnd('/');
            }
            set { this["portalUrl"] = value; }
        }
     
        /// <summary>
        /// Install Url configured for the app in the config file
        /// </summary>
        public string InstallUrl
        {
            get
            {
                string installUrl = Convert.ToString(ConfigurationManager.AppSettings[@"installUrl"]);
                // Only a missing installUrl key falls back to the default. An empty value is
                // returned as it is.
                return installUrl ?? @"https://www.arcgis.com/opsdashboard/OperationsDashboard.application";
            }
        }

        /// <summary>
        /// Returns true if the current online version is used
        /// </summary>
        public bool IsOnlineVersion
        {
            get { return InstallUrl.Contains(@"www.arcgis.com"); }
        }

        /// <summary>
        /// Returns the portal authentication type defined in the config file
        /// </summary>
        public PortalAuthentication AuthenticationType
        {
            get { return GetAuthenticationType(ConfigurationManager.AppSettings[@"portalAuthentication"]); }
        }

        /// <summary>
        /// Returns the Help Url
        /// </summary>
        public string HelpUrl
        {
            get { return ConfigurationManager.AppSettings[@"helpUrl"];}
        }

        /// <summary>
        /// Returns the Login Help Url
        /// </summary>
        public string LoginHelpUrl
        {
            get { return ConfigurationManager.AppSettings[@"forgotPassword"]; }
        }

        /// <summary>
        /// Returns the AppID
        /// </summary>
        public string AppId
        {
            get { return @"<app-id>"; }
        }

        /// <summary>
        /// Returns the debugger Port
        /// </summary>
        public int DebuggerPort
        {
            get 
            {
                // Defaults to 9999 when the key is missing or empty. A non-numeric value makes
                // int.Parse throw a FormatException.
                return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["debuggerPort"]) ? int.Parse(ConfigurationManager.AppSettings["debuggerPort"]) : 9999;
            }        
        }

      
        /// <summary>
        /// Webcontrol can only use software rendering in remote or low graphic acceleration
        /// Returns true if configured so, or if no graphics hardware acceleration is available
        /// </summary>
        public bool ForceWebcontrolSoftwareRendering
        {
            get
            {
                // A configured value wins; bool.Parse accepts only "true" or "false" and throws on
                // anything else. Otherwise the high word of RenderCapability.Tier is the WPF
                // rendering tier, and 0 means no hardware acceleration.
                return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["forceWebcontrolSoftwareRendering"])
                    ? bool.Parse(ConfigurationManager.AppSettings["forceWebcontrolSoftwareRendering"])
                    : (RenderCapability.Tier >> 16) == 0;                    
            }
        }

        /// <summary>
        /// Maps the config value, compared case-insensitively, to a PortalAuthentication. Both
        /// "oauth2" and "token" give OAuth2. A missing, empty or unrecognised value gives Windows.
        /// </summary>
        private PortalAuthentication GetAuthenticationType(string authenticationType)
        {
            if (!string.IsNullOrEmpty(authenticationType))
            {
                if (string.Compare(authenticationType, @"certificate", true) == 0)
                    return PortalAuthentication.Certificate;
                if (string.Compare(authenticationType, @"networkIwa", true) == 0)
                    return PortalAuthentication.NetworkWindows;
                if (string.Compare(authenticationType, @"networkHttp", true) == 0)
                    return PortalAuthentication.NetworkBasic;
                if (string.Compare(authenticationType, @"oauth2", true) == 0)
                    return PortalAuthentication.OAuth2;
                if (string.Compare(authenticationType, @"token", true) == 0)
                    return PortalAuthentication.OAuth2;                
            }
            return PortalAuthentication.Windows;
        }     
        #endregion
    }
}
