/*
 * Tests the portal sign-in, item updates, sign-out, data requests, the saved-credential key and
 * locator suggestions against a local HTTP server. PortalListener binds a free loopback port,
 * answers each request on a background loop through a caller-supplied delegate, and records every
 * request so tests can assert on what was sent. Most tests point the static Portal at a listener
 * through TestPortal.Use, sign in, call the code under test and then inspect the recorded
 * requests. SetToken overwrites the portal's non-public credential by reflection, and each test
 * that calls it puts it back to null in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using Xunit;

namespace Dashboard.Tests
{
    // A portal on 127.0.0.1 that records each request and answers with the given reply.
    internal sealed class PortalListener : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Receives the request, its already-read body and the response, so it can set a status or
        /// headers; the string it returns becomes the body, and null is sent as an empty body.
        /// </summary>
        private readonly Func<HttpListenerRequest, string, HttpListenerResponse, string> _reply;

        public PortalListener(Func<HttpListenerRequest, string, HttpListenerResponse, string> reply)
        {
            _reply = reply;
            // A free port, from the system.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            // Binding to port 0 lets the system choose a free port; stopping the socket releases
            // that port so the HttpListener can take it. The prefix ends in "/" because
            // HttpListener requires that.
            socket.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)socket.LocalEndpoint).Port + "/";
            socket.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The constructor returns once listening has started, while Serve blocks on a
            // thread-pool thread waiting for requests.
            Task.Run(() => Serve());
        }

        /// <summary>
        /// Serve adds to this list from its own thread, so every access locks on the list itself.
        /// </summary>
        private readonly List<string> _requests = new List<string>();

        public string Url { get; private set; }

        // The requests received so far (a copy: the listener keeps adding on its own thread).
        public List<string> Requests
        {
            get { lock (_requests) return new List<string>(_requests); }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Dispose closes the listener, which makes the blocked GetContext throw one of
                // these two exceptions and ends the loop.
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                string body;
                // The body is read before the record and the reply are made, so both can use it.
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                lock (_requests)
                    _requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + "\n" + context.Request.Headers["Authorization"] + "\n" + body);
                // Requests are handled one at a time: the next GetContext starts only after this
                // response is closed.
                var text = _reply(context.Request, body, context.Response) ?? "";
                var bytes = Encoding.UTF8.GetBytes(text);
                // Every reply is labelled JSON, including plain-text replies such as "data".
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// These tests share the static Portal state, and xUnit does not run classes in the same
    /// collection in parallel.
    /// </summary>
    [Collection("Portal")]
    public class AppCorePortalTests
    {
        // The test portal, signed in as its user tester; what it doesn't serve gets the reply.
        private static async Task<PortalListener> SignedInPortal(Func<HttpListenerRequest, string, HttpListenerResponse, string> reply)
        {
            PortalListener listener = null;
            // The lambda reads listener.Url only when a request arrives, which is after the
            // assignment, because the sign-in comes on a later line.
            listener = new PortalListener((request, body, response) => TestPortal.Answer(request, body, listener.Url) ?? reply(request, body, response));
            TestPortal.Use(listener);
            Assert.True(await Portal.SignIn("tester", "secret", false));
            return listener;
        }

        private static void SetToken(string token)
        {
            // The property is static, so the target is null; a null token clears the credential
            // rather than storing an empty one.
            typeof(Portal).GetProperty("CurrentCredential", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, token == null ? null : new IdentityManager.Credential { Token = token });
        }

        [Fact]
        public async Task TokenSignIn_TakesTheUserAndRoleFromThePortal()
        {
            using (var listener = TestPortal.Serve())
            {
                TestPortal.Use(listener);

                Assert.True(await Portal.SignIn("tester", "secret", false));

                Assert.Equal("tester", Portal.Instance.CurrentUser.UserName);
                Assert.Equal(UserRole.Publisher, Portal.CurrentUserRole);
                Assert.Equal(listener.Url + "home/", Portal.HomeUrl);
                // Takes the single generateToken request and reads its form body by field name,
                // checking that the sign-in posted the given name and password.
                var token = TestPortal.Form(listener.Requests.Single(r => r.StartsWith("POST /sharing/rest/generateToken")).Split('\n').Last());
                Assert.Equal("tester", token["username"]);
                Assert.Equal("secret", token["password"]);
            }
        }

        [Fact]
        public async Task TokenSignIn_RefusedPassword_LeavesNoUser()
        {
            using (var listener = TestPortal.Serve())
            {
                TestPortal.Use(listener);

                Assert.False(await Portal.SignIn("tester", "wrong", false));

                Assert.Null(Portal.Instance);
                // With the password refused, no portals/self request is made and no portal
                // instance is left behind.
                Assert.DoesNotContain(listener.Requests, r => r.Contains("portals/self"));
            }
        }

        [Fact]
        public async Task RememberedSignIn_SignsInWithTheSavedNameAndPassword()
        {
            using (var listener = TestPortal.Serve())
            {
                TestPortal.Use(listener);
                // The key is computed before signing in, so the finally block can delete the saved
                // vault entry even if an assertion fails.
                var key = AppCore.Call(typeof(Portal), "GetCredentialManagerKey", Portal.SharingUrl, false);
                try
                {
                    Assert.True(await Portal.SignIn("tester", "secret"));

                    // The next start: the token of this session is gone, the vault keeps the sign-in.
                    IdentityManager.Current.RemoveCredential(IdentityManager.Current.FindCredential(new IdentityManager.ServerInfo(Portal.SharingUrl, true)));
                    TestPortal.Use(listener);
                    Assert.True(await Portal.SignInUsingCachedCredential(Portal.Authentication));

                    Assert.Equal("tester", Portal.Instance.CurrentUser.UserName);
                }
                finally
                {
                    // Deletes the saved sign-in so it does not make a cached sign-in available to
                    // later tests.
                    AppCore.Call(AppCore.Type("Infrastructure.Common.CredentialManager"), "DeleteCredential", key);
                }
            }
        }

        [Fact]
        public async Task UpdateItem_SendsTheTokenAndDetails_AndSucceedsWhenThePortalReturnsTheItem()
        {
            using (var listener = await SignedInPortal((request, body, response) => "{\"success\":true,\"id\":\"item1\"}"))
            {
                // This replaces the credential from the sign-in, so the update URL must carry
                // "tok123" and not the sign-in's token.
                SetToken("tok123");
                try
                {
                    var item = new ArcGISPortalItem(Portal.Instance) { Id = "item1" };
                    var ok = await Portal.UpdateItem(item, null, "{\"version\":\"1.2\"}", "Ops", "a,b", "short", "long", "keys");

                    Assert.True(ok);
                    var update = listener.Requests.Single(r => r.StartsWith("POST /sharing/rest/content/"));
                    // The path is built from the signed-in user "tester" and the item id, and
                    // f=json and the token are carried in the query string.
                    Assert.StartsWith("POST /sharing/rest/content/users/tester/items/item1/update?f=json&token=tok123", update);
                    // Fields are sent as multipart form data: the part header naming the field, a
                    // blank line, then the value. "Ops" is the title argument and the JSON string
                    // is the text argument.
                    Assert.Contains("name=\"title\"\r\n\r\nOps", update);
                    Assert.Contains("name=\"text\"\r\n\r\n{\"version\":\"1.2\"}", update);
                }
                finally
                {
                    SetToken(null);
                }
            }
        }

        [Fact]
        public async Task UpdateItem_RejectedToken_ReturnsFalse()
        {
            using (await SignedInPortal((request, body, response) => "{\"error\":{\"code\":498,\"message\":\"Invalid token.\"}}"))
            {
                SetToken("expired");
                try
                {
                    var item = new ArcGISPortalItem(Portal.Instance) { Id = "item1" };
                    // The portal answers with error code 498, and UpdateItem reports this as false
                    // rather than throwing.
                    Assert.False(await Portal.UpdateItem(item, null, "{}", "Ops", null, null, null, null));
                }
                finally
                {
                    SetToken(null);
                }
            }
        }

        [Fact]
        public async Task SignOut_ForgetsTheSavedSignInAndThePortal()
        {
            using (await SignedInPortal((request, body, response) => "{}"))
            {
                Portal.ClientAppType = "Dashboard";
                var key = AppCore.Call(typeof(Portal), "GetCredentialManagerKey", Portal.SharingUrl, false);
                // The vault entry is saved under the same key that SignOut has to find, with
                // "Dashboard" as the app type set above, so CachedSignInExists becomes true.
                AppCore.Call(AppCore.Type("Infrastructure.Common.CredentialManager"), "SaveCredential", key, new NetworkCredential("tester", "secret"), "Dashboard");
                Assert.True(Portal.CachedSignInExists);

                var signedOut = new TaskCompletionSource<bool>();
                // SignOut finishes asynchronously and signals completion through this event;
                // TrySetResult tolerates the event being raised more than once.
                EventHandler<SignedOutEventArgs> done = (s, e) => signedOut.TrySetResult(true);
                Portal.SignedOut += done;
                Portal.SignOut();
                await signedOut.Task;
                // The event is static, so the handler is removed to keep it from firing in later
                // tests.
                Portal.SignedOut -= done;

                Assert.False(Portal.CachedSignInExists);
                Assert.Null(Portal.Instance);
            }
        }

        [Fact]
        public async Task DataRequest_LeavesTheTokenOutOfTheUrl()
        {
            using (var listener = new PortalListener((request, body, response) => "data"))
            {
                // Called by reflection with a URL that carries token=abc; the result is a
                // Task<Stream> holding the reply body.
                var data = (Task<Stream>)AppCore.Call(AppCore.Type("Infrastructure.Common.WebUtil"), "ArcGISGetDataAsync", listener.Url + "item/data?token=abc&f=json", null);
                using (var stream = await data)
                using (var reader = new StreamReader(stream))
                    Assert.Equal("data", reader.ReadToEnd());

                // The recorded request line shows that token=abc was dropped and f=json kept; the
                // "\n" pins the end of the path and query.
                Assert.StartsWith("GET /item/data?f=json\n", listener.Requests.Single());
            }
        }

        [Fact]
        public void CredentialManagerKey_IsAppTypeHostAndHashOfUserAndUrl()
        {
            Portal.ClientAppType = "Dashboard";
            var url = "http://127.0.0.1:8080/sharing/rest/";
            string hash;
            using (var sha = SHA1.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.Default.GetBytes(Environment.UserName + ";" + url))).Replace("-", "");

            Func<string, string> key = u => (string)AppCore.Call(typeof(Portal), "GetCredentialManagerKey", u, false);

            Assert.Equal("Dashboard-127.0.0.1-" + hash, key(url));
            // A string that does not parse as a URL is used whole in place of the host.
            Assert.StartsWith("Dashboard-not a url-", key("not a url"));
            Assert.Null(key(null));
        }

        // A portal whose sharing url has moved for good hands out its session cookie on the way; saving an item keeps it.
        [Fact]
        public async Task UpdateItem_CarriesTheCookieThatTheMovedSharingUrlSet()
        {
            // The move is switched on only after the sign-in, so the sign-in itself sees an
            // ordinary sharing URL.
            var moved = false;
            string cookie = null;
            PortalListener listener = null;
            using (listener = new PortalListener((request, body, response) =>
            {
                var path = request.Url.AbsolutePath.TrimEnd('/');
                // The path is trimmed first, so both "/sharing/rest" and "/sharing/rest/" get the
                // permanent redirect and the session cookie.
                if (moved && path == "/sharing/rest")
                {
                    response.StatusCode = 301;
                    response.RedirectLocation = listener.Url + "sharing/rest/home";
                    response.AppendHeader("Set-Cookie", "portalSession=s1; path=/");
                    return "";
                }
                if (path == "/sharing/rest/home")
                    return "{}";
                if (path.EndsWith("/update"))
                {
                    // Captures whatever Cookie header the update request carried, so the test can
                    // check it after the call.
                    cookie = request.Headers["Cookie"];
                    return "{\"success\":true,\"id\":\"item1\"}";
                }
                return TestPortal.Answer(request, body, listener.Url);
            }))
            {
                TestPortal.Use(listener);
                Assert.True(await Portal.SignIn("tester", "secret", false));
                moved = true;

                Assert.True(await Portal.UpdateItem(new ArcGISPortalItem(Portal.Instance) { Id = "item1" }, null, "{}", "Ops", null, null, null, null));
                // A missing header becomes "" and fails this assertion.
                Assert.Contains("portalSession=s1", cookie ?? "");
            }
        }

        // The place finder's suggestions: the typed text reaches the locator whole, "&" and "#" included.
        [Fact]
        public async Task LocatorSuggest_SendsTheTypedTextWhole_AndReadsTheSuggestions()
        {
            string text = null;
            using (var listener = new PortalListener((request, body, response) =>
            {
                // QueryString decodes the value. Unencoded, "text=Bread & Butter #2" would read
                // back as "Bread ": "&" would start a new parameter and "#" would begin the
                // fragment.
                text = request.QueryString["text"];
                return "{\"suggestions\":[{\"text\":\"Bread & Butter #2, Mill Street\",\"magicKey\":\"k1\"}]}";
            }))
            {
                var result = await new LocatorService(listener.Url + "arcgis/rest/services/World/GeocodeServer").SuggestAsync("Bread & Butter #2", null, 0, CancellationToken.None);

                Assert.Equal("Bread & Butter #2", text);
                // The reply holds exactly one suggestion, and its magicKey "k1" is read into
                // MagicKey.
                Assert.Equal("k1", Assert.Single(result.Result.Suggestions).MagicKey);
            }
        }
    }
}
