// Stand-in for the vendor's datastore server (https://aw.fendalia.de/aw/datastore), which these machines can't reach.
// It serves the visits of a folder laid out as <folder>/<appId>/<visitId>.json on 127.0.0.1:<port>:
//   ?license=<appId>|<appKey>&action=query                      the licence's visit ids, one a line
//   ?license=<appId>|<appKey>&visitid=<visitId>&action=fetch    the visit's JSON text
// It checks no key. Start: DataStore.exe <port> [folder]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace fendaLia.DataStore
{
    public static class DataStore
    {
        public static void Main(string[] args)
        {
            var port = int.Parse(args[0]);
            var folder = args.Length > 1 ? args[1] : ".";
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine("DataStore stand-in: http://127.0.0.1:{0}/aw/datastore serves {1}", port, Path.GetFullPath(folder));
            Serve(listener, folder);
        }

        /// <summary>
        /// Answers the requests until the listener stops.
        /// </summary>
        public static void Serve(HttpListener listener, string folder)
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

                var query = context.Request.QueryString;
                var appDir = Path.Combine(folder, Path.GetFileName((query["license"] ?? "").Split('|')[0]));
                string answer = null;
                if (query["action"] == "query" && Directory.Exists(appDir))
                {
                    answer = string.Join("\n", Directory.GetFiles(appDir, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(id => id));
                }
                else if (query["action"] == "fetch")
                {
                    var visitFile = Path.Combine(appDir, Path.GetFileName(query["visitid"] ?? "") + ".json");
                    answer = File.Exists(visitFile) ? File.ReadAllText(visitFile, Encoding.UTF8) : null;
                }

                var data = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }
    }
}
