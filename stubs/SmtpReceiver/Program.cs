// Stands in for the mail server the product's own mail goes to (SMTP without TLS or AUTH, as
// MailConfig.xml names it). It listens on 127.0.0.1 only and keeps each message as
// <folder>/NNN.eml, its attachments saved under <folder>/NNN/ by their file names; the .eml is
// written last.
// Usage: SmtpReceiver <folder> [--port N (2525)]
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using SmtpServer;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace SmtpReceiver
{
    internal class Program
    {
        private static async Task Main(string[] args)
        {
            var folder = Directory.CreateDirectory(args[0]).FullName;
            var port = args.Length > 2 && args[1] == "--port" ? int.Parse(args[2]) : 2525;

            var options = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(builder => builder.Endpoint(new IPEndPoint(IPAddress.Loopback, port)))
                .Build();
            var services = new ServiceProvider();
            services.Add(new FolderStore(folder));

            Console.WriteLine($"SmtpReceiver on 127.0.0.1:{port}; messages go to {folder}");
            await new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
        }
    }

    internal class FolderStore : MessageStore
    {
        private readonly string folder;
        private int received;

        public FolderStore(string folder)
        {
            this.folder = folder;
        }

        public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            var name = Path.Combine(folder, Interlocked.Increment(ref received).ToString("D3"));
            var bytes = buffer.ToArray();
            var message = MimeMessage.Load(new MemoryStream(bytes));
            var attachments = message.Attachments.OfType<MimePart>().ToList();
            foreach (var attachment in attachments)
            {
                Directory.CreateDirectory(name);
                using var file = File.Create(Path.Combine(name, Path.GetFileName(attachment.FileName)));
                attachment.Content.DecodeTo(file);
            }
            File.WriteAllBytes(name + ".eml", bytes);
            Console.WriteLine($"{Path.GetFileName(name)}.eml: {message.From} -> {message.To}: {message.Subject} ({attachments.Count} attachments)");
            return Task.FromResult(SmtpResponse.Ok);
        }
    }
}
