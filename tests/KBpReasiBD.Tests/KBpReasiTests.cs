using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KBpReasiBD;
using Xunit;

namespace KBpReasiBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free localhost port and talks to it
    /// through a new KBpReasi, as a COM client would.
    /// </summary>
    public class KBpReasiTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KBpReasi kb = new KBpReasi();

        public KBpReasiTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Open(port);
            kb.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        private int Login(string clave, out object datos, out string error)
        {
            return kb.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        }

        private void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("clave", out datos, out error));
        }

        /// <summary>Drops the open sessions, as a restarted server would, and listens again.</summary>
        private void CortarConexion()
        {
            host.Abort();
            host = AppServerService.Open(port);
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYClaveYRechazaClaveVacia()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("clave", out datos, out error));
            var salida = (object[])datos;
            Assert.Equal("ana", salida[0]);
            Assert.IsType<DateTime>(salida[1]);
            Assert.Equal("", error);

            Assert.Equal(1, Login("", out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }
    }
}
