/*
 * Reaches the app core's non-public JSON and web map code through reflection and checks how it
 * reads and writes JSON. The AppCore helper resolves types by full name in the assembly that
 * defines JsonSerializer, calls methods by name and argument count, and reads properties of any
 * visibility. It also closes WebUtil's generic ReadObject and SaveObject over a type chosen at run
 * time. The tests check three things: parsing of a web map's search application properties, a
 * geometry round trip through its abstract base type, and null for malformed JSON.
 */
using System;
using System.Linq;
using System.Reflection;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models;
using ESRI.ArcGIS.Client.WebMap;
using Xunit;

namespace Dashboard.Tests
{
    // Part 002's internal JSON helpers, reached by reflection.
    internal static class AppCore
    {
        /// <summary>
        /// Covers public and non-public members, both static and instance, so hidden helpers can be
        /// found.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        public static Type Type(string name)
        {
            // throwOnError is true, so a misspelled name fails with an exception instead of
            // returning null.
            return typeof(JsonSerializer).Assembly.GetType("ESRI.ArcGIS.AppCore." + name, true);
        }

        public static object Call(Type type, string method, params object[] args)
        {
            // Takes the first method with the given name and parameter count; overloads with the
            // same count are not told apart. Invoke gets a null target, so only static methods can
            // be called this way.
            return type.GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);
        }

        public static object Get(object target, string property)
        {
            return target.GetType().GetProperty(property, Any).GetValue(target);
        }

        public static object ReadObject(Type type, string json)
        {
            // The argument-type array selects the overload that takes only a JSON string, and
            // MakeGenericMethod supplies the result type at run time.
            return Type("Infrastructure.Common.WebUtil").GetMethod("ReadObject", new[] { typeof(string) }).MakeGenericMethod(type).Invoke(null, new object[] { json });
        }

        public static string SaveObject(object value)
        {
            // The generic argument is the value's run-time type, so in the geometry test it is
            // Polygon rather than Geometry.
            return (string)Type("Infrastructure.Common.WebUtil").GetMethod("SaveObject").MakeGenericMethod(value.GetType()).Invoke(null, new[] { value });
        }
    }

    public class AppCoreJsonTests
    {
        /// <summary>
        /// subLayer is given as the string "2", and the field type is given as text, to check how
        /// both are converted.
        /// </summary>
        private const string Layer = "{\"id\":\"parcels\",\"subLayer\":\"2\",\"field\":{\"name\":\"OWNER\",\"type\":\"Text\",\"exactMatch\":true}}";

        [Fact]
        public void WebMapApplicationProperties_AreReadFromTheWebMap()
        {
            var webMap = WebMap.FromJson("{\"operationalLayers\":[],\"applicationProperties\":{\"viewing\":{\"search\":" +
                "{\"enabled\":true,\"disablePlaceFinder\":true,\"hintText\":\"Find a place\",\"coordinateNotations\":[\"UTM\",\"mgrs\"],\"layers\":[" + Layer + "]}}}}");

            // FromWebMap is called by reflection with the parsed WebMap as its one argument.
            var properties = AppCore.Call(AppCore.Type("Infrastructure.Webmap.Models.ApplicationProperties"), "FromWebMap", webMap);
            var search = AppCore.Get(AppCore.Get(properties, "ViewingProperties"), "SearchTool");

            Assert.True((bool)AppCore.Get(search, "IsEnabled"));
            Assert.True((bool)AppCore.Get(search, "DisablePlaceFinder"));
            Assert.Equal("Find a place", AppCore.Get(search, "HintText"));
            // Both "UTM" and lowercase "mgrs" map to enum values, and their order is kept.
            Assert.Equal(new[] { CoordinateNotationType.UTM, CoordinateNotationType.MGRS }, AppCore.Get(search, "CoordinateNotations"));
            var layer = ((Array)AppCore.Get(search, "Layers")).GetValue(0);
            // The string "2" must come back as the integer 2; a string or a long would not compare
            // equal here.
            Assert.Equal(2, AppCore.Get(layer, "SublayerId"));
            Assert.Equal(FieldType.Text, AppCore.Get(AppCore.Get(layer, "Field"), "DataType"));
        }

        // A sketch shared in the chat keeps its shape as an abstract Geometry member.
        [Fact]
        public void Geometry_ReadsBackAsItsShape()
        {
            var polygon = new ESRI.ArcGIS.Client.Geometry.Polygon();
            polygon.Rings.Add(new ESRI.ArcGIS.Client.Geometry.PointCollection(new[] { new ESRI.ArcGIS.Client.Geometry.MapPoint(0, 0), new ESRI.ArcGIS.Client.Geometry.MapPoint(0, 2), new ESRI.ArcGIS.Client.Geometry.MapPoint(3, 0) }));
            // Written as a Polygon and read back declared as the abstract Geometry; the cast
            // succeeds only if reading picks the concrete type from the JSON.
            var read = (ESRI.ArcGIS.Client.Geometry.Polygon)AppCore.ReadObject(typeof(ESRI.ArcGIS.Client.Geometry.Geometry), AppCore.SaveObject(polygon));
            // The ring's points come back in order, with x values 0, 0 and 3.
            Assert.Equal(new[] { 0.0, 0, 3 }, read.Rings.Single().Select(p => p.X));
        }

        [Fact]
        public void MalformedJson_ReadsAsNull()
        {
            // The colon after "id" is missing; if ReadObject threw instead of returning null,
            // Invoke would throw and the test would fail.
            Assert.Null(AppCore.ReadObject(AppCore.Type("Infrastructure.Webmap.Models.SearchLayer"), "{\"id\" \"parcels\"}"));
        }
    }
}
