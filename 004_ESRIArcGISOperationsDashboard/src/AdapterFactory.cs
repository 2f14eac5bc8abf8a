/*
 * Exported through MEF as the IAdapterFactory, it wraps an object in the adapter for the interface
 * that object implements.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.OperationsDashboard.Adapters;
using System.ComponentModel.Composition;

namespace ESRI.ArcGIS.OperationsDashboard
{
    [Export(typeof(IAdapterFactory))]
    class AdapterFactory : IAdapterFactory
    {
        public IWidgetAdapter CreateWidget(object obj)
        {
            if (obj is IWidget)
            {
                return new WidgetAdapter(obj as IWidget);
            }
            // Any other object, including null, yields null, so callers must check the result; an
            // object implementing several of these interfaces can be wrapped by each matching
            // method.
            return null;
        }

        public IMapToolAdapter CreateMapTool(object obj)
        {
            if (obj is IMapTool)
            {
                return new MapToolAdapter(obj as IMapTool);
            }
            return null;
        }

        public IFeatureActionAdapter CreateFeatureAction(object obj)
        {
            if (obj is IFeatureAction)
            {
                return new FeatureActionAdapter(obj as IFeatureAction);
            }
            return null;
        }
    }
}
