/*
 * Declares the COM-visible contract, under a fixed GUID, that COM clients use to reach the service
 * wrapper. In KBpReasi, Set_Appserver builds the connection and the other members forward requests
 * over it. Arrays cross as plain object so COM variants marshal, and KBpReasi casts them to
 * object[] and hands out-values back the same way.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.PeerResolvers;

namespace KBpReasiBD
{
    [ComVisible(true), Guid("6D3F507E-CE8C-4916-A679-2F7F4129FB97")]
    public interface IKBpReasi
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError);
    }
}
