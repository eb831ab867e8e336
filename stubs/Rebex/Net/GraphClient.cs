// Stand-in for Rebex.Net.GraphClient (Rebex components are paid and not served): sends a message through
// Microsoft Graph's sendMail as MIME (base64, text/plain) with HttpClient. The Graph base address comes from
// the environment variable AXP2_GRAPH_ENDPOINT_OVERRIDE (e.g. http://127.0.0.1:8025/v1.0 for the local Graph
// stand-in, stubs/MailSink), else https://graph.microsoft.com/v1.0.
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Rebex.Mail;

namespace Rebex.Net
{
    public class GraphSettings
    {
        public int MaxThrottlingRetryCount { get; set; }
        public GraphImpersonation? Impersonation { get; set; }
    }

    /// <summary>Sends as (from the mailbox of) another user, e.g. a shared mailbox.</summary>
    public class GraphImpersonation
    {
        public GraphImpersonation(string mailbox)
        {
            Mailbox = mailbox;
        }

        public string Mailbox { get; }
    }

    public class GraphClient : IDisposable
    {
        private const string EndpointVariable = "AXP2_GRAPH_ENDPOINT_OVERRIDE";
        private HttpClient? http;

        public GraphSettings Settings { get; } = new GraphSettings();

        public void Connect()
        {
            string endpoint = Environment.GetEnvironmentVariable(EndpointVariable) is { Length: > 0 } value ? value : "https://graph.microsoft.com/v1.0";
            http = new HttpClient { BaseAddress = new Uri(endpoint.TrimEnd('/') + "/") };
        }

        public void Login(string accessToken)
        {
            Connected().DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        public void SendMessage(MailMessage message)
        {
            HttpClient client = Connected();
            string user = Settings.Impersonation == null ? "me" : "users/" + Uri.EscapeDataString(Settings.Impersonation.Mailbox);
            using var mime = new MemoryStream();
            message.ToMimeMessage().WriteTo(mime);
            string payload = Convert.ToBase64String(mime.ToArray());
            for (int attempt = 0; ; attempt++)
            {
                using var content = new StringContent(payload, Encoding.ASCII, "text/plain");
                using HttpResponseMessage response = client.PostAsync(user + "/sendMail", content).GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode)
                    return;
                if ((int)response.StatusCode == 429 && attempt < Settings.MaxThrottlingRetryCount)
                {
                    Thread.Sleep(response.Headers.RetryAfter?.Delta ?? TimeSpan.FromSeconds(1));
                    continue;
                }
                throw new InvalidOperationException(ErrorText(response));
            }
        }

        public void Disconnect()
        {
            http?.Dispose();
            http = null;
        }

        public void Dispose() => Disconnect();

        private HttpClient Connected() => http ?? throw new InvalidOperationException("Not connected.");

        // Graph answers errors as {"error":{"code":..,"message":..}}
        private static string ErrorText(HttpResponseMessage response)
        {
            string status = (int)response.StatusCode + " " + response.ReasonPhrase;
            string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            try
            {
                JsonElement error = JsonDocument.Parse(body).RootElement.GetProperty("error");
                return error.GetProperty("message").GetString() + " (" + error.GetProperty("code").GetString() + ", " + status + ")";
            }
            catch (Exception)
            {
                return "Microsoft Graph: " + status;
            }
        }
    }
}
