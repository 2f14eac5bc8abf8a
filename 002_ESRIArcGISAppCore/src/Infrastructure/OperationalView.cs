using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    // The operation view open in the program, as the portal saves it.
    public abstract class OperationalView
    {
        public abstract Task<string> Serialize();
    }

    // Where the program registers its open operation view.
    public static class UIAssemblyLibrary
    {
        public static OperationalView OperationalView { get; set; }
    }
}
