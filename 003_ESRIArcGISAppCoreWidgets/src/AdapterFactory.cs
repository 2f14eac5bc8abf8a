/*
 * Forwards widget, map tool and feature action adapter creation to an IAdapterFactory export that
 * MEF injects from the add-in composition container when the single static instance is built.
 */
using System.ComponentModel.Composition;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    internal class AdapterFactory : IAdapterFactory
    {
        private AdapterFactory()
        {
            // Composing here fills Factory before any Create call can run; reading
            // CompositionContainer also builds the add-in cache on first use.
            AttributedModelServices.ComposeParts(AddInHelper.CompositionContainer, this);
        }

        [Import(typeof(IAdapterFactory))]
        private IAdapterFactory Factory { get; set; }

        public IWidgetAdapter CreateWidget(object obj)
        {
            return Factory.CreateWidget(obj);
        }

        public IMapToolAdapter CreateMapTool(object obj)
        {
            return Factory.CreateMapTool(obj);
        }

        public IFeatureActionAdapter CreateFeatureAction(object obj)
        {
            return Factory.CreateFeatureAction(obj);
        }

        public static AdapterFactory Instance = new AdapterFactory();
    }
}
