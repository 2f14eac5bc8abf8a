/*
 * Example widget that shows, as its own text, how many features a default Query returns from one
 * data source. Configure keeps the id of the first data source offered, and that id is what the
 * host saves. On activation the widget finds the source by that id and counts; each refresh from
 * the host counts again. When the source is removed the id is cleared, so DataSourceIds then
 * reports none.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.OperationsDashboard;

namespace ExampleAddin
{
    // Shows how many features the first data source it is configured with holds.
    [Export("ESRI.ArcGIS.OperationsDashboard.Widget")]
    [ExportMetadata("DisplayName", "Feature count")]
    [ExportMetadata("Description", "Shows the number of features of a data source.")]
    [ExportMetadata("DataSourceRequired", true)]
    // Saved with the view: the host keeps the data members (the data source id) and gives them back on load.
    [DataContract]
    public class CountWidget : TextBlock, IWidget
    {
        [DataMember(Name = "dataSourceId")]
        private string _dataSourceId;

        public string Id { get; set; }

        public string Caption { get; set; }

        public bool CanConfigure
        {
            get { return true; }
        }

        public string[] DataSourceIds
        {
            // Never null: with no configured source it returns an empty array.
            get { return _dataSourceId == null ? new string[0] : new[] { _dataSourceId }; }
        }

        public string MapWidgetId
        {
            get { return null; }
        }

        public async void OnActivated()
        {
            var dashboard = OperationsDashboard.Instance;
            // With no dashboard instance, or no source with the saved id, the text is left as it
            // was.
            var dataSource = dashboard == null ? null : dashboard.DataSources.FirstOrDefault(d => d.Id == _dataSourceId);
            if (dataSource != null)
                await ShowCount(dataSource);
        }

        public void OnDeactivated()
        {
        }

        public bool Configure(Window owner, IList<DataSource> dataSources)
        {
            // Returning false when no sources are offered leaves any earlier id unchanged.
            if (dataSources.Count == 0)
                return false;
            _dataSourceId = dataSources[0].Id;
            return true;
        }

        public async void OnRefresh(DataSource dataSource)
        {
            await ShowCount(dataSource);
        }

        public void OnRemove(DataSource dataSource)
        {
            if (dataSource.Id == _dataSourceId)
                _dataSourceId = null;
        }

        private async Task ShowCount(DataSource dataSource)
        {
            var result = await dataSource.ExecuteQueryAsync(new Query());
            // An error or a canceled query clears the text instead of leaving an older count in
            // place.
            Text = result.Error != null || result.Canceled ? "" : result.Features.Count.ToString();
        }
    }
}
