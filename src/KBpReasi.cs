/*
 * Forwards calls from COM clients to a session-based WCF service through one client channel held
 * in com. Each service method reshapes its COM arguments into the object[] form the contract
 * expects, calls the same-named operation, and turns most failures into COMException texts.
 * Set_Appserver must run first to build the channel. ProgramLogin records its input, and
 * InicializaServer uses that input with the stored Set_Appserver arguments to rebuild the channel
 * and log in again. Several methods do this after a CommunicationException and retry once, while
 * the rest only report the failure.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.ServiceModel.Description;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.PeerResolvers;
using System.ServiceModel.Activation;
using System.ServiceModel;
using KactusDiscovery;



namespace KBpReasiBD
{
    /// <summary>
    /// Registered for COM under a fixed ProgId and GUID with an AutoDual class interface, so COM
    /// clients can create it by ProgId and call it through IKBpReasi, through the AS_ members it
    /// also implements, or through the class interface itself.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KBpReasiBD.KBpReasi")]
    [Guid("D7BE7317-4964-4908-B334-E6850BEDEF84")]
    public class KBpReasi : IKBpReasi, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed user-facing text added after the exception type name when a call times out or, in
        /// some methods, when the connection is lost. The AS_ methods and Generic append it
        /// directly, with no separator. The methods from BuscarFechaServidor on put two spaces
        /// between the type name and the text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs. Every service method calls through it inside its try
        /// block, so calling one too early gives a NullReferenceException, which the general catch
        /// turns into a COMException. Set_Appserver replaces it on each call.
        /// </summary>
        private ServiceReference.IAppServerService com;

        /// <summary>
        /// Leaves com null. COM activation needs a public parameterless constructor, and the
        /// connection is made later by Set_Appserver.
        /// </summary>
        public KBpReasi()
        {

        }

        #region INICIALIZA ERRORES DE CONEXIÓN
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can log in again with the
        /// same data. g_data_out and g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Método utilizado para inicializar una conexion nueva con el server en caso de que se pierda la anterior
        /// </summary>
        private void InicializaServer()
        {
            // Rebuilds the channel with the arguments of the last Set_Appserver call, then replays
            // the stored login. The contract requires a session, so the new channel opens a new
            // one, and the login is repeated on it.
            Set_Appserver(g_valueA, g_valueB);
            // Only a result of exactly 1 is raised, as a COMException carrying the server's error
            // text. Any other result lets the calling method go on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        #endregion

        #region Establecer_Conexion

        /// <summary>
        /// Arguments of the last Set_Appserver call, stored before the channel is built so
        /// InicializaServer can repeat the call.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Builds the channel only and does not log in. InicializaServer follows it with
        /// ProgramLogin, and a COM client calls ProgramLogin itself.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // Only the Channel is kept; the previous channel is aborted, as it may be faulted.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. In
                // any other state Close ends the session in an orderly way.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
        #endregion



        #region Métodos del Middle
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a null
                // variant rather than an empty one.
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (System.ServiceModel.FaultException faultex)
            {
                // Server faults pass only their message to COM. FaultException derives from
                // CommunicationException, so this catch must stay first to keep faults out of the
                // reconnect-and-retry branch below.
                throw new COMException(faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // On a lost connection the call is rebuilt, logged in again and retried
                // once; a second failure is not caught here and escapes to the caller as its own
                // exception.
                InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (System.TimeoutException exp)
            {
                // Not retried: the server may already have applied the delta.
                throw new COMException(exp.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other exception is reported as its full type name followed directly by its
                // message, e.g. System.InvalidCastException with the text attached, no space
                // between.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes an empty string, which the next step wraps, so the service receives a
            // one-element array holding "".
            if (Params is System.DBNull)
                Params = "";

            

            object[] arrParams;

            // The contract needs object[]. An array is passed as it is, and any other value is
            // wrapped in a one-element array. For example, Params = 7 is sent as {7}, Params = {1,
            // 2} as {1, 2}, and null as {null}.
            if (Params is object[] && !(Params is System.DBNull))
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            
            try
            {
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // On success the caller gets an empty string back in Params, because the array the
                // service returns in arrParams is not copied back. RecsOut and OwnerData do come
                // back from the service.
                Params = "";
                return resultado;
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry sends the same CommandText and arrParams on the new channel. A second
                // failure is not caught here.
                InicializaServer();
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here is also followed by
                // reconnect, login and one retry. A second timeout escapes uncaught.
                InicializaServer();
                var resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
            
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            
            // This cast runs outside the try. Data that is neither DBNull nor object[] therefore
            // throws InvalidCastException straight to the caller rather than as a COMException.
            // Null passes the cast and is sent as null.
            if (!(Data is System.DBNull))
                arrData = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string, as in
                // AS_GetRecords.
                arrData = new object[1];
                arrData[0]="";
            }

            try
            {
                
                return com.AS_DataRequest(ProviderName, arrData);    

            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries once on the rebuilt channel after the stored login has been replayed. A
                // timeout, by contrast, is reported with Message and not retried.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);    
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
            
        }
        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so the retry after reconnecting repeats exactly the same
                // request.
                return com.AS_GetProviderNames();    

            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();    
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                // OwnerData goes to the service and comes back through the same ref argument. No
                // DBNull or array conversion is applied to it.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
               // Row is forwarded as a plain object, unlike Data in AS_DataRequest, so no DBNull
               // or array conversion happens here. The contract's known type lets an object[]
               // inside it serialize.
               return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);    

            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData go through with no DBNull or array conversion. On success
                // the service's values are written back to both.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                // Unlike the other AS_ methods, a lost connection is not retried here. The
                // COMException carries only the exception's message, without the type name or
                // Message.
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }

        }
        #endregion


        #region Métodos de KBPReasi
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so InicializaServer replays this input even
                // when this login fails.
                g_data_in = p_data_in;
                // A value that is not an object array makes this cast throw inside the try, and
                // the last catch turns that into a COMException. Null passes the cast.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int resultado = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return resultado;
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                // Server faults are thrown, whereas the two catches below report their failure
                // through the return values.
                throw new COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A lost connection or timeout is reported without throwing: the method returns 0,
                // puts the boxed int 0 in p_data_out and the exception text in p_txtError. This
                // method never calls InicializaServer, which itself calls this method.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException exp)
            {
                p_data_out = 0;
                p_txtError = exp.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }

        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINI;
            // DBNull input becomes a one-element array holding an empty string. Any other input is
            // cast outside the try, so a value that is not an array throws InvalidCastException
            // uncaught.
            if (pDataIN is System.DBNull)
            {
                pDataINI = new object[1];
                pDataINI[0] = "";
            }
            else
                pDataINI = (object[])pDataIN;
            try
            {
                object[] pDataOUTI;
                int result = com.Generic(pDataINI, out pDataOUTI);
                pDataOUT = pDataOUTI;
                return result;
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                // A lost connection is reported, not retried, with the type name and Message
                // joined without a separator.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the DateTime exactly as the service reports it. No local clock is read.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                // From here on the type name and the text are joined with two spaces, e.g.
                // System.TimeoutException, two spaces, then Message.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // pStCodProg is sent as it is. A null is not replaced, unlike CommandText in
                // AS_GetRecords.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an argument that is not an array surfaces as a
                // COMException naming InvalidCastException. The three strings go through
                // untouched.
                object[] pDataIN = (object[])pArrPrograma;
                object[] pDataOUTI;
                com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out pDataOUTI);
                // Assigned only on success. Every catch below throws, so the COM caller never
                // receives an unassigned pDataOUT.
                pDataOUT = pDataOUTI;
                
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's int unchanged. DBNull is not converted here, so it fails
                // the cast and is reported as a COMException.
                return com.GenerarRMT((object[])pDataIN);

            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
         }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast rule as GenerarRMT. Nothing comes back on success.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataINI = (object[])pDataIN;
                object[] pDataOUTI;
                // pStError carries the service's error text next to the int result. This wrapper
                // passes both through without inspecting them.
                int resultado = com.EjecutarSQL(pDataINI, out pDataOUTI, out pStError);
                pDataOUT = pDataOUTI;
                return resultado;
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A lost connection is followed by reconnect, login and one retry with the same
                // input. The cast is repeated because the try block's locals are out of scope in
                // this catch.
                InicializaServer();
                object[] pDataINI = (object[])pDataIN;
                object[] pDataOUTI;
                int resultado = com.EjecutarSQL(pDataINI, out pDataOUTI, out pStError);
                pDataOUT = pDataOUTI;
                return resultado;
            }
            catch (System.TimeoutException exp)
            {
                // Not retried: the server may already have run the statement.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        public int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataINI = (object[])pDataIn;
                object[] pDataOUTI;
                // FunctionName is forwarded unchanged. The result, pDataOut and pStError all come
                // straight from the service.
                int resultado = com.ExecRemoteFunction(FunctionName, pDataINI, out pDataOUTI, out pStError);
                pDataOut = pDataOUTI;
                return resultado;
            }
            catch (System.ServiceModel.FaultException Faultex)
            {
                throw new System.Runtime.InteropServices.COMException(Faultex.Message);
            }
            catch (System.ServiceModel.CommunicationException exp)
            {
                // Unlike EjecutarSQL, a lost connection here is reported and not retried.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        #endregion
    }
}
