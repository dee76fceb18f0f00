using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens channels of contract T to the app server on host valueA, TCP port valueB. The contract
    /// requires a session, so the binding is a session binding and each Channel is a new session.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
