using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Description.Config;
using System.Collections.Generic;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Description
{
    /// <summary>
    /// Represents the presentation logic for <see cref="DescriptionWidgetView"/>
    /// </summary>
    internal class DescriptionWidgetViewModel : WidgetViewModel
    {
        /// <summary>
        /// Initializes a new instance of <see cref="DescriptionWidgetViewModel"/>.
        /// </summary>
        public DescriptionWidgetViewModel(DescriptionWidget widget)
        {
            // DescriptionWidget casts this value, so it is null if Widget is not a
            // DescriptionWidget.
            this.Widget = widget;
        }

        /// <summary>
        /// Gets the <see cref="DescriptionWidget"/> associated with this app
        /// </summary>
        /// <value>The <see cref="DescriptionWidget"/>.</value>
        public DescriptionWidget DescriptionWidget
        {
            get { return this.Widget as DescriptionWidget; }
        }

        /// <summary>
        /// Gets a value indicating whether this widget type is editable.
        /// </summary>
        /// <value><c>true</c> if this instance can configure; otherwise, <c>false</c>.</value>
        public override bool CanConfigure
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Shows a dialog to change the caption and description, returns true if the new settings are successfully applied
        /// </summary>
        public override bool Configure(ViewModel ownerVM, IList<DataSource> dataSources)
        {
            // The dialog works on copies of the caption and description.
            var dialog = new DescriptionDialogViewModel(this.DescriptionWidget);

            // Let the user change the description or caption            
            var result = DialogManager.ShowDialog(dialog, ownerVM);
            // A null result, closed without a choice, is handled like Cancel and leaves the widget
            // unchanged.
            if (result == false || !result.HasValue)
                return false;

            // cancelled

            this.DescriptionWidget.Description = dialog.Description;
            // Both values are written only after OK, description first, then caption.
            this.DescriptionWidget.Caption = dialog.Caption;

            return true;
        }
    }
}
