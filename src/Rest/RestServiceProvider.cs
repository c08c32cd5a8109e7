/*
 * Sends one HTTP request built by a subclass and hands the response to a callback.
 * ProcessResponseStream first calls PrepareRequest for the endpoint, method, timeout, accept and
 * content type and an optional body. It then lets ApplyHeader add headers and writes a non-empty
 * body as UTF-8. Finally it records the final response address in RedirectedURL before calling
 * processResponse.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Sync.ATM3;

namespace WebServiceProxies.API3.ServiceProvider
{
    public abstract class RestServiceProvider
    {
        protected RestServiceProvider(string serviceName)
        {
            ServiceName = serviceName;
        }

        protected string ServiceName { get; }

        protected abstract void PrepareRequest(out IRestRequest restRequest, out IRestData restData);

        /// <summary>
        /// Runs after the standard fields are set and before any body is written, so extra headers
        /// belong here; the default adds none.
        /// </summary>
        protected virtual void ApplyHeader(HttpWebRequest webRequest)
        {
        }

        // A failed request's WebException is left to the caller.
        protected void ProcessResponseStream(Action<HttpWebResponse, Stream> processResponse, Guid requestId)
        {
            PrepareRequest(out var restRequest, out var restData);

            var webRequest = (HttpWebRequest)WebRequest.Create(restRequest.EndPoint);
            webRequest.Method = restRequest.Method;
            webRequest.Timeout = restRequest.Timeout;
            webRequest.Accept = restRequest.Accept;
            webRequest.ContentType = restRequest.ContentType;
            ApplyHeader(webRequest);

            // A null restData, or a null or empty body, opens no request stream at all.
            if (!string.IsNullOrEmpty(restData?.Body))
            {
                var body = Encoding.UTF8.GetBytes(restData.Body);
                using (var requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
            }

            using (var response = (HttpWebResponse)webRequest.GetResponse())
            using (var responseStream = response.GetResponseStream())
            {
                // Set on the request object from PrepareRequest, so it holds the address reached
                // after any redirects.
                restRequest.RedirectedURL = response.ResponseUri.ToString();
                // Both the response and its stream are disposed when this returns, so
                // processResponse must finish reading first.
                processResponse(response, responseStream);
            }
        }
    }
}
