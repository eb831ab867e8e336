using System.Net;
using System.Net.Http;
using System.Security.Authentication;

namespace MelroLia
{
    /// <summary>
    /// Creates HttpClients that speak TLS 1.2 or 1.3 only, check server certificates and follow no redirect to plain HTTP.
    /// </summary>
    public static class SecureHttpClientFactory
    {
        public static HttpClient Create()
        {
            var handler = new SocketsHttpHandler
            {
                SslOptions = { EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13 },
                AutomaticDecompression = DecompressionMethods.All,
                AllowAutoRedirect = false
            };
            return new HttpClient(handler);
        }
    }
}
