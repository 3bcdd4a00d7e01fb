using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using StandIn;

// The host drives the parts from one thread; so do the tests.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>Starts the stand-in servers in-process on a free port, on a fresh copy of example/data.</summary>
    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// Computed once per process by walking up from the test binaries' folder until a folder
        /// holds Backend.sln.
        /// </summary>
        public static readonly string Root = FindRoot();
        public readonly string Data;
        public readonly Server Server;

        public StandInFixture()
        {
            Data = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            // Working on a copy keeps tests that change data from touching example/data.
            Copy(Path.Combine(Root, "example", "data"), Data);
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            Server = new Server(port, Data).Start();
            // Clients with LogResponse write their replies into this folder, and ShoeppingTests
            // reads them from there.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Dalnetia II"));
        }

        public string Url(string service)
        {
            // The service name is appended directly, so Url("shoepping") is Server.Url followed by
            // "shoepping".
            return Server.Url + service;
        }

        private static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Backend.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            // Copies files first and then recurses into each subfolder.
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public void Dispose()
        {
            Server.Dispose();
            // A failed delete is ignored.
            try { Directory.Delete(Data, true); } catch { }
        }
    }
}
