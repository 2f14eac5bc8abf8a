using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using Xunit;

namespace Dashboard.Tests
{
    // A portal on 127.0.0.1 that records each request and answers with the given reply.
    internal sealed class PortalListener : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerRequest, string, HttpListenerResponse, string> _reply;

        public PortalListener(Func<HttpListenerRequest, string, HttpListenerResponse, string> reply)
        {
            _reply = reply;
            var port = new Random().Next(20000, 60000);
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(() => Serve());
        }

        public string Url { get; private set; }
        public List<string> Requests { get; } = new List<string>();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                lock (Requests)
                    Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + "\n" + context.Request.Headers["Authorization"] + "\n" + body);
                var text = _reply(context.Request, body, context.Response) ?? "";
                var bytes = Encoding.UTF8.GetBytes(text);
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

    public class AppCorePortalTests
    {
        private static async Task<PortalListener> SignedInPortal(Func<HttpListenerRequest, string, HttpListenerResponse, string> reply)
        {
            var listener = new PortalListener(reply);
            Portal.HomeUrl = listener.Url;
            Portal.Url = listener.Url + "sharing/rest/";
            await Portal.SignInAnonymously();
            Portal.Instance.CurrentUser = new ArcGISPortalUser { UserName = "tester" };
            return listener;
        }

        private static void SetToken(string token)
        {
            typeof(Portal).GetProperty("CurrentCredential", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, token == null ? null : new IdentityManager.Credential { Token = token });
        }

        [Fact]
        public async Task SignInWithUserNameAndPassword_SendsTheCredentialsToTheSharingUrl()
        {
            using (var listener = new PortalListener((request, body, response) =>
            {
                if (request.Headers["Authorization"] == null)
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"portal\"");
                    return null;
                }
                response.AppendCookie(new Cookie("session", "1"));
                return "{}";
            }))
            {
                Portal.Url = listener.Url + "sharing/rest/";
                Portal.Authentication = PortalAuthentication.Token;

                // The first attempt finds no network sign-in and marks the name for a retry; the
                // retry signs in to the sharing url with the name and password.
                await Portal.SignIn("tester", "secret");
                await Portal.SignIn("tester", "secret");

                var expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("tester:secret"));
                Assert.Contains(listener.Requests, r => r.StartsWith("GET /sharing/rest/") && r.Contains(expected));
            }
        }

        [Fact]
        public async Task UpdateItem_SendsTheTokenAndDetails_AndSucceedsWhenThePortalReturnsTheItem()
        {
            using (var listener = await SignedInPortal((request, body, response) => "{\"success\":true,\"id\":\"item1\"}"))
            {
                SetToken("tok123");
                try
                {
                    var item = new ArcGISPortalItem(Portal.Instance) { Id = "item1" };
                    var ok = await Portal.UpdateItem(item, null, "{\"version\":\"1.2\"}", "Ops", "a,b", "short", "long", "keys");

                    Assert.True(ok);
                    var update = listener.Requests.Single(r => r.StartsWith("POST "));
                    Assert.StartsWith("POST /sharing/rest/content/users/tester/items/item1/update?f=json&token=tok123", update);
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
                AppCore.Call(AppCore.Type("Infrastructure.Common.CredentialManager"), "SaveCredential", key, new NetworkCredential("tester", "secret"), "Dashboard");
                Assert.True(Portal.CachedSignInExists);

                Portal.SignOut();

                Assert.False(Portal.CachedSignInExists);
                Assert.Null(Portal.Instance);
            }
        }

        [Fact]
        public async Task DataRequest_LeavesTheTokenOutOfTheUrl()
        {
            using (var listener = new PortalListener((request, body, response) => "data"))
            {
                var data = (Task<Stream>)AppCore.Call(AppCore.Type("Infrastructure.Common.WebUtil"), "ArcGISGetDataAsync", listener.Url + "item/data?token=abc&f=json", null);
                using (var stream = await data)
                using (var reader = new StreamReader(stream))
                    Assert.Equal("data", reader.ReadToEnd());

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
            Assert.StartsWith("Dashboard-not a url-", key("not a url"));
            Assert.Null(key(null));
        }
    }
}
