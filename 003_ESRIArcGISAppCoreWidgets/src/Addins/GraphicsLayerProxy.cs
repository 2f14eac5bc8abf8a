/*
 * Wraps a GraphicsLayer so its graphics can be added, inserted, replaced by matching the "__id"
 * attribute, removed or cleared. It also builds Graphic and Geometry objects from dictionaries of
 * parsed JSON. The static helpers turn those dictionary parts back into JSON text so the ArcGIS
 * FromJson parsers can read them, and the instance methods then place the graphics in the wrapped
 * layer. Z-index comes from list position on add and insert, and is carried over from the old
 * graphic on update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    internal class GraphicsLayerProxy
    {
        public GraphicsLayerProxy(GraphicsLayer graphicsLayer)
        {
            Layer = graphicsLayer;
        }

        public GraphicsLayer Layer { get; private set; }

        #region Public Methods

        /// <summary>Adds the array of graphics to it's end</summary>
        /// <param name="graphics">Set of graphics to add</param>
        public void AddGraphics(IList<Graphic> graphics)
        {
            // Each z-index is the graphic's position in the passed list, not in the layer, so a
            // batch of three gets 0, 1 and 2 even when the layer already holds graphics.
            for (int i = 0; i < graphics.Count; i++ )
            {
                graphics[i].SetZIndex(i);
            }
            Layer.Graphics.AddRange(graphics);
        }

        /// <summary>Insert a single graphic in specified position of the graphics array</summary>
        /// <param name="index">Insert the graphic at this position, 
        /// -1 or above length will mean inserting at the end</param>
        public void InsertGraphic(int index, Graphic graphic)
        {
            // Any negative index appends the graphic without setting its z-index.
            if (index < 0)
            {
                Layer.Graphics.Add(graphic);
            }
            else
            {
                // An index equal to Count is allowed, and Insert at Count appends; only larger
                // indexes throw.
                if (index > Layer.Graphics.Count)
                {
                    throw new InvalidOperationException("Index out of bounds");
                }
                graphic.SetZIndex(index);
                Layer.Graphics.Insert(index, graphic);
            }
        }

        /// <summary>Update the graphic in the list or add if not currently present</summary>
        public void UpdateGraphics(List<Graphic> graphics)
        {
            foreach (Graphic graphic in graphics)
            {
                // The "__id" values are compared as strings. Each incoming graphic's "__id" is
                // read without a check, so it must be present. Layer graphics without the key
                // never match.
                Graphic existingGraphic = Layer.Graphics.FirstOrDefault(
                    gr => gr.Attributes.ContainsKey("__id") &&
                          gr.Attributes["__id"].ToString() == graphic.Attributes["__id"].ToString());
                if (existingGraphic == null)
                {
                    // With four graphics already in the layer, the new one gets z-index 3, the
                    // same value the last position holds.
                    graphic.SetZIndex(Layer.Graphics.Count > 0
                        ? Layer.Graphics.Count - 1
                        : 0);
                    Layer.Graphics.Add(graphic);
                }
                else
                {
                    // Removing and then inserting at the same index keeps the list order, so the
                    // replacement takes the old graphic's place and its z-index.
                    int j = Layer.Graphics.IndexOf(existingGraphic);
                    graphic.SetZIndex(existingGraphic.GetZIndex());
                    Layer.Graphics.RemoveAt(j);
                    Layer.Graphics.Insert(j, graphic);
                }
            }
        }

        /// <summary>Remove specified graphic from the layer</summary>
        public void RemoveGraphic(string id)
        {
            // Only the first graphic whose "__id" string equals id is removed, and no match
            // throws.
            Graphic removableGraphic = Layer.Graphics.FirstOrDefault(
                gr => gr.Attributes.ContainsKey("__id") &&
                      gr.Attributes["__id"].ToString() == id);
            if (removableGraphic == null)
            {
                throw new InvalidOperationException("Graphic layer not found");
            }
            Layer.Graphics.Remove(removableGraphic);
        }

        /// <summary>Remove all graphics from the list</summary>
        public void ClearGraphics()
        {
            Layer.Graphics.Clear();
        }

        #endregion

        #region Utility methods

        internal static Graphic CreateGraphic(Dictionary<string, object> graphicJson)
        {
            Graphic graphic = new Graphic();
            JavaScriptSerializer js = new JavaScriptSerializer();

            if (graphicJson.ContainsKey("attributes"))
            {
                Dictionary<string, object> attributes = graphicJson["attributes"] as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> attribute in attributes)
                {
                    graphic.Attributes.Add(attribute);
                }
            }
            if (graphicJson.ContainsKey("geometry"))
            {
                graphic.Geometry = CreateGeometry(graphicJson["geometry"], js);
            }
            if (graphicJson.ContainsKey("symbol"))
            {
                // The symbol and geometry are serialized back to strings because Symbol.FromJson
                // and Geometry.FromJson read JSON text, not dictionaries.
                string symbolJson = js.Serialize(graphicJson["symbol"]);
                graphic.Symbol = Symbol.FromJson(symbolJson);
            }

            return graphic;
        }

        /// <summary>
        /// The serializer is optional so that CreateGraphic can share its own instance; when it is
        /// null, a new one is created.
        /// </summary>
        internal static Geometry CreateGeometry(object geometryJson, JavaScriptSerializer js = null)
        {
            if (js == null)
            {
                js = new JavaScriptSerializer();
            }
            string geometryString = js.Serialize(geometryJson);
            return Geometry.FromJson(geometryString);
        }

        #endregion
    }
}
