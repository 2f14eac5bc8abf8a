using System.ComponentModel.Composition.Hosting;
using System.IO;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    internal static class CompositionExtensions
    {
        /// <summary>
        /// Adds the assemblies of a folder, and with includeSubdirectories those of each folder
        /// below it, each folder as its own catalog so that it can be removed on its own.
        /// </summary>
        public static void AddDirectory(this CompositionContainer container, string path, bool includeSubdirectories)
        {
            var catalog = (AggregateCatalog)container.Catalog;
            catalog.Catalogs.Add(new DirectoryCatalog(path));
            if (!includeSubdirectories)
                return;
            foreach (var directory in Directory.GetDirectories(path))
                container.AddDirectory(directory, true);
        }
    }
}
