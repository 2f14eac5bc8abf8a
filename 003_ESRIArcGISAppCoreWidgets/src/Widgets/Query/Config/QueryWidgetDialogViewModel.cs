/*
 * Edits a query widget's settings: its title, its description, its data source and an ordered list
 * of queries. The base class drives a data source selector, and CanSelectDataSource asks for
 * confirmation before a change that would drop existing queries. OnDataSourceUpdated then clears
 * the list. Adding and editing open a QueryDefinitionDialogViewModel through DialogManager, with
 * callbacks that check names against the current list. The Can* properties gate each action and
 * are re-raised when the selection or the list changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.Client;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query.Config
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;

    internal class QueryWidgetDialogViewModel : SingleDataSourceDialogViewModel
    {
        private readonly QueryWidget _widget;

        private string _title;
        private string _description;

        private Query _selectedQuery;

        public QueryWidgetDialogViewModel(IList<DataSource> dataSources, QueryWidget widget)
        {
            _widget = widget;

            // The collection is created before Initialize is called, because the selector callback
            // and the overrides read, fill or clear it.
            Queries = new ObservableCollection<Query>();

            var viewModel = new DataSourceSelectorViewModel(dataSources, CanSelectDataSource);
            Initialize(viewModel, _widget.DataSourceId);
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, () => Title);  }
        }
        public string Description
        {
            get { return _description;}
            set { SetProperty(ref _description, value, () => Description); }
        }

        public ObservableCollection<Query> Queries { get; private set; }

        public Query SelectedQuery
        {
            get { return _selectedQuery; }
            set
            {
                // The Can* flags depend on which query is selected and where it sits in the list.
                // They are re-raised only when SetProperty reports an actual change.
                if (SetProperty(ref _selectedQuery, value, () => SelectedQuery))
                {
                    NotifyPropertyChanged(() => CanRemoveSelectedQuery);
                    NotifyPropertyChanged(() => CanEditSelectedQuery);
                    NotifyPropertyChanged(() => CanMoveDownSelectedQuery);
                    NotifyPropertyChanged(() => CanMoveUpSelectedQuery);
                }
            }
        }

        /// <summary>
        /// A name is valid only if it is non-empty and Common.Util.IsNameUnique reports it unique
        /// among the Name values of Queries.
        /// </summary>
        private bool ValidateQueryName(FeatureLayer sender, string name)
        {
            return !String.IsNullOrEmpty(name) && Common.Util.IsNameUnique(name, Queries, q => q.Name, true);
        }

        private string GenerateUniqueName(FeatureLayer sender, string baseName)
        {
            return Common.Util.GenerateUniqueName(baseName, Queries, q => q.Name, true);
        }

        public bool CanAddQuery
        {
            get { return IsDataSourceValid; }
        }
        public void AddQuery()
        {
            var dialog = new QueryDefinitionDialogViewModel(DataSourceSelector.DataSource, ValidateQueryName, GenerateUniqueName);
            var okay = DialogManager.ShowDialog(dialog, this);
            if (okay != true)
                return;

            Queries.Add(dialog.CreateQuery());

            // Appending a query changes whether the selected query is last, and the first query
            // added makes CanOk true, so these flags are refreshed.
            NotifyPropertyChanged(() => CanMoveDownSelectedQuery);
            NotifyPropertyChanged(() => CanMoveUpSelectedQuery);
            NotifyPropertyChanged(() => CanOk);
        }

        public bool CanRemoveSelectedQuery
        {
            get { return IsDataSourceValid && SelectedQuery != null; }
        }
        public void RemoveSelectedQuery()
        {
            // After a removal, the item now at the old index is selected, or the previous one if
            // the last item was removed. With A, B, C and C selected: ix is 2, the count drops to
            // 2, ix becomes 1, and B is selected. Removing the only query leaves ix at -1, so
            // nothing new is selected.
            int ix = Queries.IndexOf(SelectedQuery);
            Queries.Remove(SelectedQuery);
            if (ix == Queries.Count) ix--;
            if (ix >= 0) SelectedQuery = Queries[ix];

            NotifyPropertyChanged(() => CanOk);
        }

        public bool CanEditSelectedQuery
        {
            get { return IsDataSourceValid && SelectedQuery != null; }
        }
        public void EditSelectedQuery()
        {
            // Editing passes the selected query itself and no name generator. Changes are written
            // back into that same object only after the dialog returns true.
            var dialog = new QueryDefinitionDialogViewModel(DataSourceSelector.DataSource, SelectedQuery, ValidateQueryName);
            var okay = DialogManager.ShowDialog(dialog, this);
            if (okay != true)
                return;

            dialog.UpdateQuery(SelectedQuery);
        }

        public bool CanMoveUpSelectedQuery
        {
            get { return IsDataSourceValid && SelectedQuery != null && Queries.IndexOf(SelectedQuery) > 0; }
        }
        public void MoveUpSelectedQuery()
        {
            MoveSelectedQuery(-1);
        }
        
        public bool CanMoveDownSelectedQuery
        {
            get
            {
                if (!IsDataSourceValid || SelectedQuery == null)
                    return false;

                var ix = Queries.IndexOf(SelectedQuery);
                return ix >= 0 && ix < Queries.Count - 1;
            }
        }
        public void MoveDownSelectedQuery()
        {
            MoveSelectedQuery(1);
        }
        
        /// <summary>
        /// The Can* checks must keep ix + increment inside the list, because Insert throws for an
        /// index below zero or above the count. Moving B down in A, B, C removes it from index 1,
        /// giving A, C, then inserts it at index 2, giving A, C, B. Reassigning SelectedQuery then
        /// points the selection back at the moved item.
        /// </summary>
        private void MoveSelectedQuery(int increment)
        {
            var query = SelectedQuery;
            var ix = Queries.IndexOf(SelectedQuery);
            Queries.Remove(query);
            Queries.Insert(ix+increment, query);
            SelectedQuery = query;            
        }

        public override bool CanOk
        {
            get { return IsDataSourceValid && Queries.Count > 0; }
        }

        protected override void OnInitializing()
        {
            // A null or empty caption falls back to the localized NewQuery text. Queries are
            // copied in only when the data source is valid and the widget has a list, and each one
            // is added as its Clone result rather than as the widget's own instance.
            Title = String.IsNullOrEmpty(_widget.Caption) ? StringResources.NewQuery : _widget.Caption;
            Description = _widget.Description;

            if (!IsDataSourceValid) return;
            if (_widget.Queries == null) return;

            foreach (var q in _widget.Queries)
            {
                Queries.Add(q.Clone());
            }
        }

        protected override void OnDataSourceUpdated(DataSource previousDataSource)
        {
            // Queries built against the previous data source are discarded whenever the data
            // source changes.
            Queries.Clear();
        }

        private bool CanSelectDataSource(DataSource dataSource)
        {
            // No prompt is needed before initialization or while the list is empty. Otherwise the
            // change goes ahead only on a Yes answer, because it will clear the queries.
            if (!IsInitialized || Queries == null || Queries.Count < 1)
            return true;

            var result = DialogManager.ShowMessageBox(StringResources.QueryChangeDataSourcePrompt,
                StringResources.QueryChangeDataSourceCaption,
                MessageBoxButton.YesNo);

            return result == MessageBoxResult.Yes;
        }

        public void ShowHelp()
        {
            // The helpUrl app setting serves as the base, and the query widget help page path is
            // appended to it before the process is started.
            var helpUrl = ConfigurationManager.AppSettings["helpUrl"];
            var psi = new ProcessStartInfo(helpUrl + @"windows-desktop/author/query-widget.htm");
            Process.Start(psi);
        }
    }
}
