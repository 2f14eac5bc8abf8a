using System.Collections.Generic;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart
{
  /// <summary>
  /// One slice of a chart. Clicking it runs the widget's click action on the slice's features,
  /// unless actions are off (as in a configuration preview).
  /// </summary>
  internal class ChartDataElementViewModel : ViewModel
  {
    private readonly ChartDataElement _element;
    private readonly bool _canExecuteActions;
    private readonly string _dataSourceId;
    private readonly FeatureActionViewModel _clickFeatureAction;

    public ChartDataElementViewModel(ChartDataElement element, bool canExecuteActions, string dataSourceId,
      FeatureActionViewModel clickFeatureAction, List<FeatureActionViewModel> featureActions)
    {
      _element = element;
      _canExecuteActions = canExecuteActions;
      _dataSourceId = dataSourceId;
      _clickFeatureAction = clickFeatureAction;
      FeatureActions = featureActions;
    }

    public string Label
    {
      get { return _element.Label; }
    }

    /// <summary>
    /// Read when the chart draws, so an "other" slice shows the total it was given after wrapping.
    /// </summary>
    public double Value
    {
      get { return _element.Value; }
    }

    /// <summary>
    /// The colour the chart's colour ramp gave the slice.
    /// </summary>
    public Brush Brush
    {
      get { return new SolidColorBrush(_element.Color); }
    }

    /// <summary>
    /// The actions offered on the slice's features.
    /// </summary>
    public List<FeatureActionViewModel> FeatureActions { get; private set; }

    public void Click()
    {
      ExecuteAction(_clickFeatureAction);
    }

    public void ExecuteAction(FeatureActionViewModel featureAction)
    {
      if (!_canExecuteActions || featureAction == null || _element.Graphics == null)
        return;

      var dataSource = OperationViewModel.Instance.FindDataSource(_dataSourceId);
      if (featureAction.CanExecute(dataSource, _element.Graphics))
        featureAction.Execute(dataSource, _element.Graphics);
    }
  }
}
