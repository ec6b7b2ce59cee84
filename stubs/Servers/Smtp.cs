// Stand-in for smtp.gmail.com:587: STARTTLS with the stand-ins' certificate, any AUTH accepted, each message
// received written to stubs/.mail/<time>-<id>.eml.
using System.Buffers;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Servers
{
    /// <summary>
    /// Unlike Gmail, which checks each login and delivers the mail it takes, this server accepts
    /// any credentials and only writes messages to disk, never relaying them.
    /// </summary>
    static class Smtp
    {
        class Store(string folder) : MessageStore
        {
            public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                Directory.CreateDirectory(folder);
                var file = Path.Combine(folder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml");
                await File.WriteAllBytesAsync(file, buffer.ToArray(), cancellationToken);
                return SmtpResponse.Ok;
            }
        }

        public static void Start(X509Certificate2 cert, string mailFolder)
        {
            var options = new SmtpServerOptionsBuilder()
                .ServerName("smtp.gmail.com")
                .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, 587)).Certificate(cert).AllowUnsecureAuthentication(false))
                .Build();
            var services = new SmtpServer.ComponentModel.ServiceProvider();
            services.Add(new Store(mailFolder));
            services.Add(new DelegatingUserAuthenticator((user, password) => true));
            _ = new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
        }
    }
}
