/*
 * Holds one portal item for display and forwards Open to the OpenPanelViewModel supplied at
 * construction, passing that same item, so the details view model adds no opening logic of its
 * own.
 */
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    internal class PortalItemDetailsViewModel : ViewModel
    {
        readonly OpenPanelViewModel _openPanel;
        public PortalItemDetailsViewModel(OpenPanelViewModel openPanel, PortalItemViewModel item)
        {
            _openPanel = openPanel;
            Item = item;
        }

        public PortalItemViewModel Item { get; private set; }

        public void Open()
        {
            _openPanel.Open(Item);
        }      
    }
}
