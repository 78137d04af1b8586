// Stand-in for the calendar server that RemoteServerConnector talks to, and for the informer's
// web services (exchange rates, external IP address, city, weather), none of which can be had
// here. It serves one folder over HTTP: any path ending in index.php lists the folder's file names
// separated by "<br />", a path ending in a slash (the root path among them) returns index.html,
// and any other path returns the file named by its last part (so a doubled slash before it does
// no harm, and the query is left out).
// Everything it answers is read from the folder at the time of the request. It accepts requests
// sent to it as a proxy, so a client keeps the server address it names and only
// WebRequest.DefaultWebProxy points it here.
//
// Start: CalendarServer.exe FOLDER PORT   (under Mono: mono CalendarServer.exe FOLDER PORT)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace CalendarServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: CalendarServer FOLDER PORT");
                Environment.Exit(2);
            }

            using (HttpListener listener = Start(args[0], int.Parse(args[1])))
            {
                Console.WriteLine("Serving {0} on port {1}", Path.GetFullPath(args[0]), args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Starts answering on every address of the given port and returns the listener; disposing
        /// it stops the server.
        /// </summary>
        public static HttpListener Start(string folder, int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(() => Serve(listener, Path.GetFullPath(folder))) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener, string folder)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }

                using (HttpListenerResponse response = context.Response)
                {
                    string name = context.Request.Url.AbsolutePath.Split('/').Last();
                    if (name.Length == 0)
                        name = "index.html";
                    string path = Path.Combine(folder, name);
                    byte[] body;
                    if (name == "index.php")
                    {
                        body = Encoding.UTF8.GetBytes(string.Join("<br />", Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f)));
                        response.ContentType = "text/html; charset=utf-8";
                    }
                    else if (File.Exists(path))
                    {
                        body = File.ReadAllBytes(path);
                        response.ContentType = name.EndsWith(".xml") ? "text/xml; charset=utf-8" : "text/html; charset=utf-8";
                    }
                    else
                    {
                        response.StatusCode = 404;
                        body = Encoding.UTF8.GetBytes("Not found: " + name);
                    }
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
