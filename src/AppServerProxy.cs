/*
 * Exposes to COM clients a gateway that forwards each provider and program call to a WCF service
 * channel and reports failures as COMException. Set_Appserver builds the channel from a server and
 * port and remembers both. ProgramLogin remembers its input, so InicializaServer can later rebuild
 * the channel and log in again with the same data. AS_ApplyUpdates and EjecutarSQL use that path
 * to retry once after a connectivity or timeout error, while the other methods report a fixed
 * connectivity message instead. Callers must run Set_Appserver and then ProgramLogin before the
 * other methods, and Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace AppServerGateway
{
    /// <summary>
    /// AutoDual publishes every public method of the class to COM as a dual interface, so both
    /// late-bound and early-bound COM clients can call the gateway through this ProgId.
    /// </summary>
    [ComVisible(true), Guid("234A5481-1415-424E-BC2D-E2D39A55DEAB"), ClassInterface(ClassInterfaceType.AutoDual),
    ProgId("KNmDnecpBD.KNmDnecp")]
    public class AppServerProxy : IAppServerContract, Midas.IAppServer, IDisposable
    {
      
        /// <summary>
        /// Fixed text given to COM callers when the channel fails with a connectivity or timeout
        /// error. It tells the user to close the application and try again, because most methods do
        /// not reconnect.
        /// </summary>
        private string Message = "Ha ocurrido una falla de conectividad de Internet/Red, por favor cierre esta aplicación e intente nuevamente.";

        /// <summary>
        /// Login input kept by ProgramLogin, so that InicializaServer can replay the same login
        /// after the channel is rebuilt.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port kept by Set_Appserver; InicializaServer reuses them to build a fresh
        /// channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        public AppServerProxy()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the stored data; this is the recovery step
        /// used by the retry paths. Any nonzero login result becomes a COMException carrying the
        /// login error text, including the -1 that ProgramLogin returns when the new channel also
        /// fails to connect. It only has the values stored by earlier calls, so Set_Appserver and
        /// ProgramLogin must already have run.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0) throw (new System.Runtime.InteropServices.COMException(g_Txterror));
        }

        /// <summary>
        /// Null until Set_Appserver runs. A forwarding call made before then fails inside its try
        /// block and reaches the caller through the general catch, as a COMException whose text
        /// starts with System.NullReferenceException.
        /// </summary>
        private ServiceReference.IAppServerWcf com; // WCF Service COM
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;

            // Each call creates a new channel, so after a reconnect all later calls go through the
            // replacement.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerWcf>(servidor,puerto).Channel;
        }

        public object AS_ApplyUpdates
        (
            string ProviderName,
            object Delta,
            int MaxErrors,
            out int ErrorCount,
            ref object OwnerData
        )
        {
            // FaultException derives from CommunicationException, so its clause must stay first.
            // Otherwise a service-side fault would be treated as a lost connection and retried.
            try
            {
                object valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is turned into DBNull.Value, so the COM caller receives a Null
                // variant rather than an empty one.
                if (valor == null)
                    return DBNull.Value;
                else
                    return valor;
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException) // error de conectividad
            {
                // Single retry: reconnect and log in again, then repeat the call with the same
                // arguments. If the repeat throws, the exception leaves this catch block as it is,
                // because the sibling catch clauses of the same try do not handle it.
                InicializaServer();
                object valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (valor == null)
                    return DBNull.Value;
                else
                    return valor;
            }
            catch (TimeoutException)
            {
                // Same one-shot retry as the connectivity case. A timeout is not a
                // CommunicationException, so it needs its own clause.
                InicializaServer();
                object valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (valor == null)
                    return DBNull.Value;
                else
                    return valor;
            }
            catch (Exception e)
            {
                // Any other exception is reported with its full type name placed directly before
                // its message, with no separator between them.
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_GetRecords
        (
            string ProviderName,
            int Count,
            out int RecsOut,
            int Options,
            string CommandText,
            ref object Params,
            ref object OwnerData
        )
        {
            // A missing command text reaches the service as an empty string, not null.
            if (CommandText == null) CommandText = "";
            // Params is normalized to an array for the service. DBNull becomes a one-element array
            // holding an empty string, a scalar such as 5 becomes {5}, and an existing object
            // array passes through unchanged.
            if (Params is DBNull) Params = "";
            object[] ArrParams;
            if (Params is object[] && (!(Params is DBNull)))
                ArrParams = (object[])Params;
            else
            {
                ArrParams = new object[1];
                ArrParams[0] = Params;
            }
            try
            {
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                // After a successful call, Params is set to an empty string, so the caller never
                // receives what the service returned through ArrParams.
                Params = "";
                return resultado;
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException) // error de conectividad
            {
                // Unlike AS_ApplyUpdates, reads are not retried: a lost connection or a timeout is
                // reported with the fixed message.
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_DataRequest
        (
            string ProviderName,
            object Data
        )
        {
            object[] ArrData;
            // The cast runs outside the try block, so Data that is neither DBNull nor an object
            // array raises InvalidCastException directly instead of a COMException. DBNull becomes
            // a one-element array holding an empty string.
            if (!(Data is DBNull))
                ArrData = (object[])Data;
            else
            {
                ArrData = new object[1];
                ArrData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, ArrData);
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException) // error de conectividad
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException) // error de conectividad
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_GetParams
        (
            string ProviderName,
            ref object OwnerData
        )
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException) // error de conectividad
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_RowRequest
        (
            string ProviderName,
            object Row,
            int RequestType,
            ref object OwnerData
        )
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException) // error de conectividad
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Params is passed to the service as a plain object, not wrapped in an array as in
        /// AS_GetRecords. Whatever the service returns in Params and OwnerData flows back to the
        /// caller.
        /// </summary>
        public void AS_Execute
        (
            string ProviderName,
            string CommandText,
            ref object Params,
            ref object OwnerData
        )
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException e) // error de conectividad
            {
                // A lost connection reports the WCF exception text itself instead of the fixed
                // message. A timeout instead puts the exception type name directly in front of the
                // fixed message.
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Returns the service's result code; InicializaServer treats any nonzero value as a failed
        /// login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even an argument that then fails the cast replaces
                // the data a later reconnect would replay.
                g_data_in = p_data_in;
                object[] p_data_in1 = (object[])p_data_in;

                object[] p_data_out1;
                int retorno = com.ProgramLogin(p_data_in1, out p_data_out1, out p_txtError);
                p_data_out = p_data_out1;
                return retorno;

            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                // Connectivity and timeout failures are not thrown. They are returned as -1 with
                // the error text and a zero output, which lets InicializaServer turn them into a
                // single COMException with that text.
                p_data_out = 0;
                p_txtError = e.Message;
                return -1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return -1;
            }
            catch (Exception e)
            {
                // Unlike most methods, this message omits the exception type name; a non-array
                // input ends up here as an InvalidCastException.
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // The cast happens before the try, so input that is neither DBNull nor an object array
            // throws InvalidCastException without being turned into a COMException.
            object[] data_in;
            if (pDataIN is DBNull) // si se llama desde VB6, aqui puede venir DBNull, en vez de "" (DBString)
            {
                data_in = new object[1];
                data_in[0] = "";
            }
            else
                data_in = (object[])pDataIN;
            try
            {
                object[] opDataOUT;
                int retorna = com.Generic(data_in, out opDataOUT);
                pDataOUT = opDataOUT;
                return retorna;
            }
            catch (FaultException e) // error de BD
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException e) // error de conectividad
            {
                // Connectivity and timeout errors both put the exception type name directly in
                // front of the fixed message, with no space between them.
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Returns the server's date and time. In the error texts here, the type name and the
        /// message are separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The program list must be an object array; anything else becomes a COMException
                // through the general catch.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] arrPathPrograma;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrPathPrograma);
                pDataOUT = arrPathPrograma;
            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input must be an object array; the service's integer result is passed back
                // unchanged.
                object[] lstDatos = (object[])pDataIN;
                return com.GenerarRMT(lstDatos);
            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lstDatos = (object[])pDataIN;
                com.AsignaEmpresa(lstDatos);
            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this retries once after reconnecting. The cast is repeated inside
        /// each catch because the array from the try block is out of scope there, and a second
        /// failure leaves the catch block without being wrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_data_in = (object[])pDataIN;
                object[] p_data_out;
                int retorno = com.EjecutarSQL(p_data_in, out p_data_out, out pStError);
                pDataOUT = p_data_out;
                return retorno;
            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] p_data_in = (object[])pDataIN;
                object[] p_data_out;
                int retorno = com.EjecutarSQL(p_data_in, out p_data_out, out pStError);
                pDataOUT = p_data_out;
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] p_data_in = (object[])pDataIN;
                object[] p_data_out;
                int retorno = com.EjecutarSQL(p_data_in, out p_data_out, out pStError);
                pDataOUT = p_data_out;
                return retorno;
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        /// <summary>
        /// Reports are not retried; connectivity and timeout errors use the fixed message.
        /// </summary>
        public int Reporte(object p_Entrada, out object p_Salida, out string pTxterror)
        {
            try
            {
                object[] p_data_in = (object[])p_Entrada;
                object[] p_Salida1;
                int retorno = com.Reporte(p_data_in, out p_Salida1, out pTxterror);
                p_Salida = p_Salida1;
                return retorno;
            }
            catch (FaultException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (CommunicationException)
            {
                throw (new System.Runtime.InteropServices.COMException(Message));
            }
            catch (TimeoutException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Does nothing if Set_Appserver never ran. A faulted channel is aborted because Close on a
        /// faulted WCF channel throws. The casts rely on the channel object also implementing
        /// IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

    }
}
