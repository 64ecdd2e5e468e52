// Stand-in for the update server (the real one can't be had here). It listens on loopback and
// answers every request with the version.xml that AutoUpdate reads: the version given on its
// command line, a download address and a description.
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace UpdateServer
{
    public class VersionServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly string _version;

        /// <param name="prefix">e.g. http://localhost:8746/ (then Settings.UpdateUrl is http://localhost:8746/version.xml)</param>
        /// <param name="version">the newest version, e.g. 5.1.0.0</param>
        public VersionServer(string prefix, string version)
        {
            _prefix = prefix;
            _version = version;
            _listener.Prefixes.Add(prefix);
        }

        public int Requests { get; private set; }

        /// <summary>The document served: root aldemex with version, url and description.</summary>
        public string VersionXml
        {
            get
            {
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<aldemex>\n"
                    + "  <version>" + SecurityElement.Escape(_version) + "</version>\n"
                    + "  <url>" + SecurityElement.Escape(_prefix + "download/AldeMex-" + _version + ".zip") + "</url>\n"
                    + "  <description>AldeMex " + SecurityElement.Escape(_version) + ".</description>\n"
                    + "</aldemex>\n";
            }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Requests++;
                var body = Encoding.UTF8.GetBytes(VersionXml);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://localhost:8746/";
            var version = args.Length > 1 ? args[1] : "5.0.0.0";
            using (var server = new VersionServer(prefix, version))
            {
                server.Start();
                Console.WriteLine("Update server stand-in serving version " + version + " on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
