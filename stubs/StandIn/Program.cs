// Stand-in for the outside servers the parts talk to (Shoepping, Gambio, Amazon MWS, eBay, ...):
// one HttpListener on 127.0.0.1, one class per service, state in memory, loaded from the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StandIn
{
    /// <summary>One service of the stand-in; it answers the requests under its own first path segment.</summary>
    public abstract class Service
    {
        public string Data { get; set; }
        public string BaseUrl { get; set; }

        public abstract void Handle(HttpListenerContext ctx, string path, byte[] body);

        /// <summary>The parts of a multipart/form-data body: each part's head and its bytes.</summary>
        public static IEnumerable<KeyValuePair<string, byte[]>> Multipart(HttpListenerContext ctx, byte[] body)
        {
            var latin1 = Encoding.GetEncoding(28591);
            var boundary = "--" + ctx.Request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            foreach (var section in latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
            {
                var split = section.IndexOf("\r\n\r\n");
                if (split < 0) continue;
                var content = section.Substring(split + 4);
                yield return new KeyValuePair<string, byte[]>(section.Substring(0, split), latin1.GetBytes(content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content));
            }
        }

        public static void Reply(HttpListenerContext ctx, int status, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text ?? "");
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }

    public class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, Service> Services = new Dictionary<string, Service>();
        public string Url { get; }

        public Server(int port, string dataFolder)
        {
            Url = "http://127.0.0.1:" + port + "/";
            Add("shoepping", new ShoeppingService(), dataFolder);
            Add("mws", new MwsService(), dataFolder);
            Add("templates", new TemplatesService(), dataFolder);
            Add("oauth", new OAuthService(), dataFolder);
            Add("gambio", new GambioService(), dataFolder);
            Add("ebay", new EBayService(), dataFolder);
            listener.Prefixes.Add(Url);
        }

        private void Add(string name, Service service, string dataFolder)
        {
            service.Data = Path.Combine(dataFolder, name);
            // All services share one local host and are told apart by their first path segment,
            // where the real services each have their own host; BaseUrl is the address a client is
            // pointed at instead of the real one.
            service.BaseUrl = Url + name;
            Services[name] = service;
        }

        public T Get<T>() where T : Service
        {
            foreach (var s in Services.Values) if (s is T) return (T)s;
            return null;
        }

        public Server Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
            return this;
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                var buffer = new MemoryStream();
                ctx.Request.InputStream.CopyTo(buffer);
                var body = buffer.ToArray();
                var path = ctx.Request.Url.AbsolutePath.Trim('/');
                var slash = path.IndexOf('/');
                var name = slash < 0 ? path : path.Substring(0, slash);
                Service service;
                if (Services.TryGetValue(name, out service))
                {
                    lock (service) service.Handle(ctx, slash < 0 ? "" : path.Substring(slash + 1), body);
                }
                else Service.Reply(ctx, 404, "text/plain", "no service " + name);
            }
            catch (Exception ex)
            {
                try { Service.Reply(ctx, 500, "text/plain", ex.ToString()); } catch { }
            }
            finally
            {
                try { ctx.Response.Close(); } catch { }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new Server(int.Parse(args[0]), args[1]).Start())
            {
                Console.WriteLine("StandIn listening on " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
