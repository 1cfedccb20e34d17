/*
 * Command-line demo that points a KBpReasi at the host and port given as arguments, logs in, and
 * calls each of its members once, printing what comes back. Texto renders the results, with object
 * arrays shown in braces. A rejected login ends the run with exit code 1; otherwise the run
 * disposes kb and returns 0. The same datosPropios is passed by reference to each AS_ call, so
 * each printed OwnerData shows what that call left in it.
 */
using System;
using System.Linq;
using KBpReasiBD;

namespace Example
{
    /// <summary>
    /// A caller's part: connects, logs in and calls each member of KBpReasi once.
    /// Arguments: host port user password.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Formats a value for printing and recurses into nested object arrays, so { 1, new
        /// object[] { 2, 3 } } prints as "{1, {2, 3}}"; anything else goes through
        /// Convert.ToString, which turns null into an empty string.
        /// </summary>
        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        public static int Main(string[] args)
        {
            // Needs at least four arguments; with fewer, indexing args throws
            // IndexOutOfRangeException before anything is printed.
            string host = args[0], port = args[1], usuario = args[2], clave = args[3];
            var kb = new KBpReasi();
            // The server address has to be set before the first call, because every later call
            // goes to it.
            kb.Set_Appserver(host, port);

            object datos, salida, parametros = "param", datosPropios = "propios";
            string error;
            // The user and password travel as one object array; a result of 1 is treated as a
            // rejected login, and error holds the reason to print.
            int resultado = kb.ProgramLogin(new object[] { usuario, clave }, out datos, out error);
            if (resultado == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(datos));

            int cuenta;
            // Count -1 is passed as is; RecsOut and the ref arguments are printed after the call,
            // so they show what KBpReasi wrote back.
            Console.WriteLine("AS_GetRecords: " + Texto(kb.AS_GetRecords("Empleados", -1, out cuenta, 0, "select", ref parametros, ref datosPropios))
                + " RecsOut=" + cuenta + " Params=" + Texto(parametros) + " OwnerData=" + Texto(datosPropios));
            // Only DBNull is reported as no errors; any other return value is printed as "errores"
            // without showing its content.
            Console.WriteLine("AS_ApplyUpdates: " + (kb.AS_ApplyUpdates("Empleados", "delta", 0, out cuenta, ref datosPropios) is DBNull ? "DBNull" : "errores")
                + " ErrorCount=" + cuenta + " OwnerData=" + Texto(datosPropios));
            Console.WriteLine("AS_DataRequest: " + Texto(kb.AS_DataRequest("Empleados", new object[] { usuario })));
            Console.WriteLine("AS_GetProviderNames: " + Texto(kb.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Texto(kb.AS_GetParams("Empleados", ref datosPropios)) + " OwnerData=" + Texto(datosPropios));
            Console.WriteLine("AS_RowRequest: " + Texto(kb.AS_RowRequest("Empleados", "fila", 1, ref datosPropios)) + " OwnerData=" + Texto(datosPropios));
            // parametros is reset because AS_GetRecords may have replaced it; the tests expect it
            // to come back as an empty string.
            parametros = "param";
            kb.AS_Execute("Empleados", "actualizar", ref parametros, ref datosPropios);
            Console.WriteLine("AS_Execute: Params=" + Texto(parametros) + " OwnerData=" + Texto(datosPropios));

            Console.WriteLine("Generic: " + kb.Generic(new object[] { usuario, host }, out salida) + " " + Texto(salida));
            Console.WriteLine("BuscarFechaServidor: " + kb.BuscarFechaServidor());
            kb.ActualizarSalidas("NOM001");
            Console.WriteLine("ActualizarSalidas: hecho");
            kb.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", usuario, out salida);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
            Console.WriteLine("GenerarRMT: " + kb.GenerarRMT(new object[] { "NOM001", usuario }));
            kb.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: hecho");
            Console.WriteLine("EjecutarSQL: " + kb.EjecutarSQL(new object[] { "select 1" }, out salida, out error) + " " + Texto(salida) + " error=" + error);
            Console.WriteLine("ExecRemoteFunction: " + kb.ExecRemoteFunction("Calcular", new object[] { 1, 2 }, out salida, out error) + " " + Texto(salida) + " error=" + error);

            // Dispose comes last; the tests expect a call made after it to fail with a
            // COMException.
            kb.Dispose();
            Console.WriteLine("Dispose: hecho");
            return 0;
        }
    }
}
