/*
 * Performs blocking GET and POST requests and a callback-based GET through HttpWebRequest,
 * optionally routed through a proxy described by HTTPProxy. Each request builds its WebProxy from
 * Proxy.URL at call time, so a change to Proxy affects only later requests. The blocking methods
 * return true and fill data only for a 200 response, and return false with null data otherwise.
 * The asynchronous path hands an AsyncConnectionResult and the body to the caller's callback from
 * GetResponseCallback. Bodies are read through ReadBody, which uses the declared Content-Length
 * when there is one and copies until end of stream when there is not.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RenviVex;

namespace TeldaVik.TCP.Clients
{
    /// <summary>
    /// Web request helper classes.
    /// </summary>
    public class HTTPProxy
    {
        /// <summary>
        /// The request methods in this file read only URL; IP and Port are kept alongside it.
        /// </summary>
        public string IP { get; set; }
        public int Port { get; set; }
        public string URL { get; set; }

        public HTTPProxy(string ip, int port)
        {
            IP = ip;
            Port = port;
            URL = "http://" + ip + ":" + port;
        }

        public HTTPProxy(string url)
        {
            // URL keeps the string exactly as given; only the local copy is stripped for parsing.
            URL = url;

            url = url.Replace("http://","");
            string[] parts = url.Split(':');
            if (parts.Length >= 1)
            {
                IP = parts[0];
                if (parts.Length == 2)
                {
                    Port = Int32.Parse(parts[1]);
                }
                else
                {
                    Port = 80;
                }
            }
        }
    }

    public class HTTPClient_Vanilla
    {
        /// <summary>
        /// Optional sink for log lines; when it is null, Log drops them.
        /// </summary>
        private Action<LogMsgSource, string> _logMethod = null;

        public HTTPProxy Proxy { get; set; }

        #region public functions

        public HTTPClient_Vanilla(Action<LogMsgSource, string> logMethod)
        {
            _logMethod = logMethod;
        }

        /// <summary>
        /// Blocking GET that returns true only when the server answers 200 and the body is read.
        /// GetResponse throws WebException for error statuses such as 404 or 500, so those land in
        /// the catch blocks. Non-error statuses other than 200 reach the else branch. In every
        /// failure case data ends as null.
        /// </summary>
        public bool Get(string url, string contentType, out byte[] data)
        {
            bool ret = false;
            data = null;
            HttpWebRequest webRequest = null;
            try
            {
                WebProxy wp = null;
                if (Proxy != null)
                {
                    wp = new WebProxy(Proxy.URL);
                }

                // WebRequest.Create returns an HttpWebRequest for http and https URLs; any other
                // scheme makes this cast throw, which the generic catch handles.
                webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Method = "GET";
                webRequest.ContentType = contentType;
                // Assigning null disables every proxy, including the system default, so without
                // Proxy the request goes direct.
                webRequest.Proxy = wp;

                using (HttpWebResponse result = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = result.GetResponseStream())
                        {
                            data = ReadBody(responseStream, result.ContentLength);
                            ret = true;
                        }
                    }
                    else
                    {
                        Log(LogMsgSource.ERROR, "Get() - Unsuccessful status code:" + result.StatusCode);
                    }
                }
            }
            catch (WebException wex)
            {
                // Abort cancels the request so nothing more runs on it after the failure.
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                data = null; //ensure null data on error
                Log(LogMsgSource.ERROR, "Get() threw WebException - Status:" + wex.Status.ToString() + "; Message:" + wex.Message);
            }
            catch (Exception ex)
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                data = null; //ensure null data on error
                Log(LogMsgSource.ERROR, "Get() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            return ret;
        }

	    /// <summary>
	    /// Starts a GET without blocking and returns true once it is in flight; the outcome arrives
	    /// later through callback. The caller receives a CancellationTokenSource whose Cancel
	    /// aborts the request, which makes GetResponseCallback report Canceled. On a setup failure
	    /// the method returns false and the callback is never invoked.
	    /// </summary>
	    public bool BeginGet(string url, string contentType, AsyncHTTPResponseCallback callback, out CancellationTokenSource cancelTokenSource)
        {
            cancelTokenSource = new CancellationTokenSource();
            var token = cancelTokenSource.Token;
            HttpWebRequest request = null;
            try
            {
                WebProxy wp = null;
                if (Proxy != null)
                {
                    wp = new WebProxy(Proxy.URL);
                }

                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = contentType;
                request.Proxy = wp;

                // Send the request.

                var close_task = new Task(() =>
                {
                    // Watcher task that blocks until the token is cancelled and then aborts the
                    // request. Both steps swallow errors because the cancel may come after the
                    // request has finished, or after a setup failure while request is still null.
                    try
                    {
                        token.WaitHandle.WaitOne();
                    }
                    catch
                    {
                    }
                    try
                    {
                        request.Abort();
                    }
                    catch
                    {
                    }
                });
                // Started before the request is sent, so a cancel at any moment from here on
                // aborts it.
                close_task.Start();

                // Carries the request and the caller's callback into GetResponseCallback, which
                // receives only the IAsyncResult.
                AsyncPassthrough ap = new AsyncPassthrough();
                ap.request = request;
                ap.callback = callback;
                request.BeginGetResponse(new AsyncCallback(GetResponseCallback), ap);
                return true;
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.ERROR, "BeginGet() threw exception:" + ex.Message + ";" + ex.StackTrace);
                // Cancelling releases the watcher task, which would otherwise keep waiting on the
                // token.
                cancelTokenSource.Cancel();
            }
            return false;
        }
        /// <summary>
        /// Completion handler that HttpWebRequest runs when the response or a failure arrives. It
        /// ends the request and reads the body for a 200 status, reporting Success. It reports
        /// Canceled when the request was aborted through the token, and Fail otherwise. Data is
        /// non-null only with Success.
        /// </summary>
        private void GetResponseCallback(IAsyncResult ar)
        {
            var result = AsyncConnectionResult.Fail;
            AsyncPassthrough ap = null;
            byte[] data = null;
            try
            {
                // Get the original response.
                ap = (AsyncPassthrough)ar.AsyncState;
                using (HttpWebResponse result1 = (HttpWebResponse)ap.request.EndGetResponse(ar))
                {
                    if (result1.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = result1.GetResponseStream())
                        {
                            data = ReadBody(responseStream, result1.ContentLength);
                            result = AsyncConnectionResult.Success;
                        }
                    }
                    else
                    {
                        Log(LogMsgSource.ERROR, "GetResponseCallback() - Unsuccessful status code:" + result1.StatusCode);
                    }
                }
            }
            catch(WebException wex)
            {
                Log(LogMsgSource.ERROR, "GetResponseCallback() threw WebException - Status:" + wex.Status.ToString() + "; Message:" + wex.Message);
                data = null; //ensure null data on error
                result = AsyncConnectionResult.Fail;
                // Abort makes EndGetResponse throw a WebException with status RequestCanceled,
                // which separates a cancel from BeginGet from a network failure.
                if (wex.Status == WebExceptionStatus.RequestCanceled)
                {
                    result = AsyncConnectionResult.Canceled;
                }
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.ERROR, "BeginConnectCallback() exception:" + ex.Message);
                data = null; //ensure null data on error
                result = AsyncConnectionResult.Fail;
            }

            // ap is null only if the AsyncState cast failed, and then no callback can be reached.
            if (ap != null)
            {
                ap.callback(result, data);
            }
        }
        private class AsyncPassthrough
        {
            public AsyncHTTPResponseCallback callback { get; set; }
            public HttpWebRequest request { get; set; }
            public CancellationToken cancelToken { get; set; }
        }

        /// <summary>
        /// Blocking POST of the whole post array, with the same result rules as Get. ContentLength
        /// has to be set before GetRequestStream. The request stream is closed before GetResponse
        /// so the body is complete when the response is awaited. A null post throws on post.Length;
        /// the generic catch handles it and the method returns false.
        /// </summary>
        public bool Post(string url, string contentType, byte[] post, out byte[] data)
        {
            bool ret = false;
            data = null;
            HttpWebRequest webRequest = null;
            try
            {
                WebProxy wp = null;
                if (Proxy != null)
                {
                    wp = new WebProxy(Proxy.URL);
                }

                webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Method = "POST";
                webRequest.ContentType = contentType;
                webRequest.ContentLength = post.Length;
                webRequest.Proxy = wp;

                using (Stream stream = webRequest.GetRequestStream())
                {
                    stream.Write(post, 0, post.Length);
                }

                using (HttpWebResponse result = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = result.GetResponseStream())
                        {
                            data = ReadBody(responseStream, result.ContentLength);
                            ret = true;
                        }
                    }
                    else
                    {
                        Log(LogMsgSource.ERROR, "Post() - Unsuccessful status code:" + result.StatusCode);
                    }
                }
            }
            catch (WebException wex)
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                data = null; //ensure null data on error
                Log(LogMsgSource.ERROR, "Post() threw WebException - Status:" + wex.Status.ToString() + "; Message:" + wex.Message);
            }
            catch(Exception ex)
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                data = null; //ensure null data on error
                Log(LogMsgSource.ERROR, "Post() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            return ret;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Prefixes the class name so each message can be traced to this client.
        /// </summary>
        private void Log(LogMsgSource type, string msg)
        {
            if (_logMethod != null)
            {
                _logMethod(type, "HTTPClient_Vanilla." + msg);
            }
        }

        /// <summary>
        /// Fills buffer in a loop because Stream.Read may return fewer bytes than requested. It
        /// stops early if the stream ends, and then the rest of the buffer stays zero.
        /// </summary>
        private static void ReadAll(Stream stream, byte[] buffer)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                int read = stream.Read(buffer, total, buffer.Length - total);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
        }

        /// <summary>
        /// HttpWebResponse.ContentLength is -1 when the server sends no Content-Length, as with
        /// chunked responses; the stream is then copied to a MemoryStream until it ends. A declared
        /// length of 0 gives an empty array and reads nothing.
        /// </summary>
        private static byte[] ReadBody(Stream stream, long contentLength)
        {
            if (contentLength >= 0)
            {
                byte[] buffer = new byte[contentLength];
                ReadAll(stream, buffer);
                return buffer;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        #endregion
    }
}
