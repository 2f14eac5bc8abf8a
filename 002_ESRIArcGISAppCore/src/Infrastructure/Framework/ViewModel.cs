/*
 * Base view-model type that adds only a public parameterless constructor to Observable.
 */
namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    public class ViewModel : Observable
    {
        public ViewModel()
        {
        }
    }
}
