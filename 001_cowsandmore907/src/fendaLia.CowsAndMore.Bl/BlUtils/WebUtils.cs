/*
 * Fetches text over HTTP with a time limit and defines the settings for POST requests. ReadString
 * downloads a page on a worker task and gives up after the timeout. ReadStringCollection splits
 * that text into trimmed, non-blank lines. ReadStringPost sends a URL-encoded body using the
 * proxy, headers and Basic authorization from WebUtilsSettings, and returns the response body plus
 * the status code. Failures are logged rather than thrown, and all methods return an empty string
 * on failure or timeout.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace fendaLia.CowsAndMore.Bl.BlUtils
    {
    public static class WebUtils
        {
        /// <summary>
        /// Returns "" if the download fails or takes longer than millisecondsTimeout, which
        /// defaults to 1000 ms. When no encoding is given, the text is decoded as UTF-8.
        /// </summary>
        public static string ReadString (string url, Encoding encoding = null, int millisecondsTimeout = 1000)
            {
            string content = "";

            using (var client = new WebClient ())
                {
                client.Encoding = encoding ?? Encoding.UTF8;

                try
                    {
                    var taskCompleted = Task.Run (() => { return client.DownloadString (url); });
                    // Wait returns false on timeout, which leaves content as "". A download
                    // exception surfaces from Wait and is caught below.
                    if (taskCompleted.Wait (millisecondsTimeout))
                        {
                        content = taskCompleted.Result;
                        }
                    }
                catch (Exception ex)
                    {
                    Context.Logger.WriteException (ex);
                    }
                }

            return content;
            }

        /// <summary>
        /// Reads a string from web URL. Each line is converted to a collection item.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns></returns>
        public static StringCollection ReadStringCollection (string url, Encoding encoding = null)
            {
            // Splitting on '\n' and '\r' separately handles both LF and CRLF, and the empty pieces
            // are dropped. For example, "a\r\n b \r\n\r\n" gives "a" and "b". The default
            // one-second timeout of ReadString applies.
            string[] useEntries = ReadString (url, encoding)
                .Split (new [] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

            var stringCollection = new StringCollection ();
            foreach (string s in useEntries)
                {
                if (!string.IsNullOrWhiteSpace (s))
                    stringCollection.Add (s.Trim ());
                }

            return stringCollection;
            }

        /// <summary>
        /// Reads the string sending HTTP Post.
        /// </summary>
        /// <param name="postContent">A urlencoded string like "acctid=userId&amp;password=Password&amp;login_submit=Anmeldung"</param>
        /// <param name="url">The URI.</param>
        /// <param name="statusCode">Result status code.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns></returns>
        public static string ReadStringPost (string postContent, string url, out int statusCode, Encoding encoding = null
                                            , int millisecondsTimeout = 1000, WebUtilsSettings settings = null)
            {
            if (encoding == null)
                encoding = Encoding.UTF8;

            string content = "";
            // statusCode starts at 404 and stays there when the request fails or times out before
            // any response arrives.
            HttpStatusCode status = HttpStatusCode.NotFound;
            statusCode = (int)status;

            try
                {
                var request = WebRequest.CreateHttp (url);
                request.Method = "POST";
                // The settings proxy is used when given. Otherwise the system proxy is used.
                if (settings?.WebProxy != null)
                    {
                    request.Proxy = settings.WebProxy;
                    }
                else
                    {
                    request.Proxy = WebRequest.GetSystemWebProxy ();
                    }

                if (settings?.WebHeaders != null)
                    {
                    foreach (string webName in settings.WebHeaders)
                        {
                        string webHeader = settings.WebHeaders[webName];
                        // Accept and Content-Type must be set through their own properties because
                        // HttpWebRequest refuses them in Headers. The content-type entry must be
                        // named "ContentType" here to be recognized.
                        switch (webName)
                            {
                            case "Accept":
                                {
                                request.Accept = webHeader;
                                }
                            break;
                            case "ContentType":
                                {
                                request.ContentType = webHeader;
                                }
                            break;
                            default:
                                {
                                request.Headers.Add (webName, webHeader);
                                }
                            break;
                            }
                        }
                    }

                // WebAuth is "" unless SetAuthorization was called, so in that case no
                // Authorization header is sent.
                if (!string.IsNullOrWhiteSpace (settings?.WebAuth))
                    {
                    request.Headers["Authorization"] = settings.WebAuth;
                    }

                // The body is sent as UTF-8 bytes and written synchronously. The timeout below
                // covers only waiting for the response.
                var data = Encoding.UTF8.GetBytes (postContent);
                request.ContentLength = data.Length;
                using (var stream = request.GetRequestStream ())
                    {
                    stream.Write (data, 0, data.Length);
                    }

                // Runs on a worker task and fills the captured content and status, which are read
                // only after Wait has succeeded.
                var action = new Action (() =>
                    {
                    try
                        {
                        using var response = (HttpWebResponse)request.GetResponse ();
                        content = new StreamReader (response.GetResponseStream (), Encoding.UTF8).ReadToEnd ();
                        status = response.StatusCode;
                        }
                    catch (WebException ex)
                        {
                        // An error status such as 500 raises a WebException. Its response body and
                        // status code are still returned to the caller.
                        using var response = (HttpWebResponse)ex.Response;
                        content = new StreamReader (response.GetResponseStream (), Encoding.UTF8).ReadToEnd ();
                        status = response.StatusCode;
                        }
                    });

                // On timeout the method returns "" at once, with statusCode still at its initial
                // 404.
                if (!Task.Run (action).Wait (millisecondsTimeout))
                    return "";
                }
            catch (Exception ex)
                {
                Context.Logger.WriteException (ex);
                }

            statusCode = (int)status;
            // A status of 911 is still reported through statusCode, but its body is discarded.
            if (statusCode == 911)
                content = "";

            return content;
            }
        }

    /// <summary>
    /// Holds the optional proxy, extra headers and Basic authorization value for ReadStringPost.
    /// All of them start unset, with WebAuth set to "".
    /// </summary>
    public class WebUtilsSettings
        {
        public WebUtilsSettings ()
            {
            WebProxy = null;
            WebHeaders = null;

            WebAuth = "";
            }

        public IWebProxy WebProxy
            {
            get;
            set;
            }

        public WebHeaderCollection WebHeaders
            {
            get;
            set;
            }

        public string WebAuth
            {
            get;
            private set;
            }

        /// <summary>
        /// Trims both parts and joins them with ':' before Base64-encoding the UTF-8 bytes. For
        /// example, user "u" and pass "p" give "u:p", which becomes "Basic dTpw". Null arguments
        /// throw on Trim.
        /// </summary>
        public void SetAuthorization (string user, string pass)
            {
            string up = user.Trim () + @":" + pass.Trim ();
            WebAuth = "Basic " + Convert.ToBase64String (Encoding.UTF8.GetBytes (up));
            }
        }
    }
