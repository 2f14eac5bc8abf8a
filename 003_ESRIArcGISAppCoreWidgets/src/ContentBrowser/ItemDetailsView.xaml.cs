using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class ItemDetailsView : UserControl
    {

        //******************************************************************
        // Constructor
        //******************************************************************
        public ItemDetailsView()
        {
            // Must run first so that named parts like TagsListBox, UserTagsPopup and webControl
            // exist before any code touches them.
            this.InitializeComponent();
        }


    } // class ItemDetailsView
} // namespace ContentBrowser
