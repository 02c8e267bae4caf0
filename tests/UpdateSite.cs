/*
 * A test fixture that pairs a temporary folder tree with a local HTTP server. Files maps a request
 * path, without its leading slash, to the bytes to send; any other path gets a 404. A background
 * thread records each requested path in Requested and serves requests until Dispose closes the
 * listener. Dispose then deletes the whole root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace BurracoWebUpdaterZIP.Tests
{
    /// <summary>
    /// A program folder and a download folder under a temporary root, and an update web server on
    /// 127.0.0.1 that serves the files the test puts into Files.
    /// </summary>
    public sealed class UpdateSite : IDisposable
    {
        /// <summary>
        /// The 32 hex digits of the Guid give each fixture its own root, so tests do not share
        /// folders.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "bwu-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>
        /// The server thread adds to this list under a lock on the list itself.
        /// </summary>
        public readonly List<string> Requested = new List<string>();
        public readonly string BaseUrl;
        /// <summary>
        /// Sends the files chunked, with no Content-Length.
        /// </summary>
        public bool Chunked;
        private readonly HttpListener m_hlListener = new HttpListener();

        public UpdateSite()
        {
            // Only the program folder is created, which creates Root too; the download folder is
            // left for the updater to make.
            Directory.CreateDirectory(ProgramDir);
            // BaseUrl ends with '/', so ListUrl and the request paths join onto it directly.
            BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
            m_hlListener.Prefixes.Add(BaseUrl);
            m_hlListener.Start();
            // The background thread lets the test process exit even while GetContext is waiting.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string DownloadDir { get { return Path.Combine(Root, "download"); } }
        public string ProgramDir { get { return Path.Combine(Root, "program"); } }
        public string ListUrl { get { return BaseUrl + "update.xml"; } }

        /// <summary>
        /// The updater joins these with file names itself, so they end with a separator; under Mono
        /// they are written with backslashes, which MONO_IOMAP=all maps.
        /// </summary>
        public static string UpdaterPath(string p_sDir)
        {
            // For example, on Unix "/tmp/bwu-x/program" becomes "\tmp\bwu-x\program\".
            return (p_sDir + Path.DirectorySeparatorChar).Replace('/', '\\');
        }

        public BurracoWebUpdater NewUpdater(string p_sServerURL)
        {
            BurracoWebUpdater bwu = new BurracoWebUpdater();
            bwu.ServerURL = p_sServerURL;
            bwu.DownloadPath = UpdaterPath(DownloadDir);
            bwu.ProgramPath = UpdaterPath(ProgramDir);
            bwu.ServerType = ServerType.Http;
            return bwu;
        }

        /// <summary>
        /// Serves update.xml with the given file entries, each one as (name, version, remove).
        /// </summary>
        public void List(params string[][] p_sEntries)
        {
            // The path element points at this server's root, and each file line adds one entry.
            StringBuilder sb = new StringBuilder("<update>\n  <path url=\"" + BaseUrl + "\"/>\n");
            foreach (string[] e in p_sEntries)
                sb.AppendFormat("  <file name=\"{0}\" version=\"{1}\" remove=\"{2}\"/>\n", e[0], e[1], e[2]);
            // Each call replaces update.xml, so one site can serve several runs in turn.
            Files["update.xml"] = Encoding.UTF8.GetBytes(sb.Append("</update>\n").ToString());
        }

        public static byte[] Zip(string p_sEntryName, string p_sContent)
        {
            MemoryStream ms = new MemoryStream();
            // The using block finishes the archive before ToArray runs, and MemoryStream.ToArray
            // still works after the stream is closed.
            using (ZipOutputStream zos = new ZipOutputStream(ms))
            {
                byte[] data = Encoding.UTF8.GetBytes(p_sContent);
                zos.PutNextEntry(new ZipEntry(p_sEntryName));
                zos.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; stopping the listener releases it for the
            // caller.
            TcpListener tl = new TcpListener(IPAddress.Loopback, 0);
            tl.Start();
            int port = ((IPEndPoint)tl.LocalEndpoint).Port;
            tl.Stop();
            return port;
        }

        private void Serve()
        {
            while (m_hlListener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    // GetContext throws once Close stops the listener, and that ends this thread.
                    ctx = m_hlListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // For example, "/sub/missing.txt.zip" becomes the key "sub/missing.txt.zip".
                string sName = ctx.Request.Url.AbsolutePath.TrimStart('/');
                byte[] data;
                lock (Requested)
                    Requested.Add(sName);
                if (Files.TryGetValue(sName, out data))
                {
                    if (Chunked)
                        ctx.Response.SendChunked = true;
                    else
                        ctx.Response.ContentLength64 = data.Length;
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                }
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            m_hlListener.Close();
            try
            {
                // An IOException, for example from a file still in use, is ignored; other
                // exceptions pass through.
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
