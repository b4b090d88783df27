using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        // valueA: nombre del servidor de aplicaciones; valueB: su puerto
        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, new EndpointAddress(new Uri("net.tcp://" + valueA + ":" + valueB + "/")));
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
