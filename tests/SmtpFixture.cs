/*
 * Runs aiosmtpd as a child process on a free loopback port and stores received mail in a new
 * Maildir under the temp folder. The constructor waits until the port accepts connections, Mails
 * lists the messages delivered so far, and Dispose kills the process and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Backend.Tests
{
    /// <summary>A real SMTP server (Debian's aiosmtpd) on a free port of 127.0.0.1, storing the mails in a Maildir.</summary>
    public class SmtpFixture : IDisposable
    {
        public readonly int Port;
        public readonly string Maildir = Path.Combine(Path.GetTempPath(), "maildir-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;

        public SmtpFixture()
        {
            // Port 0 makes the system choose a free port, and the listener is stopped so that the
            // server can bind to it.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            Port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + Maildir) { UseShellExecute = false });
            // Polls up to 100 times at 100 ms intervals, about ten seconds in all. If the port
            // never opens, the constructor returns anyway.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public string[] Mails()
        {
            var folder = Path.Combine(Maildir, "new");
            // Delivered messages land in the "new" subfolder, which may not exist before the first
            // mail, so an empty array is returned until then.
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        public void Dispose()
        {
            server.Kill();
            // Errors from the cleanup are ignored.
            try { Directory.Delete(Maildir, true); } catch { }
        }
    }
}
