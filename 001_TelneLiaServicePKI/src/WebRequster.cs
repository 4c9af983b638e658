/*
 * HTTP helpers over HttpWebRequest. Get downloads a URL into a byte array. Post sends a binary
 * body with a given content type and hands back the response stream. Both attach network
 * credentials only when username and password are both non-empty, and set a timeout only when it
 * is positive; otherwise the platform default applies. Both return null for a non-200 status. Get
 * turns every exception into null, while Post lets exceptions reach the caller. The string
 * constants are the content types for OCSP and timestamp requests.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;

namespace TelneLia.Service.PKI
{
    public class WebRequster
    {
        public static readonly string OCSP_REQUEST = "application/ocsp-request";
        public static readonly string TIMESTAMP_REQUEST = "application/timestamp-query";
        public static readonly string CommonType = "text/xml;charset=\"utf-8\"";

        /// <summary>
        /// Reads the whole body into memory in 1 KB chunks. Any failure returns null, including an
        /// error status that GetResponse throws on.
        /// </summary>
        public static byte[] Get(string url, string username = "", string password = "", int timeout = 0)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                webRequest.Method = "GET";
                if (timeout > 0)
                {
                    webRequest.Timeout = timeout;
                }
                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                    NetworkCredential credential = new NetworkCredential(username, password);
                    webRequest.Credentials = credential;
                }
                HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }
                var stream = response.GetResponseStream();
                using (var responseStream = new MemoryStream())
                {
                    byte[] buffer = new byte[1024];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        responseStream.Write(buffer, 0, read);
                    }
                    return responseStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Exceptions from connecting, writing or an error status propagate to the caller. Only a
        /// non-exceptional, non-200 status gives null.
        /// </summary>
        public static Stream Post(string url, byte[] requestBytes, string requestType, string username = "", string password = "", int timeout = 0)
        {
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = requestType;
            if (timeout > 0)
            {
                webRequest.Timeout = timeout;
            }
            Uri uri = new Uri(url);
            // The Host header is set to the URL's authority, which is the host plus any explicit
            // port.
            webRequest.Host = uri.Authority;
            if (requestBytes != null && webRequest.Headers.AllKeys.Contains("Content-Length"))
            {
                webRequest.Headers[HttpRequestHeader.ContentLength] = requestBytes.Length.ToString();
            }
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                NetworkCredential credential = new NetworkCredential(username, password);
                webRequest.Credentials = credential;
            }
            // The body is written and the request stream closed before GetResponse sends the
            // request.
            using (Stream stream = webRequest.GetRequestStream())
            {
                stream.Write(requestBytes, 0, requestBytes.Length);
            }
            HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }
            // The caller owns the returned stream and is responsible for reading and disposing it.
            return response.GetResponseStream();
        }
    }
}
