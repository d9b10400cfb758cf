// Stand-in for the storage, sign-in, update and feedback servers: serves a folder over HTTP.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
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

        public static HttpListener Start(string folder, string prefix, string account)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Serve(listener.GetContext(), folder, account); }
                    catch (Exception) { } // the listener stopped or the client went away
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListenerContext context, string folder, string account)
        {
            var request = context.Request;
            var response = context.Response;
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
                    body = string.Concat(Directory.GetDirectories(path).Select(d => Path.GetFileName(d) + "/")
                        .Concat(Directory.GetFiles(path).Select(Path.GetFileName))
                        .OrderBy(name => name, StringComparer.Ordinal).Select(name => name + "\n"));
                else
                    body = File.ReadAllText(path);
            }
            catch (IOException)
            {
                response.StatusCode = 404;
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
