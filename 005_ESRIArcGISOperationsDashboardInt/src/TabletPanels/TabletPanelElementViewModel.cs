/*
 * Exposes one slot of a tablet panel to the view: whether its widget can be configured or
 * enlarged, and its role in a widget move. Every flag is computed on read from the slot's
 * container and from the TabletOperationViewModel taken from MainViewModel.Instance, so nothing is
 * cached. The constructor listens to that operation's PropertyChanged and re-raises the flags that
 * depend on IsConfiguring or MovingWidget, and the WidgetContainer setter re-raises all four.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels
{
    internal class TabletPanelElementViewModel : ViewModel
    {
        private WidgetContainerViewModel _widgetContainer;

        public TabletPanelElementViewModel()
        {
            // The subscription is made against whichever operation is current when this element is
            // constructed.
            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
            opView.PropertyChanged += opView_PropertyChanged;
        }

        void opView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;

            // CanConfigure and CanEnlarge both depend on IsConfiguring here.
            if (e.PropertyNameIs(() => opView.IsConfiguring))
            {
                NotifyPropertyChanged(() => CanConfigure);
                NotifyPropertyChanged(() => CanEnlarge);
            }

            // A move in progress changes both flags: the moving slot reports IsMoving, the other
            // slots report ShowSwap.
            if (e.PropertyNameIs(() => opView.MovingWidget))
            {
                NotifyPropertyChanged(() => IsMoving);
                NotifyPropertyChanged(() => ShowSwap);
            }
        }

        public WidgetContainerViewModel WidgetContainer
        {
            get
            {
                return _widgetContainer;
            }
            set
            {
                // All four flags read WidgetContainer, so each is re-announced after it changes,
                // including when it is set to null.
                SetProperty(ref _widgetContainer, value, () => WidgetContainer);
                NotifyPropertyChanged(() => CanConfigure);
                NotifyPropertyChanged(() => IsMoving);
                NotifyPropertyChanged(() => ShowSwap);
                NotifyPropertyChanged(() => CanEnlarge);
            }
        }

        public bool IsMoving
        {
            get
            {
                if (WidgetContainer == null)
                {
                    return false;
                }

                var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
                // Compares the operation's moving container with this slot's container using ==,
                // so only the slot holding that container reports true.
                if (opView.MovingWidget == WidgetContainer)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ShowSwap
        {
            get
            {
                // True only on slots other than the moving one while a move is active; an empty
                // slot counts too, since IsMoving is false for it while MovingWidget is not null.
                if (IsMoving)
                {
                    return false;
                }

                var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
                if (opView.MovingWidget == null)
                {
                    return false;
                }

                return true;
            }
        }

        public bool CanConfigure
        {
            get
            {
                if (WidgetContainer == null)
                {
                    return false;
                }

                var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
                return opView.IsConfiguring;
            }
        }

        public bool CanEnlarge
        {
            get
            {
                if (WidgetContainer == null)
                {
                    return false;
                }
                var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
                // Both conditions must hold: an enlargeable widget still returns false while
                // IsConfiguring is true.
                return WidgetContainer.Widget.CanEnlarge && !opView.IsConfiguring;
            }
        }
    }
}
