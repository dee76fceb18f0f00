using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens channels of contract T to the app server on the host and TCP port given. The contract
    /// requires a session, so the binding is a session binding and each Channel is a new session.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
