// Stand-in for the licence server (the real one can't be had here). It listens on loopback and
// answers every activation request with "BAD", so no licence is ever granted.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public class RefusingLicenseServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <param name="prefix">e.g. http://localhost:8745/ (the default of Settings.ActivationUrl)</param>
        public RefusingLicenseServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
        }

        public int Requests { get; private set; }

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
                var body = Encoding.ASCII.GetBytes("BAD\n");
                context.Response.StatusCode = 200;
                context.Response.ContentType = "text/plain";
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
            var prefix = args.Length > 0 ? args[0] : "http://localhost:8745/";
            using (var server = new RefusingLicenseServer(prefix))
            {
                server.Start();
                Console.WriteLine("Licence server stand-in refusing every activation on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
