using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
  /// <summary>
  /// Represents the view model of the widget depending on other widget or datasource.
  /// </summary>
  internal class DependentWidgetViewModel : ViewModel
  {
    /// <summary>
    /// Copies caption and image once, so the dialog shows a snapshot that does not follow later
    /// widget changes.
    /// </summary>
    public DependentWidgetViewModel(WidgetViewModel widget)
    {
      Caption = widget.Caption;
      ImagePath = widget.ImagePath;
    }


    public string Caption { get; private set; }

    public string ImagePath { get; private set; }
  }
}
