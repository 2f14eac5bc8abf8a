/*
 * Adapts a feature layer, its popup configuration and its field list to the DataSource contract.
 * The constructor stores all three, the property overrides return the stored values unchanged, and
 * both query overrides forward to inherited feature-layer query helpers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets
{
  internal class FeaturePopupDataSource : DataSource
  {
    private readonly PopupInfo _popupInfo;
    private readonly IList<Field> _fields;

    public FeaturePopupDataSource(PopupInfo popupInfo, IList<Field> fields, FeatureLayer featureLayer)
    {
      FeatureLayer = featureLayer;
      _popupInfo = popupInfo;
      _fields = fields;
    }

    #region DataSource

    public override IList<Field> Fields
    {
      get { return _fields; }
    }

    public override PopupInfo PopupInfo
    {
      get { return _popupInfo; }
    }

    public override Task<QueryResult> ExecuteQuery(Query query = null)
    {
      // The query defaults to null and is forwarded as is, with a null first argument.
      return ExecuteFeatureLayerQuery(null, query);
    }

    public override Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
    {
      return ExecuteFeatureLayerQueryStatistic(statistic, query);
    }

    #endregion DataSource
  }
}
