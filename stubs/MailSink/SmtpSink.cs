// Stand-in of a mail server for tries and tests: a plain SMTP server on 127.0.0.1 that accepts every message
// (no TLS, no sign-in) and stores it as an .eml file in its folder.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MailSink
{
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string folder;

        public SmtpSink(string folder, int port = 0)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public int Port { get; }

        public void Dispose() => listener.Stop();

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.Latin1))
            using (var writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 127.0.0.1 MailSink");
                string? line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                    switch (command)
                    {
                        case "EHLO":
                        case "HELO":
                            writer.WriteLine("250 127.0.0.1");
                            break;
                        case "MAIL":
                        case "RCPT":
                        case "RSET":
                        case "NOOP":
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.Append(line.StartsWith('.') ? line.Substring(1) : line).Append("\r\n");
                            string file = MessageFile.Save(folder, "smtp", Encoding.Latin1.GetBytes(data.ToString()));
                            writer.WriteLine("250 OK " + Path.GetFileName(file));
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        default:
                            writer.WriteLine("502 Command not implemented");
                            break;
                    }
                }
            }
        }
    }

    internal static class MessageFile
    {
        private static int count;

        public static string Save(string folder, string prefix, byte[] content)
        {
            string file = Path.Combine(folder, $"{prefix}-{DateTime.Now:yyyyMMdd-HHmmss}-{Interlocked.Increment(ref count)}.eml");
            File.WriteAllBytes(file, content);
            return file;
        }
    }
}
