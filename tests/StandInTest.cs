using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServerBridge;
using AppServerStandIn;
using Xunit;

// The stand-in keeps its login pair for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Opens the stand-in app server in-process on a free loopback port and points a bridge at it,
    /// as the COM client does with Set_Appserver.
    /// </summary>
    public abstract class StandInTest : IDisposable
    {
        protected const string User = "ana";
        protected const string Password = "secreto";
        protected readonly int port;
        protected ServiceHost host;
        protected readonly ComAppServerWrapper bridge = new ComAppServerWrapper();

        protected StandInTest()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Open(port, User, Password);
            bridge.Set_Appserver("localhost", port.ToString());
        }

        protected int Login(string password, out object data, out string error)
        {
            return bridge.ProgramLogin(new object[] { User, password }, out data, out error);
        }

        protected void Login()
        {
            object data;
            string error;
            Assert.Equal(0, Login(Password, out data, out error));
        }

        protected object[] Sql(params object[] input)
        {
            object data;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(input, out data, out error));
            return (object[])data;
        }

        /// <summary>The server drops every session: its host is aborted and opened again.</summary>
        protected void Restart(string password = Password)
        {
            host.Abort();
            host = AppServer.Open(port, User, password);
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
