/*
 * Provides helpers for fetching text and streams over HTTP, posting multipart/form-data, and
 * reading or writing JSON, most of which report failure as a null result rather than an exception.
 * MultiPartPostAsync builds an HttpWebRequest with a timestamp-based boundary and hands the
 * request stream to DataContractMultiPartSerializer, which writes each HttpContentItem as one part
 * and then the closing boundary. The boundary in the Content-Type header and the one the
 * serializer writes come from the same string, so the server can split the parts.
 * OpenReadEventArgs carries either a result and user state or an error for completion
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using ESRI.ArcGIS.Client.Portal;
using System.IO;
using System.Threading;
using System.Net;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal class WebUtil
    {
        /// <summary>
        /// Adapts ArcGISWebClient's event-based download to a Task that never faults or cancels. It
        /// yields the downloaded text on success, and null on error or when the token is cancelled.
        /// </summary>
        public static Task<string> ArcGISGetAsync(string url, X509Certificate certificate = null, CancellationToken cancelToken = default(CancellationToken))
        {
            var tcs = new TaskCompletionSource<string>();
            var client = new ArcGISWebClient() { ClientCertificate = certificate };

            // The registration is kept only when the token can be cancelled, so the completion
            // handler can release it. A cancelled token completes the task with null, but nothing
            // here stops the download itself.
            CancellationTokenRegistration? registerToken = null;
            if (cancelToken.CanBeCanceled)
                registerToken = cancelToken.Register(() => tcs.TrySetResult(null));

            // TrySetResult is used because cancellation may already have completed the task; the
            // later set is then ignored instead of throwing.
            client.DownloadStringCompleted += (sender, e) =>
            {
                // Success or failure, just continue.
                if (e.Error == null)
                    tcs.TrySetResult(e.Result);
                else
                    tcs.TrySetResult(null);

                if (registerToken != null)
                    registerToken.Value.Dispose();
            };

            client.DownloadStringAsync(new Uri(url));
            return tcs.Task as Task<string>;
        }

        public static async Task<Stream> ArcGISGetDataAsync(string url, X509Certificate certificate = null)
        {
            // The URL passes through Extensions.RemoveToken before the request. Unlike
            // ArcGISGetAsync, errors here surface as exceptions from the awaited task.
            string absUrl = Extensions.RemoveToken(url);
            var client = new ArcGISWebClient();
            client.ClientCertificate = certificate;
            return await client.OpenReadTaskAsync(new Uri(absUrl));
        }

        /// <summary>
        /// Only turns the string into a Uri, so a malformed string throws UriFormatException before
        /// any request is made.
        /// </summary>
        public static async Task<Stream> MultiPartPostAsync(string url, IEnumerable<HttpContentItem> contentItems, X509Certificate certificate = null, ICredentials networkCredentials = null)
        {
            return await MultiPartPostAsync(new Uri(url), contentItems, certificate, networkCredentials);
        }


        /// <summary>
        /// Submits an HTTP multipart/form-data post with the supplied collection of http content items.
        /// Used for submitting attachments.
        /// </summary>
        public static async Task<Stream> MultiPartPostAsync(Uri uri, IEnumerable<HttpContentItem> contentItems, X509Certificate certificate = null, ICredentials networkCredentials = null)
        {
            Stream stream = null;
            HttpWebRequest request = null;
            string boundary = null;

            using (CompressResponseWebClient client = new CompressResponseWebClient())
            {
                client.ClientCertificate = certificate;
                client.Credentials = networkCredentials;

                var url = Portal.SharingUrl.TrimEnd('/') + "?f=json";
                if (Portal.CurrentToken != null)
                    url = url + "&token=" + Portal.CurrentToken;

                using (Stream s= client.OpenRead(url))
                {

                }
            }

            request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            // With Expect100Continue off, the body is sent with the headers instead of waiting for
            // a 100 Continue reply.
            request.ServicePoint.Expect100Continue = false;

            // Create the boundary.
            boundary = "---------------" + DateTime.Now.Ticks.ToString();
            // The boundary is fifteen dashes followed by the current tick count, e.g.
            // "---------------12345" for 12345 ticks. The serializer below receives the same
            // string and uses it to delimit the parts.
            request.ContentType = "multipart/form-data; boundary=" + boundary;

            if (certificate != null)
                request.ClientCertificates.Add(certificate);
            if (networkCredentials != null)
                request.Credentials = networkCredentials;

            // Cookies, certificate and credentials are applied here because headers can no longer
            // change once the request stream has been obtained.
            CompressResponseWebClient.AddCookies(request);

            try
            {
                // Write to the stream
                stream = await request.GetRequestStreamAsync();
                DataContractMultiPartSerializer serializer = new DataContractMultiPartSerializer(boundary);
                serializer.WriteContent(stream, contentItems);
                // The request stream is closed before asking for the response, since the body must
                // be complete before the request is sent.
                stream.Close();

                var response = await request.GetResponseAsync();

                // The caller receives the raw response stream and is responsible for disposing it.
                return response.GetResponseStream();
            }
            catch (Exception)
            {
                // Any failure while writing or reading the response yields null instead of an
                // exception, including an HTTP error status, which HttpWebRequest raises as a
                // WebException.
                return null;
            }
        }

        /// <summary>
        /// Each call builds a new JsonSerializer with a MediaInfoConverter registered, the same
        /// setup SaveObject uses, so written JSON reads back through the same conversions. Any
        /// exception while loading yields null.
        /// </summary>
        public static T ReadObject<T>(Stream stream) where T : class
        {
            try
            {
                var serializer = new JsonSerializer();
                serializer.TypeConverters.Add(new MediaInfoConverter());
                return serializer.LoadObject<T>(stream);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads from JSON text instead of a stream. To the caller, a parse failure looks the same
        /// as a null result.
        /// </summary>
        public static T ReadObject<T>(string jsonText) where T : class
        {
            try
            {
                var serializer = new JsonSerializer();
                serializer.TypeConverters.Add(new MediaInfoConverter());
                return serializer.LoadObject<T>(jsonText);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the readers, this does not catch exceptions from serializing; they reach the
        /// caller.
        /// </summary>
        public static string SaveObject<T>(T obj) where T : class
        {
            var serializer = new JsonSerializer();
            serializer.TypeConverters.Add(new MediaInfoConverter());
            return serializer.SaveObject(obj);
        }
    }


    internal class OpenReadEventArgs : EventArgs
    {
        public bool Cancelled { get; set; }
        public Exception Error { get; set; }
        public object UserState { get; set; }
        public string Result { get; set; }
        public bool UsedProxy { get; set; }

        public OpenReadEventArgs(string result, object userState)
        {
            Cancelled = false;
            Error = null;
            UserState = userState;
            Result = result;
        }

        /// <summary>
        /// Only Error is set here: Cancelled and UsedProxy stay false, and Result and UserState
        /// stay null.
        /// </summary>
        public OpenReadEventArgs(Exception e)
        {
            Error = e;
        }
    }

    /// <summary>
    /// Writes multipart/form-data bodies for one fixed boundary. The public WriteContent writes
    /// every part and then the terminator.
    /// </summary>
    internal class DataContractMultiPartSerializer
    {
        string boundary;

        public DataContractMultiPartSerializer(string boundary)
        {
            this.boundary = boundary;
        }

        /// <summary>
        /// Writes a single content item to the stream using the supplied StreamWriter.
        /// </summary>
        private void WriteContent(StreamWriter writer, HttpContentItem content)
        {
            // The preamble to the content.
            writer.Write("--");
            writer.WriteLine(boundary);

            // A non-null Filename marks a file part, whose Value is read as a Stream and copied as
            // raw bytes. All other items are written as text.
            if (content.Filename != null)
            {
                writer.WriteLine("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", content.Name, content.Filename);
                writer.WriteLine("Content-Type: " + content.Type);

                Stream contentStream = content.Value as Stream;

                // Reset the stream.
                contentStream.Seek(0, SeekOrigin.Begin);

                // Content-Length is the whole stream length, which equals the number of bytes
                // copied because the stream was rewound to position 0 first.
                writer.WriteLine("Content-Length: " + contentStream.Length);
                writer.WriteLine();

                // Flushing pushes the buffered header text to the base stream before raw bytes are
                // written to it directly. Without this, the bytes would land ahead of the headers.
                writer.Flush();

                Stream stream = writer.BaseStream;

                const int bufferLen = 4096;
                byte[] buffer = new byte[bufferLen];
                // Copies in 4096-byte chunks until Read returns 0, so a 10,000-byte file goes out
                // as 4096, 4096 and 1808 bytes.
                int count = contentStream.Read(buffer, 0, bufferLen);
                while (count > 0)
                {
                    stream.Write(buffer, 0, count);
                    count = contentStream.Read(buffer, 0, bufferLen);
                }

                stream.Flush();

                // The line break after the data ends the part, so the next boundary starts on its
                // own line.
                writer.WriteLine();                
                return;
            }

            // The content.
            writer.WriteLine("Content-Disposition: form-data; name=\"{0}\"", content.Name);
            writer.WriteLine();
            // A null Value is sent as an empty line; any other value is sent as its ToString text.
            writer.WriteLine(content.Value == null ? "" : content.Value.ToString());
        }

        /// <summary>
        /// Writes the content items into the supplied stream.
        /// </summary>        
        public void WriteContent(Stream stream, IEnumerable<HttpContentItem> contentItems)
        {
            StreamWriter writer = new StreamWriter(stream);
            // Multipart bodies need CRLF line endings, so NewLine is set before anything is
            // written.
            writer.NewLine = "\r\n";

            foreach (HttpContentItem item in contentItems)
            {
                WriteContent(writer, item);
            }

            // The end of the multipart/form-data
            writer.Write("--");
            // The terminator is "--", the boundary and "--", which marks the final part.
            writer.Write(boundary);
            writer.WriteLine("--");

            // The writer is flushed but not disposed, so the caller's stream stays open for the
            // caller to close.
            writer.Flush();
        }
    }
}
