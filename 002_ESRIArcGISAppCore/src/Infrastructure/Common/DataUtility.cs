/*
 * Downloads a url over HTTP, with optional credentials and client certificate, and copies the body
 * chunk by chunk into a new file or into memory. Progress is reported after every chunk. The
 * finished body goes to onData, as UTF-8 text or, for File responses, as the file name. Any
 * exception on the way, including one thrown by onProgress, goes to onError instead. Load returns
 * whatever the chosen callback returns.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal enum ResponseType
    {
        Text,
        File
    }

    // Loads a url and hands the result to one of two callbacks: the text (or, for a File response,
    // the name of the file it was saved to), or the error.
    internal static class DataUtility<T>
    {
        public static async Task<T> Load(string url, Func<string, T> onData, Func<string, Exception, T> onError, Action<long, long, string> onProgress,
            ResponseType responseType = ResponseType.Text, ICredentials networkCredentials = null, X509Certificate clientCertificate = null, string fileName = null)
        {
            string data;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Credentials = networkCredentials;
                if (clientCertificate != null)
                    request.ClientCertificates.Add(clientCertificate);
                using (var response = await request.GetResponseAsync())
                using (var stream = response.GetResponseStream())
                using (var target = responseType == ResponseType.File ? (Stream)File.Create(fileName) : new MemoryStream())
                {
                    var buffer = new byte[81920];
                    long done = 0;
                    int count;
                    while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, count);
                        done += count;
                        // The total passed here is response.ContentLength, which is -1 when the
                        // server sends no length, so done/total is not always a fraction.
                        onProgress(done, response.ContentLength, url);
                    }
                    data = responseType == ResponseType.File ? fileName : System.Text.Encoding.UTF8.GetString(((MemoryStream)target).ToArray());
                }
            }
            catch (Exception exception)
            {
                return onError(exception.Message, exception);
            }
            // onData runs outside the try, so an exception it throws reaches the caller rather
            // than onError.
            return onData(data);
        }
    }
}
