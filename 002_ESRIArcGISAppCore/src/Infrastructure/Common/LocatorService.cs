using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    /// <summary>
    /// Wrapper around the ArcGIS Locator Task to abstract different implementations.
    /// </summary>
    internal class LocatorService
    {
        /// <summary>
        /// Instance of LocatorServiceInfo that provides information about the locator service
        /// </summary>
        private LocatorServiceInfo _locatorInfo;

        /// <summary>
        /// URl for locator service
        /// </summary>
        private string _locatorServiceUri;

        /// <summary>
        /// Field used as "Single Line Address" from the world geocoder
        /// </summary>
        private static readonly string SingleLineField = "SingleLine";

        /// <summary>
        /// Minimum search radius in meters
        /// </summary>
        private static readonly int MinSearchRadiusInMeters = 5000;


        /// <summary>
        /// default "Xmin" field name used in the returned result
        /// </summary>
        public static readonly string XminField = "Xmin";

        /// <summary>
        /// default "Xmax" field name used in the returned result
        /// </summary>
        public static readonly string XmaxField = "Xmax";

        /// <summary>
        /// default "Ymin" field name used in the returned result
        /// </summary>
        public static readonly string YminField = "Ymin";

        /// <summary>
        /// default "Ymax" field name used in the returned result
        /// </summary>
        public static readonly string YmaxField = "Ymax";

        /// <summary>
        /// default "Country" field name used in the returned result
        /// </summary>
        public static readonly string CountryField = "Country";

        /// <summary>
        /// default "CountryCode" field name used in the returned result
        /// </summary>
        public static readonly string CountryCodeField = "CountryCode";

        /// <summary>
        /// default "City" field name used in the returned result
        /// </summary>
        public static readonly string CityField = "City";

        /// <summary>
        /// default "Postal" field name used in the returned result
        /// </summary>
        public static readonly string PostalField = "Postal";

        /// <summary>
        /// default "PostalExt" field name used in the returned result
        /// </summary>
        public static readonly string PostalExtField = "PostalExt";

        /// <summary>
        /// default "Neighborhood" field name used in the returned result
        /// </summary>
        public static readonly string NeighborhoodField = "Neighborhood";

        /// <summary>
        /// default "Region" field name used in the returned result
        /// </summary>
        public static readonly string RegionField = "Region";

        /// <summary>
        /// default "Type" field name used in the returned result
        /// </summary>
        public static readonly string TypeField = "Type";

        /// <summary>
        /// default "Loc_name" field name used in the returned result
        /// </summary>
        public static readonly string LocatorNameField = "Loc_name";

        /// <summary>
        /// default "Addr_type" field name used in the returned result
        /// </summary>
        public static readonly string AddressTypeField = "Addr_type";

        /// <summary>
        /// default "Address" field name used in the returned result
        /// </summary>
        public static readonly string AddressField = "Address";

        /// <summary>
        /// default "Place_addr" field name used in the returned result
        /// </summary>
        public static readonly string PlaceAddressField = "Place_addr";

        /// <summary>
        /// default "Phone" field name used in the returned result
        /// </summary>
        public static readonly string PhoneField = "Phone";

        /// <summary>
        /// default "URL" field name used in the returned result
        /// </summary>
        public static readonly string URLField = "URL";

        /// <summary>
        /// default "Score" field name used in the returned result
        /// </summary>
        public static readonly string ScoreField = "Score";

        /// <summary>
        /// default "Rank" field name used in the returned result
        /// </summary>
        public static readonly string RankField = "Rank";

        /// <summary>
        /// Defines the fields to be copied from the query results to the geocode results
        /// </summary>
        public static readonly string[] GeocodeOutputFields;

        /// <summary>
        /// Defines the fields to be copied from the query results to the reverse-geocode results
        /// </summary>
        private static readonly string[] ReverseGeocodeOutputFields;

        /// <summary>
        /// Static constructor for initializing static values
        /// </summary>
        static LocatorService()
        {
            // This runs once per application domain, before first use of the class. A setting
            // replaces its default only when it is present and non-empty; a missing or empty key
            // keeps the built-in name.
            NameValueCollection appSettings = ConfigurationManager.AppSettings;

            // Single Line Address Field
            string locatorSingleLineField = appSettings["locatorSingleLineField"];
            if (!string.IsNullOrEmpty(locatorSingleLineField))
                SingleLineField = locatorSingleLineField;

            string locatorAddressTypeField = appSettings["locatorAddressTypeField"];
            if (!string.IsNullOrEmpty(locatorAddressTypeField))
                AddressTypeField = locatorAddressTypeField;

            string locatorNameField = appSettings["locatorNameField"];
            if (!string.IsNullOrEmpty(locatorNameField))
                LocatorNameField = locatorNameField;

            string locatorTypeField = appSettings["locatorTypeField"];
            if (!string.IsNullOrEmpty(locatorTypeField))
                TypeField = locatorTypeField;

            string locatorCountryField = appSettings["locatorCountryField"];
            if (!string.IsNullOrEmpty(locatorCountryField))
                CountryField = locatorCountryField;

            string locatorXminField = appSettings["locatorXminField"];
            if (!string.IsNullOrEmpty(locatorXminField))
                XminField = locatorXminField;

            string locatorXmaxField = appSettings["locatorXmaxField"];
            if (!string.IsNullOrEmpty(locatorXmaxField))
                XmaxField = locatorXmaxField;

            string locatorYminField = appSettings["locatorYminField"];
            if (!string.IsNullOrEmpty(locatorYminField))
                YminField = locatorYminField;

            string locatorYmaxField = appSettings["locatorYmaxField"];
            if (!string.IsNullOrEmpty(locatorYmaxField))
                YmaxField = locatorYmaxField;

            string locatorAddressField = appSettings["locatorAddressField"];
            if (!string.IsNullOrEmpty(locatorAddressField))
                AddressField = locatorAddressField;

            string locatorRegionField = appSettings["locatorRegionField"];
            if (!string.IsNullOrEmpty(locatorRegionField))
                RegionField = locatorRegionField;

            string locatorNeighborhoodField = appSettings["locatorNeighborhoodField"];
            if (!string.IsNullOrEmpty(locatorNeighborhoodField))
                NeighborhoodField = locatorNeighborhoodField;

            string locatorPostalField = appSettings["locatorPostalField"];
            if (!string.IsNullOrEmpty(locatorPostalField))
                PostalField = locatorPostalField;

            string locatorPostalExtField = appSettings["locatorPostalExtField"];
            if (!string.IsNullOrEmpty(locatorPostalExtField))
                PostalExtField = locatorPostalExtField;

            string locatorCountryCodeField = appSettings["locatorCountryCodeField"];
            if (!string.IsNullOrEmpty(locatorCountryCodeField))
                CountryCodeField = locatorCountryCodeField;

            string locatorCityField = appSettings["locatorCityField"];
            if (!string.IsNullOrEmpty(locatorCityField))
                CityField = locatorCityField;

            string locatorPhoneField = appSettings["locatorPhoneField"];
            if (!string.IsNullOrEmpty(locatorPhoneField))
                PhoneField = locatorPhoneField;

            string locatorURLField = appSettings["locatorURLField"];
            if (!string.IsNullOrEmpty(locatorURLField))
                URLField = locatorURLField;

            string locatorPlaceAddressField = appSettings["locatorPlaceAddressField"];
            if (!string.IsNullOrEmpty(locatorPlaceAddressField))
                PlaceAddressField = locatorPlaceAddressField;

            string locatorScoreField = appSettings["locatorScoreField"];
            if (!string.IsNullOrEmpty(locatorScoreField))
                ScoreField = locatorScoreField;

            string locatorRankField = appSettings["locatorRankField"];
            if (!string.IsNullOrEmpty(locatorRankField))
                RankField = locatorRankField;

            // This must stay after every override above. The arrays copy the field names as they
            // are at this moment, so any override applied later would never reach them.
            GeocodeOutputFields = new[] { AddressTypeField, LocatorNameField, TypeField, CityField, CountryField, PlaceAddressField, PhoneField, URLField, ScoreField, RankField, XminField, XmaxField, YminField, YmaxField};

            // The order here sets the order of parts in the address line built by
            // LocationToAddressAsync: address, neighborhood, city, region, postal, postal
            // extension, then country.
            ReverseGeocodeOutputFields = new[] { AddressField, NeighborhoodField, CityField, RegionField, PostalField, PostalExtField, CountryCodeField };
        }

        /// <summary>
        /// LocatorService constructor
        /// </summary>
        /// <param name="url">URL of locator service to connect to</param>
        public LocatorService(string url)
        {
            Url = url;
        }

        /// <summary>
        /// URL of locator service.
        /// </summary>
        public string Url
        {
            get
            {
                return _locatorServiceUri;
            }
            set
            {
                _locatorServiceUri = value;
                // Clearing the cached service info makes the next call fetch it again from the new
                // URL. Otherwise the single-line field name of the previous service would be
                // reused.
                _locatorInfo = null;
            }
        }

        /// <summary>
        /// Helper method to validate user radius inputs.
        /// </summary>
        private int GetMaximumRadius(int radius)
        {
            // This clamps the radius to a floor of 5000 meters but never lowers it. For example,
            // 1200 gives 5000, 8000 stays 8000, and zero or a negative value gives 5000.
            if (radius < MinSearchRadiusInMeters)
                return MinSearchRadiusInMeters;
            return radius;
        }

        /// <summary>
        /// Returns the single line address field name of the locator service.
        /// </summary>
        private async Task<string> GetSingleLineField()
        {
            // Retrieves and cache locator info from server. This is used to determine the field name used for performing
            // "find address candidate" operations.
            if (_locatorInfo == null)
                _locatorInfo = await GetServiceInfo(Url);

            // A field name reported by the server takes precedence over the configured or default
            // name. The fallback is used only when the service info could not be read or names no
            // field.
            if (_locatorInfo != null && _locatorInfo.SingleLineAddressField != null && !string.IsNullOrEmpty(_locatorInfo.SingleLineAddressField.FieldName))
                return _locatorInfo.SingleLineAddressField.FieldName;

            // This is the value from the configuration key "locatorSingleLineField", or
            // "SingleLine" when that key is not set.
            return SingleLineField;
        }


        /// <summary>
        /// Find address candidates using search text, location, and radius.
        /// </summary>
        public async Task<IList<AddressCandidate>> FindAddressCandidates(string searchText, MapPoint location, int radiusInMeters, IEnumerable<string> outFields, SpatialReference spatialReference, CancellationToken cancelToken)
        {
            AddressToLocationsParameters parameters = new AddressToLocationsParameters();
            Dictionary<string, string> address = parameters.Address;
            // The field name is awaited first because it may require a service-info request on
            // first use.
            address.Add(await GetSingleLineField(), searchText);
            parameters.OutSpatialReference = spatialReference;

            // The search is limited by distance only when a location is given. Without one, no
            // distance is sent.
            if (location != null)
            {
                parameters.Location = location;
                parameters.Distance = GetMaximumRadius(radiusInMeters);
            }

            if (outFields != null)
            {
                parameters.OutFields.AddRange(outFields);
            }

            try
            {
                Locator locator = await GetLocator();
                // Any failure, including cancellation, ends in the catch below. Callers therefore
                // get null both on error and when there is no result, so they must handle null.
                AddressToLocationsResult result = await locator.AddressToLocationsTaskAsync(parameters, cancelToken);

                return result == null ? null : result.Results;
            }
            catch (Exception )
            {
                // Swallow exception. FindAddressCandidatesAsync can fail when user has inputted text too quickly.
                // Silently failing here is acceptable behavior.
                return null;
            }
        }

        /// <summary>
        /// Starts LocatorFind operation to geocode an address.
        /// </summary>
        public async Task<LocatorFindResult> FindAsync(string searchText, string magicKey, MapPoint location, int radiusInMeters, int maxLocations, IEnumerable<string> outFields, SpatialReference spatialReference, CancellationToken cancelToken)
        {
            LocatorFindParameters locatorFindTaskParams = new LocatorFindParameters();
            locatorFindTaskParams.Text = searchText;
            locatorFindTaskParams.OutSpatialReference = spatialReference;
            locatorFindTaskParams.MaxLocations = maxLocations;
            locatorFindTaskParams.Location = location;
            // Unlike FindAddressCandidates, the distance is always sent here, even when location
            // is null. It is clamped to at least 5000 meters.
            locatorFindTaskParams.Distance = GetMaximumRadius(radiusInMeters);

            if (outFields != null)
            {
                ((List<string>)locatorFindTaskParams.OutFields).AddRange(outFields);
            }

            try
            {
                var locator = await GetLocator();
                // The magic key ties this find to a suggestion the user picked. GetLocator returns
                // a new Locator on every call, so the key does not carry over to later requests.
                if (!string.IsNullOrEmpty(magicKey))
                    locator.CustomParameters.Add("magicKey", magicKey);
                var result = await locator.FindTaskAsync(locatorFindTaskParams, cancelToken);

                LocatorTaskFindResult findResult = result;
                return findResult == null ? null : findResult.Result;
            }
            catch (Exception )
            {
                // Swallow exception. FindAsync can fail when user has inputted text too quickly.
                // Silently failing here is acceptable behavior.
                return null;
            }
        }

        /// <summary>
        /// Starts suggest operation using the Locator endpoint. Returns a LocatorTaskSuggestResult.
        /// </summary>
        public async Task<LocatorTaskSuggestResult> SuggestAsync(string searchText, MapPoint location, int radiusInMeters, CancellationToken cancelToken)
        {
            // With no URL, or when the request is already cancelled, this returns null without
            // making any request.
            if (string.IsNullOrEmpty(Url) || cancelToken.IsCancellationRequested)
                return null;

            // Create suggest request string 
            string uri = Url.TrimEnd('/') + "/suggest?f=json&text=" + Uri.EscapeDataString(searchText ?? string.Empty);
            // The location is serialized as JSON and sent with a clamped distance only when it is
            // present. The search text is appended URL-encoded.
            if (location != null)
                uri += "&location=" + location.ToJson() + "&distance=" + GetMaximumRadius(radiusInMeters);

            // Perform request to retrieve suggestions
            string resultString = await WebUtil.ArcGISGetAsync(uri, null, cancelToken);

            // Handle canceled suggest request.
            if (cancelToken.IsCancellationRequested)
                return null;

            // Unpack and handle the response
            if (!string.IsNullOrEmpty(resultString))
            {
                // Parse the suggest result string
                LocatorSuggestResult suggestResult = WebUtil.ReadObject<LocatorSuggestResult>(resultString);

                // This returns null when the body is empty or cannot be read as a suggest result.
                // A cancelled request also gives null, so its late response is ignored.
                if (suggestResult != null)
                {
                    // Return the suggestions
                    return new LocatorTaskSuggestResult(suggestResult);
                }
            }
            return null;
        }

        /// <summary>
        /// Starts suggest operation using the Locator endpoint. Returns a LocatorTaskSuggestResult.
        /// </summary>
        public Task<LocatorTaskSuggestResult> SuggestAsync(LocatorSuggestParameters parameters, CancellationToken cancelToken)
        {
            // The distance is truncated to an integer before clamping. For example, 7500.9 gives
            // 7500, and 300.0 becomes 5000.
            return SuggestAsync(parameters.Text, parameters.Location, (int)parameters.Distance, cancelToken);
        }

        /// <summary>
        /// Trivial transformation from ESRI.ArcGIS.Client.Tasks.LocationToAddressResult to formatted string.
        /// </summary>
        public async Task<string> LocationToAddressAsync(MapPoint point)
        {
            // This call cannot be cancelled and uses the default 100 tolerance.
            return await LocationToAddressAsync(point, CancellationToken.None);
        }

        /// <summary>
        /// Trivial transformation from ESRI.ArcGIS.Client.Tasks.LocationToAddressResult to formatted string.
        /// </summary>
        public async Task<string> LocationToAddressAsync(MapPoint point, CancellationToken cancelToken, double tolerance=100)
        {
            var locator = await GetLocator();
            LocationToAddressResult result = null;
            try
            {
                // The tolerance is passed to the service unchanged; 100 is the default. Only
                // errors from this request are caught and turned into null.
                result = await locator.LocationToAddressTaskAsync(point, tolerance, cancelToken);
            }
            catch (Exception )
            {
                return null;
            }

            Dictionary<string, object> attributes = result.Address.Attributes;
            StringBuilder sb = new StringBuilder();

            // Fields that are missing or empty are skipped without adding a separator. For
            // example, with no neighborhood or postal extension the line becomes address, city,
            // region, postal, country, joined by ", ".
            foreach (string outField in ReverseGeocodeOutputFields)
            {
                if (attributes.ContainsKey(outField) && !string.IsNullOrEmpty((string)attributes[outField]))
                {
                    // Place a delimiting space
                    if (sb.Length > 0)
                        sb.Append(", ");

                    string outFieldValue = attributes[outField].ToString();
                    // The country code is replaced by a display name. When no culture matches, the
                    // upper-cased code is kept.
                    if (outField == CountryCodeField)
                        outFieldValue = CountryCodeToCountryName(CountryCodeField, attributes);
                    sb.Append(outFieldValue);
                }
            }
            // This returns an empty string when none of the output fields have a value.
            return sb.ToString();
        }

        /// <summary>
        /// Creates a new Locator Task for the service url.
        /// </summary>
        private async Task<Locator> GetLocator()
        {
            // Create locator task with service url
            Locator locatorTask = new Locator(Url);

            // Retrieve and cache locator info from server, determines singleLineAddressField
            if (_locatorInfo == null)
                _locatorInfo = await GetServiceInfo(Url);
            // A new Locator is created on every call, while the service info stays cached on this
            // instance until Url changes.
            return locatorTask;
        }


        /// <summary>
        /// Convenience method for obtaining locator information.
        /// </summary>
        public static async Task<LocatorServiceInfo> GetServiceInfo(string serviceUri)
        {
            Locator task = new Locator(serviceUri);
            try
            {
                // Any failure gives null. Because null is not cached, the next caller tries the
                // request again.
                return await task.GetServiceInfoTaskAsync();
            }
            catch (Exception ) { }
            return null;
        }

        /// <summary>
        /// Provide common display string for country codes.
        /// </summary>
        public static string CountryCodeToCountryName(string countryCodeField, IDictionary<string, object> attributes)
        {
            // This returns an empty string when the field name is empty, there are no attributes,
            // or the code field is absent.
            if (string.IsNullOrEmpty(countryCodeField) || attributes == null || !attributes.Keys.Contains(countryCodeField))
                return string.Empty;

            // The code is upper-cased so it can be compared with ThreeLetterISORegionName
            // regardless of case. For example, "usa" and "USA" match the same region.
            string countryCode = attributes[countryCodeField].ToString().ToUpper();
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            foreach (CultureInfo culture in cultures)
            {
                // Several specific cultures can share one region. The first match wins, and
                // DisplayName follows the current UI culture of the .NET Framework.
                RegionInfo region = new RegionInfo(culture.Name);
                if (region.ThreeLetterISORegionName.ToUpper() == countryCode)
                {
                    countryCode = region.DisplayName;
                    break;
                }
            }
            return countryCode;
        }
    }
}
