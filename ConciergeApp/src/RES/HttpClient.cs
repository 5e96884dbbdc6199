using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using log4net;

namespace RES
{
    /// <summary>
    /// HTTP通信のクライアント (HttpWebRequest)
    /// </summary>
    public class HttpClient : IHttpClient
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HttpClient));

        private HttpWebRequest request;
        private byte[] body;

        /// <summary>
        /// GET sends the parameters in the query; other methods send them as the body, as JSON
        /// when contentType is JSON and form-encoded otherwise. Redirects are not followed.
        /// </summary>
        public void CreateRequest(string url, string method, string contentType, List<string[]> param, ProxySetting? proxySetting = null)
        {
            body = null;
            if (method == "GET")
            {
                string query = Util.BuildQuery(param);
                if (query.Length > 0) url += (url.Contains("?") ? "&" : "?") + query;
            }
            else if (contentType == Util.JSONContentType)
            {
                var fields = new Dictionary<string, string>();
                if (param != null) param.ForEach(p => fields[p[0]] = p[1]);
                body = Encoding.UTF8.GetBytes(Util.ToJSON(fields));
            }
            else
            {
                body = Encoding.UTF8.GetBytes(Util.BuildQuery(param));
            }
            if (log.IsDebugEnabled) log.DebugFormat("{0} {1}", method, url);

            request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.AllowAutoRedirect = false;
            request.CookieContainer = new CookieContainer();
            if (body != null) request.ContentType = contentType;
            if (proxySetting.HasValue) request.Proxy = proxySetting.Value.ToWebProxy();
        }

        public void AddBasicAuthHeader(string account, string password)
        {
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(account + ":" + password));
        }

        public void AddBearerHeader(string token)
        {
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
        }

        public void AddCookie(string key, string value)
        {
            request.CookieContainer.Add(request.RequestUri, new Cookie(key, value));
        }

        /// <summary>
        /// The cookie that the answer sets under key, or null when it sets none.
        /// </summary>
        public string RequestAndGetCookieValue(string key)
        {
            using (var response = send())
            {
                Cookie cookie = response.Cookies[key];
                return cookie == null ? null : cookie.Value;
            }
        }

        public string RequestAndGetJSONBody()
        {
            using (var response = send())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The Location of the answer, or with a key the value of that query parameter in it;
        /// null when there is none.
        /// </summary>
        public string RequestAndGetRedirectLocation(string key = null)
        {
            using (var response = send())
            {
                string location = response.Headers[HttpResponseHeader.Location];
                return key == null ? location : Util.GetQueryValue(location, key);
            }
        }

        /// <summary>
        /// The callback gets a Task&lt;string&gt; holding the JSON body or the failure.
        /// </summary>
        public void RequestJSONBodyAsync(AsyncCallback callback_func = null)
        {
            var task = Task.Run(() => RequestAndGetJSONBody());
            if (callback_func != null) task.ContinueWith(t => callback_func(t));
        }

        /// <summary>
        /// An error status throws WebException with the response, as HttpWebRequest does.
        /// </summary>
        private HttpWebResponse send()
        {
            if (body != null)
            {
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            var response = (HttpWebResponse)request.GetResponse();
            if (log.IsDebugEnabled) log.DebugFormat("{0} {1}", (int)response.StatusCode, request.RequestUri);
            return response;
        }
    }
}
