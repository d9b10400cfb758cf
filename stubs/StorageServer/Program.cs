// Stand-in for the storage, sign-in, update and feedback servers: serves a folder over HTTP.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace StorageServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0], args[1], args[2]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string folder, string prefix, string account)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true) Serve(listener.GetContext(), folder, account);
            }) { IsBackground = true }.Start();
        }

        private static void Serve(HttpListenerContext context, string folder, string account)
        {
            var request = context.Request;
            var path = Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/'));
            var body = "";
            try
            {
                if (request.Url.AbsolutePath == "/login")
                    body = account + " " + Guid.NewGuid().ToString("N");
                else if (request.HttpMethod == "DELETE")
                {
                    if (Directory.Exists(path)) Directory.Delete(path, true);
                    else File.Delete(path);
                }
                else if (request.HttpMethod == "POST")
                    using (var reader = new StreamReader(request.InputStream))
                        File.AppendAllText(path, reader.ReadToEnd());
                else if (Directory.Exists(path))
                    body = string.Concat(Directory.GetDirectories(path).Select(d => Path.GetFileName(d) + "/\n")
                        .Concat(Directory.GetFiles(path).Select(f => Path.GetFileName(f) + "\n")).OrderBy(name => name));
                else
                    body = File.ReadAllText(path);
            }
            catch (IOException)
            {
                context.Response.StatusCode = 404;
            }
            using (var writer = new StreamWriter(context.Response.OutputStream))
                writer.Write(body);
        }
    }
}
