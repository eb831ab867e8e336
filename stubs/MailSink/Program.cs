// Local mail stand-ins for tries: dotnet run --project stubs/MailSink -- FOLDER [SMTP-PORT] [GRAPH-PORT]
namespace MailSink
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "mailsink");
            int smtpPort = args.Length > 1 ? int.Parse(args[1]) : 2525;
            int graphPort = args.Length > 2 ? int.Parse(args[2]) : 8025;
            using var smtp = new SmtpSink(folder, smtpPort);
            using var graph = new GraphSink(folder, graphPort);
            Console.WriteLine($"SMTP on 127.0.0.1:{smtp.Port}, Graph on http://127.0.0.1:{graph.Port}/v1.0 - messages go to {folder}. Ctrl+C ends.");
            var end = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; end.Set(); };
            end.Wait();
        }
    }
}
