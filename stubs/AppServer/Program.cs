// Stand-in for the application server, which can't be had here: hosts ServidorKSlRcapr at
// net.tcp://localhost:PORT/ (PORT from the first argument, 8090 when none) until it is stopped.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KSlRcaprBD.ServiceReference;
namespace AppServer
{
    public static class Program
    {
        public static ServiceHost Abrir(string puerto)
        {
            var host = new ServiceHost(typeof(ServidorKSlRcapr));
            var punto = host.AddServiceEndpoint(typeof(IKSlRcaprWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            KactusDiscovery.TiposConocidos.Aplicar(punto.Contract);
            // Mono's service sends a fault's text only with this set.
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string puerto = args.Length > 0 ? args[0] : "8090";
            Abrir(puerto);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + puerto + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
