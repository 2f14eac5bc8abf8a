using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal class CompressResponseWebClient : System.Net.WebClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompressResponseWebClient"/> class.
        /// </summary>
        public CompressResponseWebClient() : base()
        {
            // Don't cache anything, we want to get new response from the server each time. 
            this.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        }

        /// <summary>
        /// Gets or sets the client certificate.
        /// </summary>
        /// <value>The client certificate.</value>
        public X509Certificate ClientCertificate { get; set; }

        /// <summary>
        /// Returns a System.Net.WebRequest object for the specified resource.
        /// </summary>
        /// <param name="address">A System.Uri that identifies the resource to request.</param>
        /// <returns>Returns a System.Net.WebRequest object for the specified resource.</returns>
        protected override WebRequest GetWebRequest(Uri address)
        {
            // Every request this client makes passes through here, including the redirect hops
            // issued below, so each hop gets the same decompression, certificate and cookies.
            WebRequest webrequest = base.GetWebRequest(address);
            if (webrequest is HttpWebRequest)
            {
                var httpWebRequest = (HttpWebRequest)webrequest;

                // Responses are decompressed before the caller reads them; the caller never sees
                // the compressed bytes.
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                // Without a certificate the request goes out with none attached.
                if (ClientCertificate != null)
                {
                    httpWebRequest.ClientCertificates.Add(ClientCertificate);
                }

                // Don't automatically handle redirects, we'll handle this special to make sure we keep the cookies. 
                httpWebRequest.AllowAutoRedirect = false;

                // Cookies from the shared container are copied onto each request, so cookies
                // stored during earlier redirects reach later requests.
                AddCookies(httpWebRequest);
            }
            return webrequest;
        }

        /// <summary>
        /// This ensures each and every request added to our WebClient will store cookies in a consistent way,
        /// even if HttpClient or a user separately assigns cookies in their own container through the HTTP request.
        /// </summary>
        /// <param name="webrequest">The webrequest.</param>
        public static void AddCookies(HttpWebRequest webrequest)
        {
            // A request may arrive with no container, and Add would fail on null, so one is
            // created first.
            if (webrequest.CookieContainer == null)
            {
                webrequest.CookieContainer = new CookieContainer();
            }

            // Only cookies the shared container holds for this request's URI are copied.
            webrequest.CookieContainer.Add(_cookieContainer.GetCookies(webrequest.RequestUri));
        }

        /// <summary>
        /// This inturn calls the Method GetWebResponseAndHandleRedirection.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            return this.GetWebResponseAndHandleRedirection(request, result);
        }

        /// <summary>
        /// This inturn calls the Method GetWebResponseAndHandleRedirection.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        protected override WebResponse GetWebResponse(WebRequest request)
        {
            return this.GetWebResponseAndHandleRedirection(request, null);
        }

        /// <summary>
        /// Automatic redirects are turned off, so a redirect arrives here. Each hop's cookies are
        /// saved before the next request is built.
        /// </summary>
        private WebResponse GetWebResponseAndHandleRedirection(WebRequest request, IAsyncResult result)
        {
            WebResponse response;
            if (result != null)
            {
                response = base.GetWebResponse(request, result);
            }
            else
            {
                response = base.GetWebResponse(request);
            }

            if (response is HttpWebResponse)
            {
                HttpWebResponse httpWebResponse = response as HttpWebResponse;

                var redirectionVerifier = 0;
                // The limit comes from the request's MaximumAutomaticRedirections when it is an
                // HttpWebRequest, otherwise 50.
                var maximumAllowedRedirections = request is HttpWebRequest ? (request as HttpWebRequest).MaximumAutomaticRedirections : 50;
                // 301, 302, 303 and 307 are followed here. Any other status is returned to the
                // caller as it is.
                while (httpWebResponse != null && (httpWebResponse.StatusCode == HttpStatusCode.Found || httpWebResponse.StatusCode == HttpStatusCode.MovedPermanently
                    || httpWebResponse.StatusCode == HttpStatusCode.SeeOther || httpWebResponse.StatusCode == HttpStatusCode.TemporaryRedirect))
                {
                    // The counter is checked before it is incremented, so the exception comes only
                    // once the count has already passed the limit.
                    if (redirectionVerifier > maximumAllowedRedirections)
                    {
                        throw new WebException("Too many redirections were attempted.", null, WebExceptionStatus.ProtocolError, response);
                    }

                    redirectionVerifier++;
                    // A relative Location is resolved against the URI of the hop that returned it.
                    Uri responseUri = new Uri(response.Headers["Location"], UriKind.RelativeOrAbsolute);
                    if (!responseUri.IsAbsoluteUri)
                    {
                        responseUri = new Uri(response.ResponseUri, response.Headers["Location"]);
                    }

                    // This must run before GetWebRequest below, since AddCookies reads the shared
                    // container.
                    StoreCookiesForRedirects(request.RequestUri, httpWebResponse);

                    // The finished hop is closed before the next request, so its connection is
                    // released.
                    response.Close();

                    var redirectionRequest = this.GetWebRequest(responseUri);

                    // Later hops always use the synchronous overload, even when the first call was
                    // asynchronous.
                    response = base.GetWebResponse(redirectionRequest);

                    httpWebResponse = response as HttpWebResponse; // keep going as long as the request we got is a redirect.
                }
            }

            return response;
        }

        /// <summary>
        /// This methods stores the cookie returned from REST/Portal Request.
        /// </summary>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="r">The HTTP web response.</param>
        private void StoreCookiesForRedirects(Uri requestUri, HttpWebResponse r)
        {
            if (r.Cookies.Count > 0)
            {
                for (int i = 0; i < r.Cookies.Count; i++)
                {
                    Cookie c = r.Cookies[i];

                    // Version 1 cookies that carry a domain are set to version 0 before being
                    // stored.
                    if (c.Version == 1)
                    {
                        if (!String.IsNullOrEmpty(c.Domain))
                        {
                            c.Version = 0;
                        }
                    }
                }

                _cookieContainer.Add(r.Cookies);
            }
        }

        /// <summary>
        /// The cookie container
        /// </summary>
        private static CookieContainer _cookieContainer = new CookieContainer();

    }
}
