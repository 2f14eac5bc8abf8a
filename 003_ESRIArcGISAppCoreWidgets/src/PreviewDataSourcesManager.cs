/*
 * Caches one preview data source per parent data source Id in a static dictionary shared by all
 * callers. GetPreviewDataSource returns the cached entry, or creates, fills and stores a new one.
 * Filling keeps at most the first ten features from the parent's unfiltered query. Remove drops
 * one entry and Reset clears them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets
{
  /// <summary>
  /// Provides cache of preview datasources for main datasources
  /// </summary>
  internal static class PreviewDataSourcesManager
  {
    private static Dictionary<string, PreviewDataSource> _previewDataSources = new Dictionary<string, PreviewDataSource>();

    public static async Task<PreviewDataSource> GetPreviewDataSource(DataSource dataSource)
    {
      if (dataSource == null)
        return null;

      PreviewDataSource previewDataSource;

      if (_previewDataSources.TryGetValue(dataSource.Id, out previewDataSource))
      {
        // An entry whose earlier fill left Data null, because the parent was broken or the result
        // was canceled or empty, is refilled on each request.
        if (previewDataSource.Data == null)
          await UpdatePreviewDataSource(previewDataSource);

        return previewDataSource; // returns item from cache
      }

      // Else not found, create new one:
      previewDataSource = new PreviewDataSource { ParentDataSource = dataSource };
      await UpdatePreviewDataSource(previewDataSource);

      // The entry is stored even when Data is still null, so later calls retry the fill.
      _previewDataSources[dataSource.Id] = previewDataSource;

      return previewDataSource;
    }

    public static void Remove(DataSource datasource)
    {
      // Removing an Id that is not cached does nothing.
      if (_previewDataSources.ContainsKey(datasource.Id))
      {
        _previewDataSources.Remove(datasource.Id);
      }
    }

    public static void Reset()
    {
      _previewDataSources.Clear();
    }

    private static async Task UpdatePreviewDataSource(PreviewDataSource previewDataSource)
    {
      if (previewDataSource.ParentDataSource.IsBroken)
        return;

      var result = await previewDataSource.ParentDataSource.ExecuteQuery();

      if (result.Canceled)
        return;

      // A broken parent, a canceled result or an empty result leaves Data unchanged. Otherwise 25
      // features, for example, keep only the first 10 in the parent's order.
      if (result.Features != null && result.Features.Count > 0)
        previewDataSource.Data = result.Features.Take(10).ToList();
    }
  }
}
