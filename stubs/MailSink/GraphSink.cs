// Stand-in of Microsoft Graph (Exchange Online) for tries and tests: an HTTP listener on 127.0.0.1 that takes
// POST .../sendMail with a MIME message (base64, text/plain, as the Rebex stand-in sends it) and stores it as an
// .eml file in its folder. Point the program at it with AXP2_GRAPH_ENDPOINT_OVERRIDE=http://127.0.0.1:PORT/v1.0.
using System.Net;
using System.Text;

namespace MailSink
{
    public sealed class GraphSink : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public GraphSink(string folder, int port)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            Port = port;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = ServeAsync();
        }

        public int Port { get; }

        public void Dispose() => listener.Close();

        private async Task ServeAsync()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) when (listener.IsListening) { continue; }
                catch (Exception) { return; }
                HttpListenerRequest request = context.Request;
                using HttpListenerResponse response = context.Response;
                if (request.HttpMethod != "POST" || !request.Url!.AbsolutePath.EndsWith("/sendMail", StringComparison.Ordinal))
                {
                    Answer(response, 404, "ResourceNotFound", "Resource not found for the segment.");
                    continue;
                }
                if (request.Headers["Authorization"]?.StartsWith("Bearer ", StringComparison.Ordinal) != true)
                {
                    Answer(response, 401, "InvalidAuthenticationToken", "Access token is empty.");
                    continue;
                }
                using var reader = new StreamReader(request.InputStream, Encoding.ASCII);
                try
                {
                    MessageFile.Save(folder, "graph", Convert.FromBase64String(reader.ReadToEnd()));
                    response.StatusCode = 202;
                }
                catch (FormatException)
                {
                    Answer(response, 400, "ErrorMimeContentInvalidBase64String", "Invalid base64 string for MIME content.");
                }
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string code, string message)
        {
            response.StatusCode = status;
            response.ContentType = "application/json";
            byte[] body = Encoding.UTF8.GetBytes($"{{\"error\":{{\"code\":\"{code}\",\"message\":\"{message}\"}}}}");
            response.OutputStream.Write(body);
        }
    }
}
