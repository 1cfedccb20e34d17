// Stand-in for the application server, so that KBpReasi has a session to talk to: it holds no
// users, data or programs. Each answer is computed from the call's own arguments.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBpReasiBD.ServiceReference;

namespace AppServer
{
    // Under Mono a fault keeps its reason only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private bool logueado;

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KBpReasiWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/KBpReasiWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Prints the call and refuses it before login; the answer is the printed line.</summary>
        private string Llamada(string operacion, params object[] argumentos)
        {
            string linea = string.Join("|", new object[] { operacion }.Concat(argumentos).Select(Texto));
            Console.WriteLine(linea);
            if (!logueado)
                throw new FaultException("Sesión no iniciada");
            return linea;
        }

        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : string.Join(",", arreglo.Select(Texto));
        }

        private static int Cuenta(object[] arreglo) => arreglo == null ? 0 : arreglo.Length;

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin|" + Texto(pDataIN));
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string clave = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (usuario == "" || clave == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            logueado = true;
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Cuenta(Params);
            return Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data) => Llamada("AS_DataRequest", ProviderName, Data);

        public object AS_GetProviderNames() => Llamada("AS_GetProviderNames");

        public object AS_GetParams(string ProviderName, ref object OwnerData) => Llamada("AS_GetParams", ProviderName);

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) =>
            Llamada("AS_RowRequest", ProviderName, Row, RequestType);

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Llamada("AS_Execute", ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return Cuenta(pDataIN);
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) => Llamada("ActualizarSalidas", pStCodProg);

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", (object)pDataIN);
            return Cuenta(pDataIN);
        }

        public void AsignaEmpresa(object[] pDataIN) => Llamada("AsignaEmpresa", (object)pDataIN);

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return Cuenta(pDataIN);
        }

        public int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Llamada("ExecRemoteFunction", FunctionName, pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return Cuenta(pDataIn);
        }
    }
}
