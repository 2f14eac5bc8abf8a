using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config
{
    /// <summary>
    /// Chooses the map toolbar's tools among the exported map tools. Tools already on the toolbar
    /// keep their instance and settings; OK writes the choice to the map widget and refreshes the
    /// toolbar.
    /// </summary>
    internal class ToolbarDialogViewModel : DialogViewModel
    {
        private readonly MapToolbarViewModel _toolbar;

        [ImportMany("ESRI.ArcGIS.OperationsDashboard.MapTool", RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
        private List<Lazy<object, IMapToolMetadata>> MapTools { get; set; }

        public ToolbarDialogViewModel(MapToolbarViewModel toolbar)
        {
            _toolbar = toolbar;
            AttributedModelServices.ComposeParts(AddInHelper.CompositionContainer, this);
            var current = toolbar.MapWidget.MapWidget.MapTools ?? new List<MapTool>();
            Tools = new List<ToolItemViewModel>();
            foreach (var export in MapTools ?? new List<Lazy<object, IMapToolMetadata>>())
            {
                // An add-in's IMapTool is offered wrapped in a CustomTool, as the feature action
                // list wraps add-in actions in a CustomAction.
                var tool = export.Value as MapTool ?? new CustomTool(export.Value);
                var existing = current.FirstOrDefault(t => ToolType(t) == ToolType(tool));
                Tools.Add(new ToolItemViewModel(existing ?? tool, export.Metadata.DisplayName, existing != null));
            }
            // Tools that no export describes (add-in tools, custom tools of absent add-ins) stay as they are.
            foreach (var tool in current.Where(t => !Tools.Any(i => i.Tool == t)))
                Tools.Add(new ToolItemViewModel(tool, tool.GetType().Name, true));
        }

        public IList<ToolItemViewModel> Tools { get; private set; }

        // A custom tool is matched by the add-in tool it wraps.
        private static Type ToolType(MapTool tool)
        {
            var custom = tool as CustomTool;
            return custom != null && custom.Adapter != null ? custom.Adapter.Visual.GetType() : tool.GetType();
        }

        public override void Ok()
        {
            _toolbar.MapWidget.MapWidget.MapTools = Tools.Where(t => t.IsIncluded).Select(t => t.Tool).ToList();
            _toolbar.UpdateTools();
            base.Ok();
        }
    }

    internal class ToolItemViewModel : ViewModel
    {
        private bool _isIncluded;

        public ToolItemViewModel(MapTool tool, string displayName, bool isIncluded)
        {
            Tool = tool;
            DisplayName = displayName;
            _isIncluded = isIncluded;
        }

        public MapTool Tool { get; private set; }

        public string DisplayName { get; private set; }

        public bool IsIncluded
        {
            get { return _isIncluded; }
            set { SetProperty(ref _isIncluded, value, "IsIncluded"); }
        }
    }
}
