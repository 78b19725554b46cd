/*
 * Uploads each file in the sync working folder to one or more HTTP endpoints, then deletes it,
 * backs it up or leaves it for retry depending on the outcome. Sincronize walks the folder oldest
 * first, possibly in parallel. For each file, PostToServer reads the target URLs from the file's
 * EVDERIA element, compresses the file into memory and posts it once per URL, and PostException
 * classifies failures by HTTP status. Lines logged while a file is handled are buffered per thread
 * in ThreadSafeLogger and written as one block when that file is done, so lines from parallel
 * files do not interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using EVDERIA.Common;
using System.Xml.Serialization;
using System.Xml;
using System.Net;
using System.Configuration;
using System.Threading.Tasks;
using System.Threading;

namespace BRIVAVIK.Sync
{
    /// <summary>
    /// Buffers lines per managed thread and hands each buffer to the shared Log in one block. Write
    /// and its matching Flush must run on the same thread, because the buffer is found by the
    /// current thread's id.
    /// </summary>
    public class ThreadSafeLogger
    {

        private Log _log;
        /// <summary>
        /// Serializes Flush calls so that one thread's block of lines is fully written before
        /// another's starts.
        /// </summary>
        private readonly Object _lock = new Object();
        /// <summary>
        /// Maps a managed thread id to that thread's unflushed lines. Each list is reached only
        /// through its own thread's id, so the List itself is not locked.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<int, List<LogLine>> _dic;

        public ThreadSafeLogger(Log log)

        {
            _log = log;
            _dic = new System.Collections.Concurrent.ConcurrentDictionary<int, List<LogLine>>();

        }
        public void Write(string line)
        {
            this.Write(line, null);
        }
        public void Write(string line, Exception ex)
        {
            // GetOrAdd creates the buffer on the first line a thread writes since its last Flush.
            List<LogLine> _buff = _dic.GetOrAdd(Thread.CurrentThread.ManagedThreadId, new List<LogLine>());
            _buff.Add(new LogLine() { Line = line, Exception = ex });

        }

        public void Flush()
        {
            // A thread that wrote nothing gets an empty list here, which the TryRemove below
            // discards again.
            List<LogLine> _buff = _dic.GetOrAdd(Thread.CurrentThread.ManagedThreadId, new List<LogLine>());
            if (_buff.Count > 0)
            {
                lock (_lock)
                {
                    _buff.ForEach(l =>
                    {
                        if (l.Exception != null)
                        {
                            // Each line is prefixed with the thread id, e.g. "7 - File posted
                            // succesfully.", so the blocks from parallel workers can be told
                            // apart.
                            _log.Write(Thread.CurrentThread.ManagedThreadId.ToString() + " - " + l.Line, l.Exception);
                        }
                        else
                        {
                            _log.Write(Thread.CurrentThread.ManagedThreadId.ToString() + " - " + l.Line);
                        }
                    });
                }
            }
            // Removing the buffer makes the next Write on this thread start a fresh one, so a pool
            // thread reused for another file does not repeat old lines.
            _dic.TryRemove(Thread.CurrentThread.ManagedThreadId, out _buff);
        }
    }
    public class SyncWorker
    {
        private bool _verbose = false;
        private ThreadSafeLogger _log;
        private bool _rawCompress;

        public bool UseUrlFromFile
        {
            get { return _useUrlFromFile; }
            set { _useUrlFromFile = value; }
        }
        private bool _useUrlFromFile = true;

        /// <summary>
        /// A failure here (the log cannot be opened, the settings cannot be read) is thrown to the
        /// caller, so no worker runs without its log.
        /// </summary>
        public SyncWorker(bool useRawCompress)
        {
            _rawCompress = useRawCompress;
            this.UseProxy = false;
            // Verbose output is on only when appSettings "verbose" is exactly "1"; any other
            // value, or a missing key, turns it off.
            _verbose = (ConfigurationManager.AppSettings["verbose"] == "1");
            this.InitializeLog();
        }

        public bool UseProxy { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }

        private void InitializeLog()
        {
            Log log = new Log(Path.Combine(Config.LogsFolderFullPath, "Brivavik.SyncSvc.log"));
            _log = new ThreadSafeLogger(log);
        }

        public void Sincronize()
        {
            this.Sincronize(false);
        }
        /// <summary>
        /// runs through the working folder uploading the files in it in an attempt to process and empty the folder
        /// </summary>
        public void Sincronize(bool MultiThreading)
        {
            // A missing NumberOfThreads key means 1. A non-numeric value makes int.Parse throw
            // before any file is touched, and 0 or a value below -1 is rejected by
            // ParallelOptions.
            int numOfThreads= int.Parse( ConfigurationManager.AppSettings["NumberOfThreads"] == null ? "1" :ConfigurationManager.AppSettings["NumberOfThreads"]);
            if (MultiThreading == false)
            {
                numOfThreads = 1;
            }
            ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = numOfThreads };
            // The folder is listed once, oldest last-write time first. With several threads this
            // orders when files start, not when they finish, and files added during the run wait
            // for the next call.
            Parallel.ForEach(Directory.GetFiles(Config.SyncServiceWorkingFolderFullPath).OrderBy(d => new FileInfo(d).LastWriteTime).ToArray(), options, (file) =>
            {
                try
                {
                    //arxisis katagrafis...
                    DateTime _start = DateTime.Now;
                    VerboseLog("Processing " + file);

                    // The size is taken before posting because a successful post deletes the file.
                    long _filesize = new FileInfo(file).Length / 1024;
                    // True only when at least one target URL answered "ok".
                    if (this.PostToServer(file))
                    {

                        _log.Write("File posted succesfully.");
                        File.Delete(file);
                    }
                    else
                    {
                        _log.Write("Server response indicates the file was not processed succesfully.");
                        this.BackupFile(file);
                    }

                    TimeSpan elapsed = DateTime.Now - _start;
                    this.VerboseLog(string.Format("File processed in {0}s. {1}kb. ", elapsed.TotalSeconds, _filesize));
                }
                catch (PostException ex)
                {
                    // A 407 from the proxy is rethrown so the run ends instead of failing each
                    // remaining file the same way; Parallel.ForEach surfaces it wrapped in an
                    // AggregateException.
                    if (ex.isProxyAuthRequired)
                    {
                        throw ex;
                    }
                    // Connectivity errors (no response, 4xx or 503) leave the file in the working
                    // folder, so a later run posts it again. Other HTTP failures move it to the
                    // backup folder.
                    if (ex.isConnectivityError)
                    {
                        _log.Write("File Post Failed. File left for retrying.", ex.InnerException);
                    }
                    else
                    {
                        _log.Write("File Post Failed.", ex.InnerException);
                        this.BackupFile(file);

                    }
                }
                catch (Exception ex)
                {
                    // Any other failure, such as an unreadable XML file or an IOException rethrown
                    // from PostToServer, backs the file up.
                    _log.Write("File Post Failed-backing up file", ex);
                    this.BackupFile(file);
                }

                this.VerboseLog("----------------------------------------");

                // The body runs synchronously on one thread, so this Flush finds the buffer the
                // Writes above filled.
                _log.Flush();
            });

        }
        /// <summary>
        /// Moves a failed file into the backup folder under its own name, renaming any file already
        /// there with that name first.
        /// </summary>
        private void BackupFile(string file)
        {
            string newName = Path.Combine(Config.SyncServiceBackupFolderFullPath, Path.GetFileName(file));
            if (File.Exists(newName))
            { // in order to avoid being overwritten

                // The file name alone is lowercased before replacing (the folders keep their case,
                // which a case-sensitive file system tells apart), so only a ".xml" extension in any
                // casing gets the suffix; other extensions keep the same name and this move fails.
                File.Move(newName, Path.Combine(Config.SyncServiceBackupFolderFullPath, Path.GetFileName(newName).ToLower().Replace(".xml", "_" + System.Guid.NewGuid().ToString().Replace("-", "") + ".xml")));
            }
            File.Move(file, newName);
            this.VerboseLog("Backing up " + file);

        }


        private bool PostToServer(string fullFilePath)
        {
            // postURL holds a comma-separated list. For example, "a,,b" yields three attempts,
            // with the empty middle entry going to Config.SyncServicePostUrl; an absent attribute
            // yields one empty entry and so one post to that default.
            string[] urls = this.getPostURLFromFile(fullFilePath).Split(',');
            if (urls.Length == 0)
            {
                urls = new string[] { Config.SyncServicePostUrl };
            }
            bool _ret = false;
            Exception lastException = null;
            // Every URL is tried even after a success, and the file counts as posted if any of
            // them returned "ok".
            foreach (string url in urls)
            {
                try
                {
                    // Reset on each attempt, so only a failure of the last URL can be thrown after
                    // the loop.
                    lastException = null;
                    // FileShare.None makes the open fail with an IOException while another process
                    // holds the file. The file is reopened and recompressed for each URL.
                    using (FileStream fs = File.Open(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        string _url = url.Length > 0 ? url : Config.SyncServicePostUrl;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            this.VerboseLog("size before gzipping:" + fs.Length.ToString());
                            if (_rawCompress)
                            {
                                Util.RawCompress(fs, ms, true);
                            }
                            else
                            {
                                Util.GZipCompress(fs, ms, true);
                            }
                            this.VerboseLog("size after gzipping:" + ms.Length.ToString());
                            // Rewinds the compressed stream. Without this, the overload below
                            // would read from the end, and the buffer it sends would stay all
                            // zeros.
                            ms.Position = 0;
                            // The post is evaluated before "|| _ret" so it is not skipped once
                            // _ret is already true.
                            _ret = this.PostToServer(ms, _url) || _ret;
                        }
                    }
                }
                catch (System.IO.IOException e)
                {
                    // An I/O failure aborts the remaining URLs and reaches Sincronize's general
                    // handler, which backs the file up. PostException is a WebException, not an
                    // IOException, so it goes to the next catch.
                    _log.Write("PostToServer - WARNING: " + e.Message);
                    throw e;

                }
                catch (Exception ex)
                {
                    if (urls.Length > 1)
                    {
                        _log.Write("--- file submit attempt failed ---");
                    }
                    // Keeping the failure instead of throwing lets the loop go on to the next URL.
                    lastException = ex;

                }
            }
            // Throws only when no URL succeeded and the last attempt failed. If the last URL
            // merely answered something other than "ok", false is returned and the file is backed
            // up.
            if ((_ret == false) && (lastException != null))
            {
                throw lastException;

            }
            return _ret;

        }
        /// <summary>
        /// Sends the compressed bytes as one POST and returns true only when the response body,
        /// lowercased, is exactly "ok". Failures come back as PostException so Sincronize can tell
        /// connectivity problems from rejected files.
        /// </summary>
        private bool PostToServer(Stream fs, string url)
        {
            string _respuesta = "";
            string server = "";
            this.VerboseLog("creating http Request Object");

            HttpWebRequest _httpRequest = (HttpWebRequest)WebRequest.Create(url);

            if (this.UseProxy)
            {
                this.VerboseLog("Getting proxy settings from IE");
                IWebProxy proxyObject = System.Net.WebRequest.GetSystemWebProxy();
                if (!String.IsNullOrEmpty(this.ProxyUser))
                {
                    proxyObject.Credentials = new System.Net.NetworkCredential(this.ProxyUser, this.ProxyPassword);
                }
                _httpRequest.Proxy = proxyObject;

            }

            // A cookie container is needed for the response's Cookies collection to be filled,
            // which is where GetServerID reads the SERVERID cookie.
            _httpRequest.CookieContainer = new CookieContainer();
            _httpRequest.AllowAutoRedirect = true;
            this.VerboseLog("Request Object created - " + url);

            // Must match the bytes written below: the whole stream from position 0, which the
            // caller rewound.
            _httpRequest.ContentLength = fs.Length;
            _httpRequest.Method = "POST";
            _httpRequest.ContentType = "text/xml";

            _httpRequest.Headers.Add("charset", "UTF-8");

            this.VerboseLog("acquiring connection");
            try
            {
                using (Stream requestStream = _httpRequest.GetRequestStream())
                {
                    this.VerboseLog("connection acquired");
                    this.VerboseLog("reading file into buffer");
                    byte[] _buffer = new byte[fs.Length];
                    fs.Read(_buffer, 0, _buffer.Length);

                    this.VerboseLog("Done");

                    this.VerboseLog("Posting file");

                    requestStream.Write(_buffer, 0, _buffer.Length);
                    this.VerboseLog("file posted.");


                }
            }
            catch (Exception ex)
            {
                // Non-web failures are wrapped in a WebException without a response, so they count
                // as connectivity errors.
                throw new PostException("Can't connect to url", ex as WebException ?? new WebException(ex.Message, ex));
            }

            try
            {
                // GetResponse also throws WebException for error statuses; its Response then
                // carries the status that PostException classifies.
                using (WebResponse httpWebResponse = _httpRequest.GetResponse())
                {
                    using (StreamReader readStream = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        _respuesta = readStream.ReadToEnd();
                    }
                    this.VerboseLog("Server:" + GetServerID(httpWebResponse, _httpRequest));
                }
            }
            catch (WebException ex)
            {
                // Taken from the error response when there is one, otherwise "N/A".
                server = GetServerID(ex.Response, _httpRequest);
                throw new PostException("Exception caught on Post.", ex)
                {
                    ServerID = server
                };
            }
            this.VerboseLog("Server Response:" + _respuesta);
            this.VerboseLog("Done!");
            // Any other body, e.g. "OK " with a trailing space, or an error text, counts as not
            // processed.
            return _respuesta.ToLower() == "ok";
        }
        /// <summary>
        /// Returns the SERVERID cookie of the response, or "N/A" when there is no response or no
        /// such cookie.
        /// </summary>
        private string GetServerID(WebResponse res, HttpWebRequest req)
        {
            req.CookieContainer.GetCookies(req.RequestUri);
            HttpWebResponse webResponse = (HttpWebResponse)res;
            if (webResponse == null || webResponse.Cookies["SERVERID"] == null)
            {
                return "N/A";

            }
            return webResponse.Cookies["SERVERID"].Value;
        }
        /// <summary>
        /// Verbose lines go through the same per-thread buffer, so they appear in the file's block
        /// at Flush.
        /// </summary>
        private void VerboseLog(string message)
        {
            if (_verbose)
            {
                _log.Write(message);

            }
        }
        /// <summary>
        /// Returns the postURL attribute of the EVDERIA element, or an empty string when the
        /// attribute is absent.
        /// </summary>
        private string getPostURLFromFile(string file)
        {
            string _retval = "";

            using (XmlReader reader = XmlReader.Create(file))
            {
                // MoveToContent skips the declaration and whitespace, so a root element named
                // EVDERIA is matched without reading further.
                reader.MoveToContent();
                // Read advances past the current node; a file without an EVDERIA element ends the
                // loop at its end, with no postURL.
                while (reader.Name != "EVDERIA" && reader.Read())
                {
                    reader.MoveToContent();
                }

                reader.MoveToAttribute("postURL");
                _retval = reader.Value;
            }
            return _retval;
        }
    }

    /// <summary>
    /// Records how Sincronize should treat a failed post, decided once from the inner
    /// WebException's response.
    /// </summary>
    public class PostException : WebException
    {
        public PostException(string message, WebException inner)
            : base(message, inner)
        {
            HttpWebResponse resp = inner.Response as HttpWebResponse;
            // A connectivity error means no response at all, or a status of 400 to 499 or 503. For
            // example, 404 leaves the file for retry, while 500 gets it backed up.
            this.isConnectivityError = inner.Response == null ||
                ((((int)resp.StatusCode < 500) && ((int)resp.StatusCode >= 400)) ||
                resp.StatusCode == HttpStatusCode.ServiceUnavailable);
            // 407 is also in the 4xx range, so it is a connectivity error as well; Sincronize
            // checks this flag first.
            this.isProxyAuthRequired = resp != null && resp.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
        }

        public string ServerID
        {
            get;
            set;
        }

        public bool isConnectivityError
        {
            get;
            set;
        }
        public bool isProxyAuthRequired { get; set; }
    }
}
