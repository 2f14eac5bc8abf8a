using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using System.Linq;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
  /// <summary>
  /// Base class for handling map input from UI.
  /// </summary>
  public class InputHandler
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public InputHandler()
    {
      // try to create a geometry service
      try
      {
        // AutoNormalize is turned on so the service normalizes geometries before simplifying them.
        GeometryService = new GeometryService(Portal.GeometryServiceUrl) {AutoNormalize = true};
      }
      catch 
      {
        // Any failure to build the service leaves the handler usable; Simplify then returns the
        // geometry unchanged.
        GeometryService = null;
      }
    }

    /// <summary>
    /// Gets the geometry service. May be null.
    /// </summary>
    public GeometryService GeometryService { get; private set; }

    /// <summary>
    /// Simplifies the geometry.
    /// </summary>
    /// <param name="graphic">The graphic holding a geometry.</param>
    /// <returns>The geometry.</returns>
    public async Task<Geometry> Simplify(Graphic graphic)
    {
      // With no service the caller still gets a geometry, just not a simplified one.
      if (GeometryService == null) return graphic.Geometry;
      SimplifyResult result;
      try { result = await GeometryService.SimplifyTaskAsync(new[] {graphic}); }
      catch (System.Exception) { return graphic.Geometry; }
      // A failed request, or an empty or missing result, falls back to the input geometry, so a
      // non-null graphic geometry never comes back as null.
      return result != null && result.Results != null && result.Results.Count() > 0
        ? result.Results[0].Geometry
        : graphic.Geometry;
    }

    /// <summary>
    /// Attaches this input handler to a map.
    /// </summary>
    /// <param name="mapScreen">The maps screen.</param>
    public virtual void Attach(IMapScreen mapScreen)
    {
    }

    /// <summary>
    /// Detaches this input handler from a map.
    /// </summary>
    /// <param name="mapScreen">The maps screen.</param>
    public virtual void Detach(IMapScreen mapScreen)
    {
    }
  }
}
