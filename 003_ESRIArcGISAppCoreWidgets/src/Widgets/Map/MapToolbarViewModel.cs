/*
 * Keeps the toolbar's wrapper view models in Tools, built from the widget's MapTools list. Null
 * tools, custom tools without an adapter visual, and add-in tools without add-in info are skipped,
 * and each remaining tool is wrapped by WrapperFactory. The _toolsActivated flag activates the
 * tools only once, until DeactivateTools runs; Deactivate clears only Active. UpdateTools
 * reconciles Tools with the current list, keeping existing wrappers and deactivating the ones that
 * dropped out. ShowToolbar is true whenever there are tools or the operation is in configuring
 * mode.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Holds the toolbar's tool wrappers and activates them once per map.
    /// </summary>
    class MapToolbarViewModel : ViewModel, IScreen
    {
        bool _toolsActivated;

        public MapToolbarViewModel(MapWidgetViewModel mapWidget)
        {
            MapWidget = mapWidget;

            Tools =  new ObservableCollection<MapToolViewModel>();

            // Runs before the CollectionChanged subscription, so the initial adds raise no
            // ShowToolbar notifications.
            LoadTools();

            Tools.CollectionChanged += Tools_CollectionChanged;
            if (OperationViewModel.Instance != null)
                OperationViewModel.Instance.PropertyChanged += OperationView_PropertyChanged;
        }

        public MapWidgetViewModel MapWidget { get; private set; }

        private void Tools_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(() => ShowToolbar);
        }

        private void OperationView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyNameIs(() => OperationViewModel.Instance.IsConfiguring))
                return;
            NotifyPropertyChanged(() => ShowToolbar);
        }

        public bool ShowToolbar
        {
            get
            {
                // Keeps the empty toolbar visible while configuring, so tools can still be added.
                return Tools.Count > 0 || OperationViewModel.Instance.IsConfiguring;
            }
        }


        public void Activate()
        {
            ActivateTools();
            Active = true;
        }

        private void ActivateTools()
        {
            // Tools are activated once per map (DeactivateTools); Deactivate clears Active but
            // leaves tools active.
            if (_toolsActivated)
                return;

            foreach (var tool in Tools)
            {
                tool.Activate();
            }

            _toolsActivated = true;
        }

        public void Deactivate()
        {
            Active = false;
        }

        // Takes the tools off the map they were activated on; the next Activate activates them again.
        internal void DeactivateTools()
        {
            if (!_toolsActivated)
                return;

            foreach (var tool in Tools)
            {
                tool.Deactivate();
            }

            _toolsActivated = false;
        }

        private bool Active { get; set; }

        private void LoadTools()
        {
            if (MapWidget.MapWidget.MapTools == null)
                return;

            foreach (var tool in MapWidget.MapWidget.MapTools)
            {
                // && binds tighter than ||, so a tool is skipped when it is null, or when it is a
                // CustomTool whose Adapter or Adapter.Visual is null.
                if (tool == null || tool is CustomTool && (((((CustomTool)tool).Adapter == null) || (((CustomTool)tool).Adapter.Visual == null))))
                    continue;

                if (tool is AddinTool && (((AddinTool)tool).AddinInfo == null))
                    continue;
                
                MapToolViewModel mapTool = WrapperFactory.CreateWrapper<MapToolViewModel>(MapWidget, tool);
                // CreateWrapper can return null; such tools are left out of Tools.
                if (mapTool != null)
                {
                    Tools.Add(mapTool);
                }
            }
        }

        internal void UpdateTools()
        {
            if (MapWidget.MapWidget == null || MapWidget.MapWidget.MapTools == null)
            {
                // Every wrapper is deactivated and Tools is emptied. _toolsActivated is left as it
                // is, so tools added later are activated as soon as they are created if it is
                // still set.
                foreach (MapToolViewModel mapToolVM in Tools)
                {
                    mapToolVM.Deactivate();
                }
                Tools.Clear();
                return;
            }

            // Existing wrappers are indexed by their tool so that unchanged tools keep their
            // wrapper and its state.
            var oldToolViewModels = Tools.ToDictionary(t => t.Tool);
            Tools.Clear();
            foreach (MapTool tool in MapWidget.MapWidget.MapTools)
            {
                if (tool == null || tool is CustomTool && (((((CustomTool)tool).Adapter == null) || (((CustomTool)tool).Adapter.Visual == null))))
                    continue;

                if (tool is AddinTool && (((AddinTool)tool).AddinInfo == null))
                    continue;

                MapToolViewModel mapToolVM;
                if (!oldToolViewModels.TryGetValue(tool, out mapToolVM))
                {
                    mapToolVM = WrapperFactory.CreateWrapper<MapToolViewModel>(MapWidget, tool);
                    if (mapToolVM == null)
                        continue;
                    // Only new wrappers need activating here; reused ones keep whatever activation
                    // they already had.
                    if (_toolsActivated)
                        mapToolVM.Activate();
                }
                Tools.Add(mapToolVM);
                // Whatever remains in the dictionary is the set of dropped tools. For example, old
                // tools A and B with new tools B and C: B is reused, C is created, and A is
                // deactivated below.
                oldToolViewModels.Remove(tool);
            }
            foreach (MapToolViewModel mapToolVM in oldToolViewModels.Values)
            {
                mapToolVM.Deactivate();
            }
        }

        public ObservableCollection<MapToolViewModel> Tools { get; private set; }

        public void Configure()
        {
            var toolbarDlg = new ToolbarDialogViewModel(this);
            bool? ok = DialogManager.ShowDialog(toolbarDlg, this);
            // Only an explicit true from the dialog marks the operation modified; false or null
            // leaves it unchanged.
            if (ok.GetValueOrDefault() && ok == true)
                OperationViewModel.Instance.Modified = true;
        }
    }
}
