using System.IO;
using System.Text;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Settings of one widget kept on this computer rather than in the operation view: a JSON file
    /// per widget id in the cache folder. Loading gives null when nothing was saved.
    /// </summary>
    internal static class WidgetSettings
    {
        public static T LoadWidgetSettings<T>(WidgetViewModel widget) where T : class
        {
            string file = SettingsFile(widget);
            return File.Exists(file) ? WebUtil.ReadObject<T>(File.ReadAllText(file, Encoding.UTF8)) : null;
        }

        public static void SaveWidgetSettings<T>(WidgetViewModel widget, T settings) where T : class
        {
            string file = SettingsFile(widget);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, WebUtil.SaveObject(settings), Encoding.UTF8);
        }

        private static string SettingsFile(WidgetViewModel widget)
        {
            return Path.Combine(AvatarManager.CacheFolder, "WidgetSettings", widget.Id + ".json");
        }
    }
}
