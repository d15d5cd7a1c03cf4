// Stand-in for the engine's web requests (UnityEngine.Networking.UnityWebRequest, WWW, WWWForm):
// real HTTP and HTTPS through HttpClient, form-encoded posts, a proxy setting for every host that is
// not this machine, and one more trusted certificate as a setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
    }

    internal static class Http
    {
        private static HttpClient s_client;
        private static string s_proxy;

        internal static HttpClient Client
        {
            get
            {
                if (s_client == null || s_proxy != Engine.HttpProxy)
                {
                    s_proxy = Engine.HttpProxy;
                    var handler = new HttpClientHandler { UseProxy = true, Proxy = new WebProxy(s_proxy) { BypassProxyOnLocal = true }, ServerCertificateCustomValidationCallback = Trusts };
                    // A request here fails after ten seconds, whereas the engine's UnityWebRequest
                    // has no time limit by default.
                    s_client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                }
                return s_client;
            }
        }

        /// <summary>A certificate that the system trusts, or one whose chain ends at the trusted certificate file.</summary>
        private static bool Trusts(HttpRequestMessage request, X509Certificate2 certificate, X509Chain systemChain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None) return true;
            if (errors != SslPolicyErrors.RemoteCertificateChainErrors || !File.Exists(Engine.TrustedCertificateFile)) return false;
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.CustomTrustStore.Add(X509CertificateLoader.LoadCertificateFromFile(Engine.TrustedCertificateFile));
                return chain.Build(certificate);
            }
        }

        /// <summary>Sends on a worker thread; the result lands in the fields that the caller polls.</summary>
        internal static void Send(HttpRequestMessage request, Action<long, string, string> done)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await Client.SendAsync(request))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        done((long)response.StatusCode, body, null);
                    }
                }
                catch (Exception e)
                {
                    done(0, null, e.InnerException != null ? e.InnerException.Message : e.Message);
                }
            });
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private volatile bool _done;

        public WWW(string url)
        {
            Http.Send(new HttpRequestMessage(HttpMethod.Get, url), (code, body, error) =>
            {
                text = body;
                this.error = error ?? (code >= 400 ? code + " " + (HttpStatusCode)code : null);
                _done = true;
            });
        }

        public string error { get; private set; }
        public string text { get; private set; }
        public override bool keepWaiting { get { return !_done; } }
        /// <summary>
        /// Does nothing here, whereas the engine's WWW aborts a download still in progress and
        /// frees the request.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private readonly HttpRequestMessage _request;

        public UnityWebRequest(string url, string method)
        {
            _request = new HttpRequestMessage(new HttpMethod(method), url);
            downloadHandler = new DownloadHandler();
        }

        public DownloadHandler downloadHandler { get; private set; }
        public string error { get; private set; }
        private long responseCode;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST");
            request._request.Content = new FormUrlEncodedContent(formData.fields);
            return request;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, "POST");
            request._request.Content = new StringContent(postData ?? string.Empty, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Http.Send(_request, (code, body, failure) =>
            {
                responseCode = code;
                downloadHandler.text = body;
                isNetworkError = failure != null;
                error = failure ?? (code >= 400 ? "HTTP/1.1 " + code + " " + (HttpStatusCode)code : null);
                operation.isDone = true;
            });
            return operation;
        }

        /// <summary>
        /// Does nothing here, whereas the engine's UnityWebRequest frees the resources that the
        /// request holds.
        /// </summary>
        public void Dispose() { }
    }
}
