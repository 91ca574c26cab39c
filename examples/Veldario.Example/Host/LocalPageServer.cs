/*
 * Every request, whatever its path or method, gets the same UTF-8 page. The page is written on a
 * pool thread after the delay, so a slow answer never holds up accepting the next request.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Veldario.Example.Host
{
    /// <summary>
    /// A page served over HTTP on 127.0.0.1 at a free port, answered after the given delay; stands for the
    /// servers the web client talks to.
    /// </summary>
    public sealed class LocalPageServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string page;
        private readonly int delayMs;

        public LocalPageServer(string page, int delayMs = 0)
        {
            this.page = page;
            this.delayMs = delayMs;
            // Port 0 lets the system choose a free port; the probe listener is stopped right away
            // so that HttpListener can take the port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // HttpListener prefixes must end with a slash, which is why the URL ends in one.
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread does not keep the process alive after the host exits.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // GetContext blocks until a request arrives; once Dispose closes the listener
                    // it throws, and the outer catch ends the loop.
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        Thread.Sleep(delayMs);
                        try
                        {
                            var bytes = Encoding.UTF8.GetBytes(page);
                            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            context.Response.Close();
                        }
                        catch (Exception) { } // the client gave up waiting
                    });
                }
            }
            catch (Exception) { } // stopped
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
