/*
 * Lets the user sketch a shape on the map by pressing and dragging with the mouse, or by double
 * tapping and dragging with touch, and hands the finished geometry to a callback. Attach
 * subscribes to the map's input events and creates a feedback layer, and Detach undoes both. Each
 * press or double tap starts a fresh graphic at an anchor point, each move rebuilds its geometry
 * from the anchor and the current point through the subclass's CreateGeometry, and the release
 * removes the graphic and passes the simplified result on. Escape cancels by passing null. The
 * subclasses differ only in the polygon or envelope that they build from the two points.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
	internal abstract class SketchInputHandler : InputHandler
	{
		/// <summary>
		/// CompleteDrag multiplies this by map.Resolution, so at a resolution of 2 map units per
		/// pixel the threshold is 6 map units.
		/// </summary>
		const int _minShapeSize = 3; // minimum graphic dimension in pixels

		/// <summary>
		/// The feedback layer that holds the sketch graphic while it is drawn; it is created in
		/// Attach and removed in Detach.
		/// </summary>
		GraphicsLayer _graphicsLayer;
		/// <summary>
		/// The map point where the current drag began; it stays set after completion, but only a
		/// non-null _graphic lets moves change anything.
		/// </summary>
		MapPoint _anchor;
		/// <summary>
		/// The graphic being sketched, or null when no sketch is in progress; ContinueDrag and
		/// CompleteDrag both do nothing while it is null.
		/// </summary>
		Graphic _graphic;
		/// <summary>
		/// A copy of the map's spatial reference, taken in Attach and stamped on the finished
		/// geometry.
		/// </summary>
		SpatialReference _spatialReference;
		/// <summary>
		/// True only while CompleteDrag awaits Simplify, so Escape cannot cancel a sketch that is
		/// already finishing.
		/// </summary>
		bool _isCompleting;
		Action<Geometry> _completeAction;

		/// <summary>
		/// The callback receives the finished geometry, or null when the user presses Escape.
		/// </summary>
		public SketchInputHandler(Action<Geometry> completeAction)
		{
			_completeAction = completeAction;
			// The default symbol is a mostly transparent blue fill with a darker, more opaque blue
			// border, 2 units thick.
			Symbol = new SimpleFillSymbol()
			{
				Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0x19, 0x00, 0x00, 0xFF)),
				BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xC8, 0x00, 0x00, 0x80)),
				BorderThickness = 2
			};
		}

		/// <summary>
		/// The size in pixels that a sketch takes when a click or tap leaves it smaller than the
		/// minimum; when it is null, tiny shapes are kept as drawn.
		/// </summary>
		public Size? DefaultSize
		{
			get;
			set;
		}

		public override void Attach(IMapScreen mapScreen)
		{
			mapScreen.Map.MouseMove += map_MouseMove;
			mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
			mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
			mapScreen.Map.MapGesture += map_MapGesture;
			mapScreen.Map.KeyDown += map_KeyDown;

			// Attach must run before any input arrives, because StartDrag adds the graphic to this
			// layer.
			_graphicsLayer = MappingUtils.CreateFeedbackLayer(mapScreen.Map);
			_spatialReference = mapScreen.Map.SpatialReference.Clone();
		}

		public override void Detach(IMapScreen mapScreen)
		{
			mapScreen.Map.MouseMove -= map_MouseMove;
			mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
			mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
			mapScreen.Map.MapGesture -= map_MapGesture;
			mapScreen.Map.KeyDown -= map_KeyDown;

			mapScreen.Map.Layers.Remove(_graphicsLayer);
		}



		void map_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape is ignored while _isCompleting is set, because the graphic has already been
			// taken off the layer and is being simplified.
			if (e.Key == Key.Escape && !_isCompleting)
			{
				e.Handled = true;
				_graphicsLayer.Graphics.Remove(_graphic);
				_completeAction(null);
				_graphic = null;
			}
		}

		void map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			Map map = sender as Map;
			// The screen position is converted to map coordinates, so every CreateGeometry works
			// in map units.
			StartDrag(map.ScreenToMap(e.GetPosition(map)));
		}

		void map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			Map map = sender as Map;
			CompleteDrag(map);
		}

		void map_MouseMove(object sender, MouseEventArgs e)
		{
			e.Handled = true;
			Map map = sender as Map;
			// Holding Shift constrains the drag to a square, but only once a drag has an anchor.
			bool isShiftKeyDown = ((Keyboard.Modifiers & ModifierKeys.Shift) != 0);
			if (isShiftKeyDown && _anchor != null)
				ContinueDrag(MakeSquare(map.ScreenToMap(e.GetPosition(map))));
			else
				ContinueDrag(map.ScreenToMap(e.GetPosition(map)));
		}

		/// <summary>
		/// Returns the drag point moved so that its offset from the anchor is equal on both axes
		/// and uses the shorter side. With an anchor at (0,0) and a point at (10,-4), the edge is 4
		/// and the result is (4,-4), so the sign of each offset is kept.
		/// </summary>
		MapPoint MakeSquare(MapPoint newPt)
		{
			Envelope env = new Envelope(_anchor, newPt);
			double lengthEdge = Math.Min(env.Width, env.Height);
			MapPoint newPoint = new MapPoint();
			if (newPt.X < _anchor.X)
				newPoint.X = _anchor.X - lengthEdge;
			else
				newPoint.X = _anchor.X + lengthEdge;
			if (newPt.Y < _anchor.Y)
				newPoint.Y = _anchor.Y - lengthEdge;
			else
				newPoint.Y = _anchor.Y + lengthEdge;
			return newPoint;
		}

		void map_MapGesture(object sender, Map.MapGestureEventArgs e)
		{
			switch (e.Gesture)
			{
				// On touch, a double tap plays the part of the mouse press, and the drag and
				// drag-complete gestures play the parts of the move and the release.
				case GestureType.DoubleTap:
					e.Handled = true;
					StartDrag(e.MapPoint);
					break;
				case GestureType.Drag:
					e.Handled = true;
					ContinueDrag(e.MapPoint);
					break;
				case GestureType.DragComplete:
					e.Handled = true;
					CompleteDrag(sender as Map);
					break;
			}
		}

		void StartDrag(MapPoint mapPoint)
		{
			_anchor = mapPoint;
			// A new graphic is made for every press, so a previous graphic that has not been
			// completed is not removed here.
			_graphic = new Graphic()
			{
				Symbol = Symbol
			};
			// Starting with the anchor for both points gives a zero-size shape until the first
			// move arrives.
			_graphic.Geometry = CreateGeometry(_anchor, _anchor);
			_graphicsLayer.Graphics.Add(_graphic);
		}

		void ContinueDrag(MapPoint mapPoint)
		{
			if (_graphic != null)
				_graphic.Geometry = CreateGeometry(_anchor, mapPoint);
		}

		async private void CompleteDrag(Map map)
		{
			if (_graphic != null)
			{
				Geometry geometry = _graphic.Geometry;
				Envelope env = geometry.Extent;
				double minShapeSize = _minShapeSize * map.Resolution;
				// A click or tap with no real drag leaves both extents under the threshold. With
				// DefaultSize 80x50 and a resolution of 2, the half sizes become 80 and 50 map
				// units, so the shape is 80x50 pixels centred on the anchor.
				if (DefaultSize != null && env.Width < minShapeSize && env.Height < minShapeSize)
				{
					double halfWidth = (DefaultSize.Value.Width / 2) * map.Resolution;
					double halfHeight = (DefaultSize.Value.Height / 2) * map.Resolution;
					// A circle takes its centre from the first point, so it is given the anchor and a
					// corner.
					if (this is SketchCircle)
						_graphic.Geometry = CreateGeometry(_anchor, new MapPoint(_anchor.X + halfWidth, _anchor.Y + halfHeight));
					else
						_graphic.Geometry = CreateGeometry(new MapPoint(_anchor.X - halfWidth, _anchor.Y - halfHeight), new MapPoint(_anchor.X + halfWidth, _anchor.Y + halfHeight));
				}

				// The graphic is kept in a local because the field is cleared before the await.
				Graphic graphic = _graphic;
				_graphicsLayer.Graphics.Remove(graphic);
				graphic.Geometry.SpatialReference = _spatialReference;
				// Clearing the graphic ends the sketch before the await, so later moves do nothing
				// until the next press or double tap.
				_graphic = null;
				// The flag brackets the await so that an Escape pressed during simplification
				// cannot also report null for this sketch.
				_isCompleting = true;
				Geometry simplifiedGeometry = await Simplify(graphic);
				_isCompleting = false;
				// The callback runs after the await, on the context that started CompleteDrag, and
				// gets whatever Simplify returned.
				_completeAction(simplifiedGeometry);
			}
		}

		public Symbol Symbol
		{
			get;
			set;
		}

		/// <summary>
		/// Builds the geometry from the anchor and the current drag point, which may lie in any
		/// direction from it; this runs on every move, so it must tolerate equal points.
		/// </summary>
		abstract protected Geometry CreateGeometry(MapPoint anchor, MapPoint dragLocation);
	}



	/// <summary>
	/// Returns an Envelope directly and sets no DefaultSize, so a click without a drag produces a
	/// degenerate envelope.
	/// </summary>
	internal class SketchEnvelope : SketchInputHandler
	{
		public SketchEnvelope(Action<Geometry> completeAction)
			: base(completeAction)
		{
		}

		protected override Geometry CreateGeometry(MapPoint anchor, MapPoint dragLocation)
		{
			return new Envelope(anchor, dragLocation);
		}
	}



	internal class SketchRectangle : SketchInputHandler
	{
		public SketchRectangle(Action<Geometry> completeAction)
			: base(completeAction)
		{
			DefaultSize = new Size(80, 50);	// in pixels
		}

		/// <summary>
		/// The points are ordered with Min and Max first, so the result does not depend on the
		/// direction of the drag.
		/// </summary>
		protected override Geometry CreateGeometry(MapPoint p1, MapPoint p2)
		{
			PointCollection pc = new PointCollection();

			double left = Math.Min(p1.X, p2.X);
			double right = Math.Max(p1.X, p2.X);
			double bottom = Math.Min(p1.Y, p2.Y);
			double top = Math.Max(p1.Y, p2.Y);

			// The ring runs from the bottom left up, across the top and down, and it repeats the
			// first point to close.
			pc.Add(new MapPoint(left, bottom));
			pc.Add(new MapPoint(left, top));
			pc.Add(new MapPoint(right, top));
			pc.Add(new MapPoint(right, bottom));
			pc.Add(new MapPoint(left, bottom));

			Polygon polygon = new Polygon()
			{
				Rings = { pc }
			};

			return polygon;
		}
	}



	internal class SketchEllipse : SketchInputHandler
	{
		public SketchEllipse(Action<Geometry> completeAction)
			: base(completeAction)
		{
			DefaultSize = new Size(80, 50);	// in pixels
		}

		protected override Geometry CreateGeometry(MapPoint p1, MapPoint p2)
		{
			double cx = (p1.X + p2.X) / 2.0;
			double cy = (p1.Y + p2.Y) / 2.0;
			// Here a and b are the semi-axes, which are half the width and half the height of the
			// box spanned by the two points.
			double a = Math.Abs(p1.X - p2.X) / 2.0;
			double b = Math.Abs(p1.Y - p2.Y) / 2.0;

			// generate and add the points
			PointCollection pc = new PointCollection();
			// With xp at 0 and yp at 1, the formulas below reduce to x = cx + a cos and y = cy + b
			// sin, which is an ellipse that is not rotated.
			double xp = 0;
			double yp = 1;
			// The loop runs 361 times, in 1-degree steps, and the last point repeats the first,
			// which closes the ring.
			for (int i = 0; i <= 360; i++)
			{
				double rad = i * (Math.PI / 180);
				double sinTheta = Math.Sin(rad);
				double cosTheta = Math.Cos(rad);

				double x = cx + (a * cosTheta * yp - b * sinTheta * xp);
				double y = cy + (a * cosTheta * xp + b * sinTheta * yp);
				pc.Add(new MapPoint(x, y));
			}

			Polygon polygon = new Polygon()
			{
				Rings = { pc }
			};

			return polygon;
		}
	}



	internal class SketchCircle : SketchInputHandler
	{
		public SketchCircle(Action<Geometry> completeAction)
			: base(completeAction)
		{
			DefaultSize = new Size(25, 25);	// in pixels
		}

		protected override Geometry CreateGeometry(MapPoint p1, MapPoint p2)
		{
			// The first point is the centre and the distance to the second point is the radius.
			// With the default 25x25 pixels, the corner offset of 12.5 pixels on each axis gives a
			// radius of about 17.7 pixels.
			double radius = Math.Sqrt(((p1.X - p2.X)*(p1.X - p2.X))+((p1.Y-p2.Y)*(p1.Y-p2.Y)));

			// generate and add the points
			PointCollection pc = new PointCollection();

			// As with the ellipse, 361 points at 1-degree steps make the last point match the
			// first.
			for (int i = 0; i <= 360; i++)
			{
				double rad = i * (Math.PI / 180);
				double x = (Math.Cos(rad) * radius) + p1.X;
				double y = (Math.Sin(rad) * radius) + p1.Y;
				pc.Add(new MapPoint(x, y));
			}

			Polygon polygon = new Polygon()
			{
				Rings = { pc }
			};

			return polygon;
		}
	}



	/// <summary>
	/// For a box with left 0, right 100, bottom 0 and top 40, the cone size c is min(20, 50) = 20,
	/// the tip is at (100, 20), the head's base is at x = 80, and the shaft spans y = 10 to 30.
	/// </summary>
	internal class SketchRightArrow : SketchInputHandler
	{
		public SketchRightArrow(Action<Geometry> completeAction)
			: base(completeAction)
		{
			DefaultSize = new Size(25, 25);	// in pixels
		}

		protected override Geometry CreateGeometry(MapPoint p1, MapPoint p2)
		{
			PointCollection pc = new PointCollection();

			double left = Math.Min(p1.X, p2.X);
			double right = Math.Max(p1.X, p2.X);
			double bottom = Math.Min(p1.Y, p2.Y);
			double top = Math.Max(p1.Y, p2.Y);

			// cone width or height
			double c = Math.Min((top - bottom) / 2, (right - left) / 2);
			// The ring starts and ends at the tip, passes through the head corners, and the shaft
			// covers the middle half of the height.
			pc.Add(new MapPoint(right, (bottom + top) / 2));
			pc.Add(new MapPoint(right - c, bottom));
			pc.Add(new MapPoint(right - c, bottom + (top - bottom) / 4));
			pc.Add(new MapPoint(left, bottom + (top - bottom) / 4));
			pc.Add(new MapPoint(left, top - (top - bottom) / 4));
			pc.Add(new MapPoint(right - c, top - (top - bottom) / 4));
			pc.Add(new MapPoint(right - c, top));
			pc.Add(new MapPoint(right, (bottom + top) / 2));

			Polygon polygon = new Polygon()
			{
				Rings = { pc }
			};

			return polygon;
		}
	}



	internal class SketchLeftArrow : SketchInputHandler
	{
		public SketchLeftArrow(Action<Geometry> completeAction)
			: base(completeAction)
		{
			DefaultSize = new Size(25, 25);	// in pixels
		}

		protected override Geometry CreateGeometry(MapPoint p1, MapPoint p2)
		{
			PointCollection pc = new PointCollection();

			double left = Math.Min(p1.X, p2.X);
			double right = Math.Max(p1.X, p2.X);
			double bottom = Math.Min(p1.Y, p2.Y);
			double top = Math.Max(p1.Y, p2.Y);

			// cone width or height
			double c = Math.Min((top - bottom) / 2, (right - left) / 2);
			// This mirrors the right arrow: the tip is at the middle of the left edge, and the
			// head's base is c to the right of it.
			pc.Add(new MapPoint(left, (bottom + top) / 2));
			pc.Add(new MapPoint(left + c, bottom));
			pc.Add(new MapPoint(left + c, bottom + (top - bottom) / 4));
			pc.Add(new MapPoint(right, bottom + (top - bottom) / 4));
			pc.Add(new MapPoint(right, top - (top - bottom) / 4));
			pc.Add(new MapPoint(left + c, top - (top - bottom) / 4));
			pc.Add(new MapPoint(left + c, top));
			pc.Add(new MapPoint(left, (bottom + top) / 2));

			Polygon polygon = new Polygon()
			{
				Rings = { pc }
			};

			return polygon;
		}
	}



	internal class SketchUpArrow : SketchInputHandler
	{
		public SketchUpArrow(Action<Geometry> completeAction)
			: base(completeAction)
		{
			DefaultSize = new Size(25, 25);	// in pixels
		}

		protected override Geometry CreateGeometry(MapPoint p1, MapPoint p2)
		{
			PointCollection pc = new PointCollection();

			double left = Math.Min(p1.X, p2.X);
			double right = Math.Max(p1.X, p2.X);
			double bottom = Math.Min(p1.Y, p2.Y);
			double top = Math.Max(p1.Y, p2.Y);

			// cone width or height
			double c = Math.Min((top - bottom) / 2, (right - left) / 2);
			// The tip is at the middle of the top edge, c is the depth of the head, and the shaft
			// covers the middle half of the width.
			pc.Add(new MapPoint((left + right) / 2, top));
			pc.Add(new MapPoint(right, top - c));
			pc.Add(new MapPoint(right - (right - left) / 4, top - c));
			pc.Add(new MapPoint(right - (right - left) / 4, bottom));
			pc.Add(new MapPoint(left + (right - left) / 4, bottom));
			pc.Add(new MapPoint(left + (right - left) / 4, top - c));
			pc.Add(new MapPoint(left, top - c));
			pc.Add(new MapPoint((left + right) / 2, top));

			Polygon polygon = new Polygon()
			{
				Rings = { pc }
			};

			return polygon;
		}
	}



	internal class SketchDownArrow : SketchInputHandler
	{
		public SketchDownArrow(Action<Geometry> completeAction)
			: base(completeAction)
		{
			DefaultSize = new Size(25, 25);	// in pixels
		}

		protected override Geometry CreateGeometry(MapPoint p1, MapPoint p2)
		{
			PointCollection pc = new PointCollection();

			double left = Math.Min(p1.X, p2.X);
			double right = Math.Max(p1.X, p2.X);
			double bottom = Math.Min(p1.Y, p2.Y);
			double top = Math.Max(p1.Y, p2.Y);

			// cone width or height
			double c = Math.Min((top - bottom) / 2, (right - left) / 2);
			// This mirrors the up arrow: the tip is at the middle of the bottom edge, the head
			// rises c above it, and the shaft covers the middle half of the width up to the top.
			pc.Add(new MapPoint((left + right) / 2, bottom));
			pc.Add(new MapPoint(left, bottom + c));
			pc.Add(new MapPoint(left + (right - left) / 4, bottom + c));
			pc.Add(new MapPoint(left + (right - left) / 4, top));
			pc.Add(new MapPoint(right - (right - left) / 4, top));
			pc.Add(new MapPoint(right - (right - left) / 4, bottom + c));
			pc.Add(new MapPoint(right, bottom + c));
			pc.Add(new MapPoint((left + right) / 2, bottom));

			Polygon polygon = new Polygon()
			{
				Rings = { pc }
			};

			return polygon;
		}
	}
}
