// Stand-in for the maker's discovery library, which can't be had here: a WCF channel for contract T
// to the application server at net.tcp://HOST:PORT/ over NetTcpBinding without security.
using System.ServiceModel;
namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string puerto)
        {
            var fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + puerto + "/"));
            TiposConocidos.Aplicar(fabrica.Endpoint.Contract);
            Channel = (T)new CanalMono<T>(fabrica.CreateChannel()).GetTransparentProxy();
        }
    }
}
