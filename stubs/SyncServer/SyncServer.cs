// Stand-in for the upload server of the sync service (BRIVAVIK.SyncService), which cannot be had here. Takes the
// gzipped XML files that SyncWorker posts, keeps each one, unzipped, in a folder, and answers by the
// last segment of the request path: a number is answered with that HTTP status, anything else with "ok".
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace SyncServer
{
    public class UploadServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private int count;

        public UploadServer(string prefix, string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Keeps the post as folder/NNNN_path.xml (NNNN counts the posts, path is the request path with "_"
        /// between its segments), then answers.
        /// </summary>
        private void Handle(HttpListenerContext context)
        {
            string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            int status = 200;
            string answer = "ok";
            string name = Interlocked.Increment(ref count).ToString("0000") + "_" + string.Join("_", segments) + ".xml";
            using (var zip = new GZipStream(context.Request.InputStream, CompressionMode.Decompress))
            using (var file = File.Create(Path.Combine(folder, name)))
                zip.CopyTo(file);
            if (int.TryParse(segments[segments.Length - 1], out int code))
            {
                status = code;
                answer = ((HttpStatusCode)code).ToString();
            }
            Console.WriteLine(name + " -> " + status + " " + answer);
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// SyncServer.exe [prefix, default http://127.0.0.1:8085/] [folder of the received files, default received]
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
            using (var server = new UploadServer(prefix, Path.GetFullPath(args.Length > 1 ? args[1] : "received")))
            {
                server.Start();
                Console.WriteLine("Sync upload server stand-in listening on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
