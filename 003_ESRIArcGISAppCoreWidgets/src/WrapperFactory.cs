using System;
using System.Linq;
using System.Reflection;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Builds the view model of a model: the concrete T, from T's assembly, whose constructor
    /// takes exactly the arguments' types, e.g. ZoomToActionViewModel(ZoomToAction) or
    /// PlaceFinderViewModel(MapWidgetViewModel, PlaceFinderTool). Null when none does.
    /// </summary>
    internal static class WrapperFactory
    {
        public static T CreateWrapper<T>(params object[] args) where T : class
        {
            if (args.Any(arg => arg == null))
                return null;
            var argTypes = args.Select(arg => arg.GetType()).ToArray();
            foreach (var type in typeof(T).Assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, argTypes, null);
                if (constructor != null && constructor.GetParameters().Last().ParameterType == argTypes.Last())
                    return (T)constructor.Invoke(args);
            }
            return null;
        }
    }
}
