/*
 * Adapts a CustomWidget to the widget view-model contract by forwarding activation, configuration
 * and data-source events to the widget's Adapter. Activation, capability queries and MapConsumer
 * guard against a null Adapter, doing nothing or reporting false or null. Configure,
 * DataSourceUpdated and DataSourceRemoved call the Adapter directly. A successful Configure copies
 * the Adapter's caption onto the widget.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Custom
{
  /// <summary>
  /// View model for <see cref="CustomWidgetView"/>.
  /// </summary>
  internal class CustomWidgetViewModel : WidgetViewModel
  {
    public CustomWidgetViewModel(CustomWidget widget)
    {
      Widget = widget;
      // The id is given to the model (new or loaded); the add-in's widget gets the same one.
      if (widget.Adapter != null)
        widget.Adapter.Id = widget.Id;
    }

    public CustomWidget CustomWidget { get { return (Widget as CustomWidget); } }

    public override void Activate()
    {
      if (CustomWidget.Adapter != null)
        CustomWidget.Adapter.Activate();
    }

    public override void Deactivate()
    {
      if (CustomWidget.Adapter != null)
        CustomWidget.Adapter.Deactivate();
    }

    public override bool CanConfigure
    {
      get
      {
        return (CustomWidget.Adapter != null && CustomWidget.Adapter.CanConfigure);
      }
    }

    public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
    {
      // The caption is copied only on success, so a cancelled or failed configuration leaves the
      // widget's caption unchanged.
      var succeeded = CustomWidget.Adapter.Configure(owner, dataSources);
      if (succeeded)
        CustomWidget.Caption = CustomWidget.Adapter.Caption;

      return succeeded;
    }

    public override bool IsDataSourceConsumer
    {
      get
      {
        return (CustomWidget.Adapter != null && CustomWidget.Adapter.IsDataSourceConsumer);
      }
    }

    // Without an adapter (its add-in is missing) the widget consumes no data source.
    public override string[] DataSourceIds { get { return CustomWidget.Adapter == null ? base.DataSourceIds : CustomWidget.Adapter.DataSourceIds; } }

    public override void DataSourceUpdated(DataSource dataSource)
    {
      CustomWidget.Adapter.DataSourceUpdated(dataSource);
      // The first update marks the view model initialized; the Adapter sees the source before the
      // base class does.
      if (!IsInitialized)
        IsInitialized = true;

      base.DataSourceUpdated(dataSource);

    }

    public override void DataSourceRemoved(DataSource dataSource)
    {
      // The Adapter is notified before the base class handles the removal.
      CustomWidget.Adapter.DataSourceRemoved(dataSource);

      base.DataSourceRemoved(dataSource);
    }

    public override string MapConsumer
    {
      get
      {
        // Without an adapter there is no map consumer, so null is returned.
        return (CustomWidget.Adapter == null ? null : CustomWidget.Adapter.MapConsumer);
      }
    }
  }
}
