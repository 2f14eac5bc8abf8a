/*
 * Wraps a view-model-driven data source picker in a WPF control that exposes the choice as the
 * bindable SelectedDataSource property. Outside design mode, the first Loaded event builds the
 * view model from the operation view's data sources and hosts its view. Selection then syncs both
 * ways: view model changes set the property through the facade lookup, and property changes push
 * the id into the view model and raise SelectionChanged.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;

namespace ESRI.ArcGIS.OperationsDashboard.Controls
{
	public class DataSourceSelector : UserControl
	{
		private DataSourceSelectorViewModel _dataSourceSelector;
		public static readonly DependencyProperty SelectedDataSourceProperty = DependencyProperty.Register("SelectedDataSource", typeof(DataSource), typeof(DataSourceSelector), new PropertyMetadata(null, SelectedDataSourcePropertyChanged));
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				Loaded += DataSourceSelector_Loaded;
			}
		}

        private void DataSourceSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps setup to a single run; a later Loaded would otherwise add a
            // second view and view model.
            Loaded -= DataSourceSelector_Loaded;
		    _dataSourceSelector = new DataSourceSelectorViewModel(OperationViewModel.Instance.GetDataSources(), null);
            _dataSourceSelector.PropertyChanged += _dataSourceSelector_PropertyChanged;
            var dataSourceSelectorView = new DataSourceSelectorView {DataContext = _dataSourceSelector};
            this.AddChild(dataSourceSelectorView);
            // A value bound before loading is pushed into the view model; otherwise the view
            // model's current choice, if any, becomes the property value.
            if(SelectedDataSource != null)
            {
                _dataSourceSelector.SelectDataSource(SelectedDataSource.Id);
            }
            else
            {
                SelectedDataSource = _dataSourceSelector.DataSource != null ? FacadeFactory.Instance.FindDataSource(_dataSourceSelector.DataSource) : null;
            }
        }

        private void _dataSourceSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => _dataSourceSelector.DataSource))
            {
                SelectedDataSource = _dataSourceSelector.DataSource != null ? FacadeFactory.Instance.FindDataSource(_dataSourceSelector.DataSource) : null;
            }
        }

        public DataSource SelectedDataSource
		{
			get { return (DataSource)GetValue(SelectedDataSourceProperty); }
			set { SetValue(SelectedDataSourceProperty, value); }
		}

		private static void SelectedDataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DataSourceSelector)d).SelectedDataSourcePropertyChanged(e);
		}

		protected virtual void SelectedDataSourcePropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// Before Loaded the view model is null, so the value is only stored and Loaded applies
			// it later; a null value leaves the view model's selection unchanged.
			if (SelectedDataSource != null && _dataSourceSelector != null)
			{
				_dataSourceSelector.SelectDataSource(SelectedDataSource.Id);
			}

			if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
		}

        public event EventHandler SelectionChanged;
	}
}
