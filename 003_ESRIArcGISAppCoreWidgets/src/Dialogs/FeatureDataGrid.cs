using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Implements a DataGrid that allows for dynamic setting of columns via a Fields dependency property.
    /// </summary>
    internal class FeatureDataGrid : DataGrid
    {
        #region DP Fields
        /// <summary>
        /// Backend store for the Fields DP
        /// </summary>
        public static readonly DependencyProperty FieldsProperty = DependencyProperty.Register("Fields",
            typeof(ObservableCollection<Field>), typeof(FeatureDataGrid),
            new PropertyMetadata(null, FieldsPropertyChanged));
        #endregion

        #region DP Properties
        /// <summary>
        /// Gets or sets the fields to enumerate columns for.
        /// </summary>
        public ObservableCollection<Field> Fields
        {
            get { return (ObservableCollection<Field>)GetValue(FieldsProperty); }
            set { SetValue(FieldsProperty, value); }
        }
        #endregion

        #region DP Callback Handlers
        /// <summary>
        /// Called when the Fields DP has changed.
        /// </summary>
        public static void FieldsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FeatureDataGrid)d).FieldsPropertyChanged(e);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Called when the Fields property has changed.
        /// </summary>
        protected virtual void FieldsPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The old collection is unhooked before the columns are rebuilt, so edits to a
            // collection no longer assigned never reach this grid.
            if (e.OldValue != null)
            {
                var coll = (ObservableCollection<Field>)e.OldValue;
                coll.CollectionChanged -= FieldsToColumnDefinitionsBehavior_CollectionChanged;
            }
            // Columns are rebuilt on every assignment, including null, which leaves the grid with
            // no columns.
            UpdateDataGridColumns();
            if (e.NewValue != null)
            {
                var coll = (ObservableCollection<Field>)e.NewValue;
                coll.CollectionChanged += FieldsToColumnDefinitionsBehavior_CollectionChanged;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Called when the contents of the Fields collection have changed.
        /// </summary>
        private void FieldsToColumnDefinitionsBehavior_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Reset carries no item lists, so the only way to stay in step is a full rebuild from
            // Fields.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                UpdateDataGridColumns();
                return;
            }
            // Replace runs both branches: the old columns are removed first, then the new ones are
            // inserted at the same position.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                foreach (object o in e.OldItems)
                {
                    var field = (Field)o;
                    // Each removal shifts the later columns down, so removing at the same starting
                    // index for every old item drops a contiguous run; this relies on columns
                    // matching Fields one to one and in order.
                    Columns.RemoveAt(e.OldStartingIndex);
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                // Columns are inserted at the collection's own index, keeping column order equal
                // to field order; with three columns and NewStartingIndex 1, two new fields land
                // at 1 and 2.
                var index = e.NewStartingIndex;
                foreach (Field field in e.NewItems)
                {
                    Columns.Insert(index++, GetDataGridColumn(field));
                }
            }
        }

        /// <summary>
        /// Updates the Datagrid Columns.
        /// </summary>
        private void UpdateDataGridColumns()
        {
            Columns.Clear();
            if (Fields != null)
            {
                foreach (Field field in Fields)
                {
                    Columns.Add(GetDataGridColumn(field));
                }
            }
        }

        /// <summary>
        /// Gets a data grid column for a given field.
        /// </summary>
        private DataGridColumn GetDataGridColumn(Field field)
        {
            // Underscores are doubled because a single underscore in a WPF header marks an access
            // key and would not be shown.
            var column = new DataGridTextColumn
            {
                Header = field.GetDisplayName().Replace("_", "__"),
                Binding = new Binding("Attributes[" + field.Name + "]")
            };
            return column;
        }
        #endregion
    }
}
