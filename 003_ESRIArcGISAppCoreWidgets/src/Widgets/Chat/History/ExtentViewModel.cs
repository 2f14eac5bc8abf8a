/*
 * View model for an extent shared in chat history; clicking it projects the extent into the map's
 * spatial reference and sets it on the messaging widget's map.
 */
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
	
	internal class ExtentViewModel : ViewModel
	{
		private MessagingViewModel _messaging;
		
		public ExtentViewModel(MessagingViewModel messaging, ExtentElement extent, Color color)
		{
			_messaging = messaging;
			Extent = extent;
			TextColor = color;
		}

		public ExtentElement Extent { get; internal set; }

		public Color TextColor { get; internal set; }

		/// <summary>
		/// Shows a message box when no map widget is attached, and returns silently when the widget
		/// reports an error or no extent is set.
		/// </summary>
		public async void ClickedExtent()
		{
			if (_messaging.MapWidget == null)
			{
				DialogManager.ShowMessageBox(StringResources.ChatNoMapMsg, StringResources.Chat);
				return;
			}
			if (_messaging.MapWidget.Error != null)
			{
				return;
			}
			if (Extent == null)
			{
				return;
			}

			var ext = new Envelope(Extent.XMin, Extent.YMin, Extent.XMax, Extent.YMax);
			ext.SpatialReference = new SpatialReference(Extent.WKID);

			// The map extent changes only after the awaited projection returns; a result that is
			// not an Envelope is assigned as null.
			var newext = await GeometryService.Project(ext, _messaging.MapWidget.Map.Extent.SpatialReference);

			_messaging.MapWidget.Map.Extent = newext as Envelope;
		}
	}
}
