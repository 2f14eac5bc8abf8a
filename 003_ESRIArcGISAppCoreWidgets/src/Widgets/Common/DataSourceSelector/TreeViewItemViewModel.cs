using System.Collections.ObjectModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
    /// <summary>
    /// A node of the data source tree. Selecting a node calls ItemSelected.
    /// </summary>
    internal abstract class TreeViewItemViewModel : ViewModel
    {
        private bool _isExpanded;
        private bool _isSelected;

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            Parent = parent;
            Children = new ObservableCollection<TreeViewItemViewModel>();
        }

        public TreeViewItemViewModel Parent { get; private set; }

        public ObservableCollection<TreeViewItemViewModel> Children { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value, "IsExpanded"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (SetProperty(ref _isSelected, value, "IsSelected") && value)
                    ItemSelected();
            }
        }

        protected virtual void ItemSelected()
        {
        }
    }

    /// <summary>
    /// A map service node that groups the service's layers.
    /// </summary>
    internal class ServiceDataViewModel : TreeViewItemViewModel
    {
        public ServiceDataViewModel(string name)
            : base(null, false)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A group layer node of a map service.
    /// </summary>
    internal class GroupDataLayerViewModel : TreeViewItemViewModel
    {
        public GroupDataLayerViewModel(TreeViewItemViewModel parent, string name)
            : base(parent, false)
        {
            Name = name;
        }

        public string Name { get; private set; }

        // Nested groups read outermost first, e.g. "A - B".
        public string GetDisplayName()
        {
            var parentGroup = Parent as GroupDataLayerViewModel;
            return parentGroup != null ? parentGroup.GetDisplayName() + " - " + Name : Name;
        }
    }
}
