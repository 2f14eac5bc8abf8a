/*
 * Declares the contracts for talking to add-ins and the string keys they share. IAddinController
 * exposes a display name, a URL and a single-string PostMessage. IAddinScriptHandler joins the
 * script-handler and screen contracts. It adds PostMessage overloads that take one key/value pair
 * or a whole dictionary, plus an async variant whose task yields a dictionary. PropertyNames
 * gathers the camel-case key strings as constants. Each constant's name does not always match its
 * value.
 */
using System.Collections.Generic;
using System.Security.Permissions;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    internal interface IAddinController
    {
        string DisplayName { get; }
        string Url { get; }

        void PostMessage(string message);
    }

    public interface IAddinScriptHandler : ESRI.ArcGIS.AppCore.Controls.IScriptHandler, ESRI.ArcGIS.AppCore.Infrastructure.Framework.IScreen
    {
        bool isNative();

        /// <summary>
        /// When a caller omits memberName, the compiler fills in the calling member's name through
        /// CallerMemberName. Callers should not pass it explicitly unless they mean to override it.
        /// </summary>
        void PostMessage(KeyValuePair<string, object> pair, [System.Runtime.CompilerServices.CallerMemberName]string memberName = null);

        void PostMessage(Dictionary<string, object> args, [System.Runtime.CompilerServices.CallerMemberName]string memberName = null);

        /// <summary>
        /// Unlike the void overloads, this one returns a task whose result is a dictionary of
        /// values.
        /// </summary>
        System.Threading.Tasks.Task<Dictionary<string, object>> PostMessageAsync(Dictionary<string, object> args, [System.Runtime.CompilerServices.CallerMemberName]string memberName = null);
    }

    /// <summary>
    /// Holds only constants, so it is used as a container of key names and never needs an instance.
    /// </summary>
    internal struct PropertyNames
    {
        public const string ID = "id";
        public const string NAME = "name";
        public const string DISPLAY_NAME = "displayName";
        public const string DESCRIPTION = "description";
        public const string ICON_PATH = "icon";
        public const string ARGS = "args";
        /// <summary>
        /// The client and host message-id keys differ only in prefix, so a typo silently selects
        /// the other key.
        /// </summary>
        public const string CLIENT_MESSAGE_ID = "clientMessageId";
        public const string HOST_MESSAGE_ID = "hostMessageId";
        public const string FUNCTION_NAME = "functionName";
        public const string ERROR = "error";
        public const string CANCELLED = "cancelled";
        public const string PROPERTIES = "properties";
        public const string CONFIGURATION = "configuration";
        public const string DATASOURCE_ID = "dataSourceId";
        public const string DATASOURCE_CONFIGS = "dataSourceConfigs";
        public const string DATASOURCE = "dataSource";
        public const string DATASOURCES = "dataSources";
        public const string QUERY = "query";
        public const string FEATURESET = "featureSet";
        public const string MAP_WIDGETS = "mapWidgets";
        public const string MAP_WIDGET = "mapWidget";
        public const string EXTENT = "extent";
        public const string WIDGET_ID = "widgetId";
        public const string MAP_WIDGET_ID = "mapWidgetId";
        /// <summary>
        /// The constant is named for a feedback layer, but its value is "graphicsLayerId"; that
        /// value is the actual key.
        /// </summary>
        public const string FEEDBACK_LAYER_ID = "graphicsLayerId";
        public const string SPATIAL_REFERENCE = "spatialReference";
        public const string GEOMETRY = "geometry";
        /// <summary>
        /// The value is the short "canExecute", not a feature-action-specific string.
        /// </summary>
        public const string CAN_EXECUTE_FEATURE_ACTION = "canExecute";
        public const string FEATURE_ACTIONS = "featureActions";
        public const string SUPPORT_DEFAULT_FEATURE_ACTION = "supportDefaultFeatureAction";
        public const string SUPPORT_FEATURE_ACTIONS = "supportFeatureActions";
        public const string TYPE = "type";
        public const string TOKEN = "token";
        public const string URL = "url";
        public const string USER_ID = "userId";
        public const string SSL = "ssl";
        public const string EXPIRES = "expires";
        public const string CREDENTIAL = "credential";
        public const string SERVER = "server";
        public const string STATE = "state";
        public const string AVAILABLE_SIZE = "availableSize";
        public const string WIDTH = "width";
        public const string HEIGHT = "height";
        public const string USE_DATA_FROM_VIEW = "useDataFromView";
        public const string PORTAL_URL = "portalUrl";
        /// <summary>
        /// The name says access, while the value is "usePortalServices".
        /// </summary>
        public const string ACCESS_PORTAL_SERVICES = "usePortalServices";
        public const string PORTAL_HELPER_SERVICES = "helperServices";
        public const string POPUPINFO = "popupInfo";
        /// <summary>
        /// The value is "renderer", without the "Info" suffix the name carries.
        /// </summary>
        public const string RENDERERINFO = "renderer";
    }
}
