using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Settings of one widget kept on this computer rather than in the operation view: its JSON
    /// under the widget id in the user's AppSettings.WidgetSettings. Loading gives null when
    /// nothing was saved.
    /// </summary>
    internal static class WidgetSettings
    {
        public static T LoadWidgetSettings<T>(WidgetViewModel widget) where T : class
        {
            var settings = AppSettings.Current.WidgetSettings;
            string json;
            return settings != null && settings.TryGetValue(widget.Id, out json) ? WebUtil.ReadObject<T>(json) : null;
        }

        public static void SaveWidgetSettings<T>(WidgetViewModel widget, T settings) where T : class
        {
            if (AppSettings.Current.WidgetSettings == null)
                AppSettings.Current.WidgetSettings = new SerializableDictionary<string, string>();
            AppSettings.Current.WidgetSettings[widget.Id] = WebUtil.SaveObject(settings);
        }
    }
}
