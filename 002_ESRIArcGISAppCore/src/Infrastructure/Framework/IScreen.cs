/*
 * Declares a screen contract of two parameterless calls, Activate and Deactivate.
 */
namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    public interface IScreen
    {
        void Activate();
        void Deactivate();
    }
}
