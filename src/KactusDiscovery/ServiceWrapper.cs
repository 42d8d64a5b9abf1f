using System.ServiceModel;
namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            // The path is the contract's type name, so T must be named as the service publishes
            // it.
            var address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            // Transport security must match the server's binding.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
