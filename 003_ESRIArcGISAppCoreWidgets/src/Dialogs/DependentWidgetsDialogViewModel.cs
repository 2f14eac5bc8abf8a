/*
 * Builds the content of a dialog that warns about removing a widget or a data source on which
 * other widgets depend. Each constructor sets a title and a message formatted with the removed
 * item's caption or name. It then wraps every dependent widget in a DependentWidgetViewModel that
 * copies that widget's caption and image path.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using System.Collections.Generic;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
  /// <summary>
  /// Represents the view model of the dialog used to remove dependent widgets from the document.
  /// </summary>
  internal class DependentWidgetsDialogViewModel : DialogViewModel
  {
    public DependentWidgetsDialogViewModel(WidgetViewModel widget, IEnumerable<WidgetViewModel> dependentWidgets)
    {
      Title = Resources.Localization.StringResources.RemoveWidget;
      Message = string.Format(Resources.Localization.StringResources.RemoveDependentWidgetFormat, widget.Caption);

      // The list is filled once at construction. An empty sequence gives an empty list, and a null
      // sequence makes the foreach throw.
      DependentWidgets = new List<DependentWidgetViewModel>();
      foreach (var dependentWidget in dependentWidgets)
      {
        DependentWidgets.Add(new DependentWidgetViewModel(dependentWidget));
      }
    }

    /// <summary>
    /// Same steps as the widget constructor, but the title and message refer to a data source and
    /// use its Name.
    /// </summary>
    public DependentWidgetsDialogViewModel(DataSource dataSource, IEnumerable<WidgetViewModel> dependentWidgets)
    {
      Title = Resources.Localization.StringResources.RemoveDataSource;
      Message = string.Format(Resources.Localization.StringResources.RemoveDependentDataSourceFormat, dataSource.Name);

      DependentWidgets = new List<DependentWidgetViewModel>();
      foreach (var dependentWidget in dependentWidgets)
      {
        DependentWidgets.Add(new DependentWidgetViewModel(dependentWidget));
      }
    }


    public string Title { get; private set; }

    public string Message { get; private set; }

    public IList<DependentWidgetViewModel> DependentWidgets { get; private set; }
  }
}
