/*
 * Shows one chat entry that carries map graphics and lets the user show, hide, zoom to or pan to
 * them on the messaging map. ToggleShow projects each ChatGraphic into the map's spatial
 * reference, builds a symbol and adds the resulting Graphic both to _graphics and to the shared
 * messaging graphics layer. Hiding removes exactly those Graphic objects again. ShowingGraphic
 * drives the link text. ZoomTo and PanTo move the map to the stored extent and then show the
 * graphics if they are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using Graphic = ESRI.ArcGIS.Client.Graphic;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    class GraphicsViewModel : ViewModel
    {
        private readonly MessagingViewModel _messaging;
        private string _linkText;
		private List<Graphic> _graphics;
        private Envelope _extent;
        private bool _showingGraphic;

        /// <summary>
        /// chatGraphics may be null, in which case MessageText stays unset and the link text uses
        /// the singular wording.
        /// </summary>
        public GraphicsViewModel(MessagingViewModel messaging, List<ChatGraphic> chatGraphics, Envelope extent, Color color, bool showGraphic)
        {
            _messaging = messaging;
            TextColor = color;
            ChatGraphics = chatGraphics;
            _extent = extent;
            // For example, 1 graphic gives the single-graphic text, and 3 graphics give the format
            // string filled with 3.
            if (ChatGraphics != null) MessageText = ChatGraphics.Count == 1 ? StringResources.SentGraphic : string.Format(StringResources.SentGraphicsFormat, ChatGraphics.Count);
            ShowingGraphic = showGraphic;
            // ToggleShow only adds graphics when the flag is false and then flips it, so the flag
            // is reset to false first to make the initial show actually draw the graphics.
            if (ShowingGraphic)
            {
                ShowingGraphic = false;
                ToggleShow();
            }
        }

        public string MessageText { get; private set; }
        public Color TextColor { get; internal set; }
        public string LinkText { get { return _linkText; } set { SetProperty(ref _linkText, value, "LinkText"); } }
        public List<ChatGraphic> ChatGraphics { get; private set; }

        public bool ShowingGraphic
        {
            get { return _showingGraphic; }
            internal set
            {
                SetProperty(ref _showingGraphic, value, "ShowingGraphic");
                // A null list or a count of 1 selects the singular show/hide wording, and any
                // other count selects the plural wording.
                if (ChatGraphics == null || ChatGraphics.Count == 1)
                    LinkText = _showingGraphic ? StringResources.HideGraphic : StringResources.ShowGraphic;
                else
                    LinkText = _showingGraphic ? StringResources.HideGraphics : StringResources.ShowGraphics;
            }
        }

        public async void ToggleShow()
        {
            // Without a map widget nothing can be drawn, so the user is told and the flag is left
            // unchanged.
            if (_messaging.MapWidget == null)
            {
                DialogManager.ShowMessageBox(StringResources.ChatNoMapMsg, StringResources.Chat);
                return;
            }
			if (ShowingGraphic)
            {
                // Only the Graphic instances this entry created are removed, so other graphics on
                // the shared layer stay.
                foreach (Graphic g in _graphics)
                    _messaging.GraphicsLayer.Graphics.Remove(g);

                _graphics.Clear();
            }
            else
            {
                if (_graphics == null)
                    _graphics = new List<Graphic>();

                foreach (var chatGraphic in ChatGraphics)
                {
                    // Project chat graphic's geometry to the map's spatial ref
                    Geometry geom = await GeometryService.Project(chatGraphic.Shape, _messaging.MapWidget.Map.Extent.SpatialReference);
                    Symbol symbol = null;
                    // An empty Text means a drawn shape styled by color, opacity and size; any
                    // text makes it a label drawn with the TextSymbol template.
                    if (string.IsNullOrEmpty(chatGraphic.Text))
                        symbol = _messaging.CreateSymbol(geom, chatGraphic.Color, chatGraphic.Opacity, chatGraphic.Size);
                    else
                    {
                        symbol = new TextSymbol
                                     {
                                         Text = chatGraphic.Text,
                                         ControlTemplate = AppResources.Dictionary["TextSymbolTemplate"] as System.Windows.Controls.ControlTemplate,
                                         FontSize = chatGraphic.FontSize,
                                         Foreground = new SolidColorBrush(chatGraphic.Color)
                                     };
                    }
                    var graphic = new Graphic { Symbol = symbol, Geometry = geom };
				    _graphics.Insert(0, graphic);
                    _messaging.GraphicsLayer.Graphics.Add(graphic);
                }
            }

            // The flag flips only after all projections have completed, so while they are awaited
            // the entry still reports its old state.
            ShowingGraphic = !ShowingGraphic;

            if (ShowingGraphic)
            {
                Geometry extent = await GeometryService.Project(_extent, _messaging.MapWidget.Map.Extent.SpatialReference);
                // The map only zooms when the graphics' extent lies completely outside the current
                // view.
                if (!_messaging.MapWidget.Map.Extent.Intersects(extent.Extent))
                    ZoomTo();
            }
        }

		public async void ZoomTo()
		{
            // The stored extent is projected on each call because the map's spatial reference may
            // differ from the sender's.
            Geometry extent = await GeometryService.Project(_extent, _messaging.MapWidget.Map.Extent.SpatialReference);
            _messaging.MapWidget.ZoomTo(extent.Extent);

            // Zooming also reveals hidden graphics. ToggleShow calls ZoomTo only after it has set
            // the flag, so this branch doesn't call back into ToggleShow.
            if (!ShowingGraphic)
                ToggleShow();
		}

        public async void PanTo()
        {
            Geometry extent = await GeometryService.Project(_extent, _messaging.MapWidget.Map.Extent.SpatialReference);
            _messaging.MapWidget.Map.PanTo(extent);

            if (!ShowingGraphic)
                ToggleShow();
        }
    }
}
