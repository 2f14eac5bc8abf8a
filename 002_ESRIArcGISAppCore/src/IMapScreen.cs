using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore
{
    // A screen showing a map, whose input an InputHandler takes over while set.
    public interface IMapScreen
    {
        Map Map { get; }
        InputHandlers.InputHandler InputHandler { get; set; }
    }
}
