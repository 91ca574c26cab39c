using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using Veldario.SoltaVel.Smev;
using Veldario.SoltaVel.SignOVService;

namespace Veldario.SignOVHost
{
    /// <summary>
    /// Self-host of the SignOV service (IIS hosts it in production): ServiceHost with BasicHttpBinding on 127.0.0.1,
    /// settings SignThumbprint and storeLocation from this program's .config. Given a SOAP file, it signs it once
    /// through a WCF client, as a caller of the service does, and prints the answer.
    /// Usage: Veldario.SignOVHost.exe [envelope.xml] [port]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = args.Length > 1 ? int.Parse(args[1]) : FreePort();
            var address = new Uri("http://127.0.0.1:" + port + "/SignOV");
            using (var host = Start(address))
            {
                Console.WriteLine("SignOV service listening at " + address);
                if (args.Length > 0)
                {
                    var factory = new ChannelFactory<ISignOVServive>(new BasicHttpBinding(), address.ToString());
                    try
                    {
                        var signed = factory.CreateChannel().SignOV(new RequestSignOV { MR = MR.MR255, SOAP = File.ReadAllText(args[0]) });
                        Console.WriteLine("Signed envelope:");
                        Console.WriteLine(signed);
                    }
                    catch (FaultException ex)
                    {
                        Console.WriteLine("Service fault: " + ex.Message);
                        return 1;
                    }
                    finally
                    {
                        factory.Abort();
                    }
                }
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
            return 0;
        }

        public static ServiceHost Start(Uri address)
        {
            var host = new ServiceHost(typeof(SignOVServive), address);
            host.AddServiceEndpoint(typeof(ISignOVServive), new BasicHttpBinding(), "");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
