/*
 * Sets the selection on feature layers from object ids, a geometry or an attribute query, and
 * starts following a point feature on the map. Each selection path selects graphics already in the
 * layer directly. Ids that are not found are fetched with geometry from the parent data source,
 * added to the layer and selected. While this runs, _ignoreSelectionChanged is raised, and it is
 * cleared before OperationViewModel.Instance.UpdateDataSource is told about the data source.
 * FollowFeature checks that the layer can be reached and holds points, records the followed
 * feature, then draws one highlight graphic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Toolkit;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using System.Windows;
using ESRI.ArcGIS.Client.Bing;
using Color = System.Windows.Media.Color;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
  using Query = ESRI.ArcGIS.AppCore.Widgets.Query;
  internal partial class MapWidgetViewModel : WidgetViewModel, IMapScreen
  {
    /// <summary>
    /// Callers cannot await this async void method. A data source that is not in
    /// ProvidedSelectionDataSources is ignored without notice.
    /// </summary>
    public async void SelectGraphics(FeatureSelectionDataSource dataSource, IEnumerable<int> objectIds)
    {
      if (!ProvidedSelectionDataSources.Contains(dataSource))
        return;

      // The flag is raised before ClearSelection, so the clear and each Select below are treated
      // as programmatic changes.
      _ignoreSelectionChanged = true;
      dataSource.FeatureLayer.ClearSelection();

      //first, select those graphics already existing
      var ids = new List<int>(objectIds);
      // The loop walks the original sequence and removes found ids from the copy. Example:
      // objectIds {1,2,3} with only 2 in the layer leaves ids {1,3} to query.
      foreach (var id in objectIds)
      {
        var g = dataSource.FeatureLayer.FindGraphic(id);
        if (g != null)
        {
          g.Select();
          ids.Remove(id);
        }
      }

      //then, select non-existing graphics, and load them in graphic layer as well
      if (ids.Count > 0)
      {
        // Any earlier selection query still running is cancelled, so only the latest request goes
        // on to add graphics.
        if (_selectionQuery != null) _selectionQuery.Cancel();
        _selectionQuery = new Query { ReturnGeometry = true };
        var queryResult = await dataSource.ParentDataSource.ExecuteQueryObjectIDs(ids.ToArray(), _selectionQuery);
        _selectionQuery = null;
        // A cancelled result returns before any graphic is added or UpdateDataSource is called.
        if (queryResult.Canceled)
        {
          // A failed query (one with an error) must not leave later selection changes ignored.
          if (queryResult.Error != null) _ignoreSelectionChanged = false;
          return;
        }

        foreach (var feature in queryResult.Features)
        {
          try
          {
            // A feature that cannot be added to the layer is skipped and stays unselected.
            dataSource.FeatureLayer.Graphics.Add(feature);
          }
          catch (Exception)
          {
            continue;
          }
          feature.Select();
        }
      }

      _ignoreSelectionChanged = false;
      OperationViewModel.Instance.UpdateDataSource(dataSource);
    }

    public async Task SelectGraphics(Geometry geometry, CancellationToken cancellationToken)
    {
      // Only visible layers are used, one after another, and each call clears that layer's
      // previous selection.
      foreach (var dataSource in ProvidedSelectionDataSources.Where(d => d.FeatureLayer != null && d.FeatureLayer.Visible))
      {
        await SelectGraphics(dataSource, geometry, cancellationToken, true);
      }
    }

    public async Task SelectGraphics(DataSource dataSource, Geometry geometry, CancellationToken cancellationToken, bool clearSelection)
    {
      // This returns before the flag is touched, so a hidden or missing layer changes nothing.
      if (dataSource.FeatureLayer == null || !dataSource.FeatureLayer.Visible) return;

      var graphics = await FindGraphics(dataSource, geometry, cancellationToken);

      // If cancellation arrives after the search, the existing selection is left as it was.
      if (cancellationToken.IsCancellationRequested) return;

      _ignoreSelectionChanged = true;
      // With clearSelection false, the found graphics are added to the current selection.
      if (clearSelection) dataSource.FeatureLayer.ClearSelection();
      if (graphics != null)
        foreach (var graphic in graphics.Where(g => g != null))
          graphic.Select();

      _ignoreSelectionChanged = false;
      OperationViewModel.Instance.UpdateDataSource(dataSource);
    }

    public async Task SelectGraphics(DataSource dataSource, ESRI.ArcGIS.Client.Tasks.Query query, CancellationToken cancellationToken)
    {
      if (dataSource.FeatureLayer == null || !dataSource.FeatureLayer.Visible || !ProvidedSelectionDataSources.Contains(dataSource))
        return;

      // The first request asks only for the object id field without geometry, which is enough to
      // match graphics already loaded.
      query.OutFields = new OutFields { dataSource.ObjectIdField };
      query.ReturnGeometry = false;
      var featureSet = await dataSource.ParentDataSource.ExecuteQuery(query, cancellationToken);

      _ignoreSelectionChanged = true;
      dataSource.FeatureLayer.ClearSelection();

      // An empty result still leaves the layer cleared and notifies the operation view.
      if (featureSet == null || featureSet.Features == null || featureSet.Features.Count <= 0)
      {
        _ignoreSelectionChanged = false;
        OperationViewModel.Instance.UpdateDataSource(dataSource);
        return;
      }

      // first, select those graphics already existing
      Func<Graphic, int> getId = feature =>
       {
         // The cast needs the attribute to hold a boxed int; any other type throws here.
         var id = (int)feature.Attributes[dataSource.ObjectIdField];
         return id;
       };

      var oids = featureSet.Features.Select(getId).ToList();
      // reversed starts as a copy of all ids and ends up with only those not found in the layer.
      var reversed = oids.ToList();
      foreach (var oid in oids)
      {
        var g = dataSource.FeatureLayer.FindGraphic(oid);
        if (g == null)
          continue;

        g.Select();
        reversed.Remove(oid);
      }

      //then, select non-existing graphics, and load them in graphic layer as well
      if (reversed.Count > 0)
      {
        // The caller's query object is reused. ObjectIDs narrows it to the missing ids, and all
        // fields plus geometry make the added graphics complete.
        query.ReturnGeometry = true;
        query.OutFields = new OutFields { "*" };
        query.ObjectIDs = reversed.ToArray();
        FeatureSet queryFeature;
        try
        {
          queryFeature = await dataSource.ParentDataSource.ExecuteQuery(query, cancellationToken);
        }
        catch (Exception e) when (!(e is OperationCanceledException))
        {
          // A failed query must not leave later selection changes ignored.
          _ignoreSelectionChanged = false;
          // The rethrow keeps the original exception after the flag is cleared.
          throw;
        }
        if (queryFeature != null && queryFeature.Features != null)
        foreach (var feature in queryFeature.Features)
        {
          try
          {
            dataSource.FeatureLayer.Graphics.Add(feature);
          }
          catch
          {
            continue;
          }
          feature.Select();
        }
      }
      _ignoreSelectionChanged = false;
      OperationViewModel.Instance.UpdateDataSource(dataSource);
    }

    public async Task<bool> FollowFeature(DataSource dataSource, Graphic feature)
    {
      var featureLayer = dataSource.FeatureLayer;
      if (featureLayer == null) return false;

      // The dynamic source is either the data source itself or its parent. Its web map layer, its
      // map layer and the sublayer in the service info must all exist.
      var dynamicDataSource = dataSource as DynamicMapServiceDataSource;
      if (dynamicDataSource == null)
        dynamicDataSource = GetParentDynamicMapServiceDataSource(dataSource);
      if (dynamicDataSource != null)
      {
        var webMap = WebMap.FindLayer(dynamicDataSource.LayerId);
        if (webMap == null) return false;

        var arcgisDynamicLayer = Map.FindLayer(webMap.Id) as ArcGISDynamicMapServiceLayer;
        if (arcgisDynamicLayer == null) return false;

        var featureService = await FeatureService.GetServiceInfo(arcgisDynamicLayer.Url);

        var layer = featureService.Layers.FirstOrDefault(l => l.Id == dynamicDataSource.SubLayerId);
        if (layer == null) return false;
      }
      else
      {
        // Without a dynamic source, the feature layer must already be one of the map's layers.
        if (!Layers.Contains(featureLayer)) return false;
      }
      // Only point layers can be followed.
      if (featureLayer.LayerInfo.GeometryType != GeometryType.Point) return false;


      // The layer is recorded before the feature lookup, so it stays set even if FindGraphic
      // returns null.
      FollowedFeatureLayer = featureLayer;
      FollowedFeature = await FindGraphic(featureLayer, feature);
      if (FollowedFeature == null) return false;
      var feedback = new Graphic()
      {
        Geometry = FollowedFeature.Geometry,
        Symbol = AppResources.Dictionary["FollowedFeatureHighlightSymbol"] as Symbol
      };
      // The feedback layer is cleared first, so only one highlight shows at a time.
      FollowedFeatureFeedbackGraphicLayer.Graphics.Clear();
      FollowedFeatureFeedbackGraphicLayer.Graphics.Add(feedback);
      return ResumeFollowingFeature();
    }
  }
}
