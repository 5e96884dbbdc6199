using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using RES.Models;

namespace RES
{
    /// <summary>
    /// RESクライアント共通処理
    /// </summary>
    public static class Util
    {
        public const string FormContentType = "application/x-www-form-urlencoded";
        public const string JSONContentType = "application/json";
        /// <summary>
        /// The cookie in which the sign-in service keeps its session id.
        /// </summary>
        public const string SessionCookieName = "session_id";

        /// <summary>
        /// Pairs the values two by two, e.g. ("a", "1", "b", "2") becomes [["a","1"],["b","2"]].
        /// </summary>
        public static List<string[]> Params(params string[] keyValues)
        {
            var list = new List<string[]>();
            for (int i = 0; i + 1 < keyValues.Length; i += 2) list.Add(new[] { keyValues[i], keyValues[i + 1] });
            return list;
        }

        /// <summary>
        /// URL-encodes the pairs into "k1=v1&amp;k2=v2"; a null value is sent empty.
        /// </summary>
        public static string BuildQuery(List<string[]> param)
        {
            if (param == null) return "";
            return string.Join("&", param.Select(p => Uri.EscapeDataString(p[0]) + "=" + Uri.EscapeDataString(p[1] ?? "")));
        }

        /// <summary>
        /// The value of key in the query of url, or null when url has no such parameter.
        /// </summary>
        public static string GetQueryValue(string url, string key)
        {
            int q = url == null ? -1 : url.IndexOf('?');
            if (q < 0) return null;
            foreach (string pair in url.Substring(q + 1).Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (Uri.UnescapeDataString(kv[0]) == key) return kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return null;
        }

        public static T FromJSON<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }

        public static string ToJSON(object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }

        /// <summary>
        /// GETs url with the bearer token and reads the JSON answer as T.
        /// </summary>
        public static T GetJSON<T>(string url, string token, ProxySetting? proxy)
        {
            IHttpClient http = new HttpClient();
            http.CreateRequest(url, "GET", null, null, proxy);
            http.AddBearerHeader(token);
            return FromJSON<T>(http.RequestAndGetJSONBody());
        }

        /// <summary>
        /// Exchanges an authorization code for a token at the client's endpoint; the client
        /// authenticates with a basic header or in the form, as its ClientInfo says.
        /// </summary>
        public static TokenInfo RequestToken(ClientInfo client, string code, ProxySetting? proxy)
        {
            var param = Params("grant_type", "authorization_code", "code", code, "redirect_uri", client.RedirectUri);
            if (!client.UseBasicAuth) param.AddRange(Params("client_id", client.ClientId, "client_secret", client.ClientSecret));
            IHttpClient http = new HttpClient();
            http.CreateRequest(client.Endpoint + "/oauth/token", "POST", FormContentType, param, proxy);
            if (client.UseBasicAuth) http.AddBasicAuthHeader(client.ClientId, client.ClientSecret);
            return FromJSON<TokenInfo>(http.RequestAndGetJSONBody());
        }
    }
}
