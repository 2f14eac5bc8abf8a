/*
 * Singleton facade over the operation that is currently loaded. The instance exists only while
 * MainViewModel has an operation, and it is thrown away when that operation changes, so the next
 * access to Instance builds a new one. Its Widgets collection mirrors the operation's widget
 * containers, mapping each inner widget to its facade through FacadeFactory. It also reports the
 * widget text size setting as a TextSizeMode, raises an event when that setting changes, and looks
 * up data sources together with the widget that provides each of them.
 */
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// Part of Operations Dashboard extension point.
    /// </summary>
    public class OperationsDashboard
    {
        /// <summary>
        /// Reset to null by the static MainViewModel handler whenever the operation changes.
        /// </summary>
        private static OperationsDashboard _instance;
        /// <summary>
        /// Only this class changes this collection; callers see it through the read-only Widgets
        /// wrapper, which reflects every change made here.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<IWidget> _widgets =
            new System.Collections.ObjectModel.ObservableCollection<IWidget>();

        private OperationsDashboard()
        {
            Widgets = new System.Collections.ObjectModel.ReadOnlyObservableCollection<IWidget>(_widgets);
            var internalOperation = OperationViewModel.Instance as Internal.OperationViewModel;
            // Widgets that already exist are copied before the class subscribes to changes, so
            // each container's widget is added once.
            foreach (WidgetContainerViewModel container in internalOperation.WidgetContainers)
            {
                _widgets.Add(FacadeFactory.Instance.FindWidget(container.Widget));
            }
            internalOperation.WidgetContainers.CollectionChanged += WidgetContainers_CollectionChanged;
            ESRI.ArcGIS.AppCore.Widgets.Infrastructure.AppSettings.Current.PropertyChanged += Current_PropertyChanged;
        }

        void Current_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to WidgetTextSize raises TextSizeModeChanged; other setting changes
            // are ignored.
            if (e.PropertyNameIs(() => ESRI.ArcGIS.AppCore.Widgets.Infrastructure.AppSettings.Current.WidgetTextSize))
            {
                // The event starts with an empty delegate, so raising it needs no null check.
                TextSizeModeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs once before the type is first used, so the reset handler is in place before any
        /// instance is created.
        /// </summary>
        static OperationsDashboard()
        {
            ESRI.ArcGIS.OperationsDashboard.Internal.MainViewModel.Instance.PropertyChanged += MainViewModel_PropertyChanged;
        }

        static void MainViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var mainVM = sender as ESRI.ArcGIS.OperationsDashboard.Internal.MainViewModel;
            if (e.PropertyNameIs(() => mainVM.Operation))
            {
                // After this, Instance returns null if no operation is loaded, or builds a fresh
                // facade for the new operation.
                _instance = null;
            }
        }

        private void WidgetContainers_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Replace change carries both lists, and additions are applied before removals; a
            // notification that carries neither list leaves _widgets as it is.
            if (e.NewItems != null)
                foreach (WidgetContainerViewModel container in e.NewItems)
                {
                    _widgets.Add(FacadeFactory.Instance.FindWidget(container.Widget));
                }
            if (e.OldItems != null)
                foreach (WidgetContainerViewModel container in e.OldItems)
                {
                    // Remove matches by Equals, so the entry is removed only if the facade
                    // returned here equals the one added earlier.
                    _widgets.Remove(FacadeFactory.Instance.FindWidget(container.Widget));
                }
        }

        /// <summary>
        /// Gets instance of singleton OperationsDashboard class.
        /// </summary>
        public static OperationsDashboard Instance
        {
            get
            {
                // Callers must expect null whenever no operation is loaded.
                if (Internal.MainViewModel.Instance.Operation == null)
                {
                    return null;
                }

                // Created on the first access after an operation loads, then reused until the
                // operation changes.
                if (_instance == null)
                {
                    _instance = new OperationsDashboard();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets the widgets in the currently loaded workspace.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<IWidget> Widgets
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the DataSources of the currently loaded workspace.
        /// </summary>
        public IEnumerable<DataSource> DataSources
        {
            get
            {
                // A new list is built on each get, so the result is a snapshot that does not
                // follow later changes.
                List<DataSource> dataSources = new List<DataSource>();
                foreach (AppCore.Widgets.DataSource source in OperationViewModel.Instance.GetDataSources())
                {
                    dataSources.Add(FacadeFactory.Instance.FindDataSource(source));
                }
                return dataSources;
            }
        }

        /// <summary>
        /// Part of Operations Dashboard extension point.
        /// </summary>
        public event EventHandler TextSizeModeChanged = delegate { };

        /// <summary>
        /// Part of Operations Dashboard extension point.
        /// </summary>
        public TextSizeMode TextSizeMode
        {
            get
            {
                return ToExternal(ESRI.ArcGIS.AppCore.Widgets.Infrastructure.AppSettings.Current.WidgetTextSize);
            }
        }

        /// <summary>
        /// Reads the setting as an enum member name: null or "" gives Small and "Large" gives
        /// Large, while "large" (Enum.Parse is case-sensitive here) or "Huge" throws
        /// ArgumentException and also falls back to Small.
        /// </summary>
        private TextSizeMode ToExternal(string textSize)
        {
            if (string.IsNullOrEmpty(textSize))
            {
                return TextSizeMode.Small;
            }
            ESRI.ArcGIS.AppCore.Widgets.Infrastructure.WidgetTextSize internalMode;
            try
            {
                internalMode = (ESRI.ArcGIS.AppCore.Widgets.Infrastructure.WidgetTextSize)Enum.Parse(typeof(ESRI.ArcGIS.AppCore.Widgets.Infrastructure.WidgetTextSize), textSize);
                switch (internalMode)
                {
                    case ArcGIS.AppCore.Widgets.Infrastructure.WidgetTextSize.Small:
                        return TextSizeMode.Small;
                    case ArcGIS.AppCore.Widgets.Infrastructure.WidgetTextSize.Medium:
                        return TextSizeMode.Medium;
                    case ArcGIS.AppCore.Widgets.Infrastructure.WidgetTextSize.Large:
                        return TextSizeMode.Large;
                    default:
                        // Reached when the parsed value is not one of the three named members, for
                        // example a numeric string with no matching member.
                        return TextSizeMode.Small;
                }
            }
            catch (ArgumentException)
            {
                return TextSizeMode.Small;
            }
        }

        /// <summary>
        /// Gets the Widget corresponding to the specified DataSource.
        /// Returns null if no match is found.
        /// This method is for Operations Dashboard extension purposes.
        /// </summary>
        public IWidget FindWidget(DataSource dataSource)
        {
            // Widgets are checked in order, and only those with IsDataSourceProvider set are
            // searched; the first one with a data source whose Id matches is returned.
            foreach (AppCore.Widgets.Widgets.WidgetViewModel widget in OperationViewModel.Instance.Widgets)
            {
                if (widget.IsDataSourceProvider)
                {
                    foreach (AppCore.Widgets.DataSource source in widget.DataSources)
                    {
                        if (source.Id == dataSource.Id)
                        {
                            return FacadeFactory.Instance.FindWidget(widget);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the contents of the source.
        /// </summary>        
        public void RefreshDataSource(DataSource dataSource)
        {
            // Hands the inner data source to the operation view model, which performs the update.
            OperationViewModel.Instance.UpdateDataSource(dataSource.InternalDataSource);
        }
    }
}
