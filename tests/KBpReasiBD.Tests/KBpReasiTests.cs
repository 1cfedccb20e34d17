using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KBpReasiBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free localhost port and talks to it
    /// through a new KBpReasi, as a COM client would.
    /// </summary>
    public class KBpReasiTests : IDisposable
    {
        /// <summary>
        /// The port is kept so that CortarConexion can reopen the host at the address kb was given.
        /// </summary>
        private readonly int port;
        private ServiceHost host;
        private readonly KBpReasi kb = new KBpReasi();
        /// <summary>
        /// Expected tail of the message KBpReasi gives when a call fails after the session was
        /// dropped.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KBpReasiTests()
        {
            // Port 0 makes the OS choose a free port. The listener is stopped right away, which
            // frees that port for the service host.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Open(port);
            kb.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort closes the host without waiting for open sessions to end.
            host.Abort();
        }

        /// <summary>
        /// Always logs in as "ana"; only the password varies, so an empty password shows the
        /// rejected case.
        /// </summary>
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
            // The new host starts with no sessions. The stub is PerSession, so the next session
            // gets a new AppServerService whose logueado is false until ProgramLogin runs on it.
            host.Abort();
            host = AppServerService.Open(port);
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYClaveYRechazaClaveVacia()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("clave", out datos, out error));
            // The stub returns the user and its own DateTime.Now, so the test checks the type of
            // the second item and not its value.
            var salida = (object[])datos;
            Assert.Equal("ana", salida[0]);
            Assert.IsType<DateTime>(salida[1]);
            Assert.Equal("", error);

            // An empty password gives 1, and the reason comes back through the error out
            // parameter.
            Assert.Equal(1, Login("", out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        /// <summary>
        /// Shared helper for AS_GetRecords calls that fixes the provider, Count -1 and Options 0,
        /// and hands back only the result and RecsOut.
        /// </summary>
        private object GetRecords(object parametros, string comando, out int registros)
        {
            object datosPropios = "propios";
            return kb.AS_GetRecords("Empleados", -1, out registros, 0, comando, ref parametros, ref datosPropios);
        }

        [Fact]
        public void AS_GetRecords_EnviaParamsComoArregloYDejaParamsVacio()
        {
            Login();
            int registros;
            object parametros = 5, datosPropios = "propios";
            Assert.Equal("AS_GetRecords|Empleados|-1|0|select|5",
                kb.AS_GetRecords("Empleados", -1, out registros, 0, "select", ref parametros, ref datosPropios));
            // The stub sets RecsOut to the length of the array it received; 1 shows that the
            // single value 5 arrived wrapped in a one-element array.
            Assert.Equal(1, registros);
            // The test expects KBpReasi to leave Params as an empty string after the call.
            Assert.Equal("", parametros);

            // DBNull Params and a null command both show up as empty fields. RecsOut of 1 shows
            // DBNull arrived as a one-element array.
            Assert.Equal("AS_GetRecords|Empleados|-1|0||", GetRecords(DBNull.Value, null, out registros));
            Assert.Equal(1, registros);

            // An array is sent element by element: the stub joins { 1, "b" } as "1,b" and counts
            // 2.
            Assert.Equal("AS_GetRecords|Empleados|-1|0|select|1,b", GetRecords(new object[] { 1, "b" }, "select", out registros));
            Assert.Equal(2, registros);
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullCuandoElServidorNoDevuelveErrores()
        {
            Login();
            int errores;
            object datosPropios = "propios";
            // The stub returns null, and the test expects KBpReasi to turn that into DBNull.Value.
            Assert.Equal(DBNull.Value, kb.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref datosPropios));
            Assert.Equal(0, errores);

            // Under Mono the first call after a dropped session times out; the delta is not sent again.
            CortarConexion();
            // The exception is expected to carry the exception type name followed by Inactividad.
            Assert.Equal("System.TimeoutException" + Inactividad,
                Assert.Throws<COMException>(() => kb.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref datosPropios)).Message);
        }

        [Fact]
        public void AS_DataRequest_EnviaElArregloYDBNullComoVacio()
        {
            Login();
            Assert.Equal("AS_DataRequest|Empleados|a,b", kb.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            // DBNull is expected to reach the server as an array the stub prints as an empty
            // field.
            Assert.Equal("AS_DataRequest|Empleados|", kb.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void AS_GetProviderNames_AS_GetParams_AS_RowRequest_DevuelvenLaRespuesta()
        {
            Login();
            object datosPropios = "propios";
            Assert.Equal("AS_GetProviderNames", kb.AS_GetProviderNames());
            Assert.Equal("AS_GetParams|Empleados", kb.AS_GetParams("Empleados", ref datosPropios));
            Assert.Equal("AS_RowRequest|Empleados|fila|2", kb.AS_RowRequest("Empleados", "fila", 2, ref datosPropios));
        }

        [Fact]
        public void AS_Execute_DevuelveOwnerData()
        {
            Login();
            object parametros = "x", datosPropios = "propios";
            kb.AS_Execute("Empleados", "borrar", ref parametros, ref datosPropios);
            // The stub writes its echo line into OwnerData, so this checks that the ref value
            // comes back through KBpReasi.
            Assert.Equal("AS_Execute|Empleados|borrar|x", datosPropios);
        }

        [Fact]
        public void Generic_EnviaDBNullComoVacioYDevuelveLaSalida()
        {
            Login();
            object salida;
            // The stub echoes pDataIN and returns its length, so 1 and { "" } show that DBNull was
            // sent as an array holding one empty string.
            Assert.Equal(1, kb.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
            Assert.Equal(2, kb.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Login();
            // The server returns its own DateTime.Now, so a one-minute window on each side allows
            // for the round trip.
            Assert.InRange(kb.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_FallanSinLoginYTerminanConEl()
        {
            // Without a login the stub throws FaultException "Sesión no iniciada". The test
            // expects that reason, unchanged, as the COMException message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kb.ActualizarSalidas("NOM001")).Message);
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kb.AsignaEmpresa(new object[] { "01" })).Message);
            Login();
            // The same calls must now pass without throwing; neither returns a value to check.
            kb.ActualizarSalidas("NOM001");
            kb.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void Programas_RMT_SQL_YFuncionRemota_DevuelvenResultadoYSalida()
        {
            Login();
            object salida;
            string error;
            kb.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "p", "A", "ana", out salida);
            // The stub echoes each input array and returns its length, so each check compares the
            // output with what was sent.
            Assert.Equal(new object[] { "NOM001" }, (object[])salida);

            Assert.Equal(2, kb.GenerarRMT(new object[] { "a", "b" }));

            Assert.Equal(1, kb.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])salida);
            Assert.Equal("", error);

            Assert.Equal(2, kb.ExecRemoteFunction("Calcular", new object[] { 1, 2 }, out salida, out error));
            Assert.Equal(new object[] { 1, 2 }, (object[])salida);
            Assert.Equal("", error);

            // A timed-out statement is not run again.
            CortarConexion();
            // After the drop, EjecutarSQL is expected to fail with the inactivity message and not
            // to log in again and repeat the statement.
            Assert.Equal("System.TimeoutException  " + Inactividad,
                Assert.Throws<COMException>(() => kb.EjecutarSQL(new object[] { "select 1" }, out salida, out error)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            kb.Dispose();
            // After Dispose the channel is closed, and the test expects the resulting
            // ObjectDisposedException to be named in the COMException message.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kb.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void FallaDelServidor_AS_GetRecordsSinLogin_EsCOMExceptionSinReintento()
        {
            int registros;
            // The fault reason is the whole expected message, which shows no login is attempted
            // when the session itself is intact.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => GetRecords("x", "select", out registros)).Message);
        }

        [Fact]
        public void GenerarRMT_ConUnValorQueNoEsArreglo_NombraInvalidCastException()
        {
            Login();
            // A string where an object array is expected makes the call fail, and the COMException
            // message names InvalidCastException.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => kb.GenerarRMT("x")).Message);
        }

        [Fact]
        public void ConexionPerdida_AS_GetRecordsVuelveAEntrarYGenericInformaInactividad()
        {
            Login();
            CortarConexion();
            int registros;
            // This can only succeed on the new session if KBpReasi logged in again before
            // repeating the call, because the new session starts with logueado false.
            Assert.Equal("AS_GetRecords|Empleados|-1|0|select|x", GetRecords("x", "select", out registros));

            CortarConexion();
            object salida;
            // Generic is not repeated after the drop; only the end of its message is checked.
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => kb.Generic(new object[] { "a" }, out salida)).Message);
        }

        [Fact]
        public void ConexionPerdida_ConElUltimoLoginRechazado_ElReintentoDevuelveElError()
        {
            object datos;
            string error;
            // The rejected login leaves an empty password as the most recent login data.
            Assert.Equal(1, Login("", out datos, out error));
            CortarConexion();
            int registros;
            // The automatic login on the new session repeats that rejected login, so the login
            // error becomes the COMException message in place of the AS_GetRecords result.
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => GetRecords("x", "select", out registros)).Message);
        }
    }
}
