/*
 * Declares an HTTP client used in steps: CreateRequest builds a request with an optional proxy,
 * then headers and cookies are added and a Request method sends it. The Add methods take no
 * request, so they act on the request last created.
 */
using System;
using System.Collections.Generic;
using RES.Models;

namespace RES
{
    /// <summary>
    /// HTTP通信のクライアント
    /// </summary>
    public interface IHttpClient
    {
        void CreateRequest(string url, string method, string contentType, List<string[]> param, ProxySetting? proxySetting = null);
        void AddBasicAuthHeader(string account, string password);
        void AddBearerHeader(string token);
        void AddCookie(string key, string value);
        string RequestAndGetCookieValue(string key);
        string RequestAndGetJSONBody();
        string RequestAndGetRedirectLocation(string key = null);
        void RequestJSONBodyAsync(AsyncCallback callback_func = null);
    }
}
