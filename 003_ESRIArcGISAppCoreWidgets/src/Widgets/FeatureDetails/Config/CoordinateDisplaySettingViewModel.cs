/*
 * Exposes a widget's coordinate notation and show-coordinates flag for binding, passing reads and
 * writes straight to the widget and re-raising the widget's change notifications under its own
 * property names. Configure opens a notation dialog owned by the parent dialog, seeded with the
 * current notation, and applies the chosen notation only on a true result.
 */
using System.Linq.Expressions;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config
{
  internal class CoordinateDisplaySettingViewModel : ViewModel
  {
    private readonly FeatureDetailsDialogViewModel _parent;
    private readonly FeatureDetailsWidget _widget;

    public CoordinateDisplaySettingViewModel(FeatureDetailsDialogViewModel parent, FeatureDetailsWidget widget)
    {
      _parent = parent;
      _widget = widget;
      _widget.PropertyChanged += OnWidgetPropertyChanged;
    }

    private void OnWidgetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Maps each widget property name to the matching property here so bindings refresh.
      if(e.PropertyNameIs(() => _widget.CoordinateNotation))
        NotifyPropertyChanged(() => CoordinateNotation);
      if(e.PropertyNameIs(() => _widget.ShowCoordinates))
        NotifyPropertyChanged(() => ShowCoordinates);
    }

    public FeatureDetailsWidget Widget
    {
      get { return _widget; }
    }
    public CoordinateNotation CoordinateNotation
    {
      get { return _widget.CoordinateNotation; }
      set { _widget.CoordinateNotation = value; }
    }

    public bool ShowCoordinates
    {
      get { return _widget.ShowCoordinates; }
      set { _widget.ShowCoordinates = value; }
    }

    public void Configure()
    {
      var dialogViewModel = new CoordinateDisplayDialogViewModel(CoordinateNotation);
      var result = DialogManager.ShowDialog(dialogViewModel, _parent);
      // A false or null result leaves the notation unchanged.
      if(result != true)
        return;
      // Assigns through the property, so the new value lands on the widget.
      CoordinateNotation = dialogViewModel.SelectedNotation.CoordinateNotation;
    }
  }
}
