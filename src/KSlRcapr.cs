/*
 * Exposes a WCF service to COM callers. Methods that take variants turn them into the object[]
 * shapes the service contract expects, then forward the call over the channel held in com, and
 * most failures raised during the call come back as COMExceptions. Set_Appserver must run first to
 * build the channel, and ProgramLogin should follow, because InicializaServer later replays both
 * from the stored host, port and login data. Some methods react to a communication error, and
 * three also to a timeout, by reconnecting, logging in again and repeating the call once. The rest
 * report the error without retrying, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using Midas;
namespace KSlRcaprBD
{
    /// <summary>
    /// AutoDual publishes a dual class interface, so both early-bound and late-bound COM clients
    /// can call these members. The ProgId registers the class under the name KSlRcaprBD.KSlRcapr.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("F9929EE1-D539-4674-8467-18068029E23E")]
    [System.Runtime.InteropServices.ProgId("KSlRcaprBD.KSlRcapr")]
    public class KSlRcapr : IKSlRcapr, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, null until Set_Appserver runs and replaced on each later call to
        /// it. A call made before that fails with a NullReferenceException, which the catch-all
        /// clauses report as a COMException.
        /// </summary>
        ServiceReference.IKSlRcaprWCF com;
        /// <summary>
        /// Login input kept by ProgramLogin, so InicializaServer can log in again after a
        /// reconnect.
        /// </summary>
        object g_data_in;
        object g_data_out;
        /// <summary>
        /// Error text from the last login made by InicializaServer, used as the COMException
        /// message when that login returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, which InicializaServer reuses to rebuild
        /// the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;
        /// <summary>
        /// Fixed user-facing text saying the inactivity time was exceeded and asking the user to
        /// log in again. The clauses that do not retry put it after the exception's type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null, so Set_Appserver has to be called before any service method.
        /// </summary>
        public KSlRcapr()
        {
            
        }

        /// <summary>
        /// Rebuilds the channel from the stored values and logs in again with the data from the
        /// last ProgramLogin call. A login result of 1 becomes a COMException carrying the server
        /// error text, or the transport error text when the login itself fails to communicate.
        /// </summary>
        private void InicializaServer()
        {
           
            Set_Appserver(g_servidor, g_puerto);
            // ProgramLogin returns 1 for a refused login and also for a transport error or
            // timeout, so all three cases end in this throw.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
            
        }
        
        /// <summary>
        /// Sends a delta of changes to the named provider. On a communication error or timeout it
        /// reconnects and sends the same delta once more.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is returned as DBNull.Value, which COM receives as a null variant
                // rather than an empty one.
                if (r == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return r;
                }
            }
            catch (FaultException j)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // ahead of that one. A fault raised by the service is therefore reported and not
                // retried.
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // Reconnecting replaces com and logs in again; if that login returns 1, its
                // COMException leaves the method. Exceptions from the repeated call below are not
                // caught by the later clauses, so they reach the caller unwrapped.
                InicializaServer();
                object r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return r;
                }
            }
            catch (System.TimeoutException t)
            {
                // TimeoutException is not a CommunicationException, so timeouts need their own
                // clause. Here they get the same single retry.
                InicializaServer();
                object r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return r;
                }
            }
            catch (Exception e)
            {

                // The exception type's full name is placed directly before its message, with no
                // separator between them.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull parameters become an empty string, which the next step wraps, so the service
            // receives the array { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arr;

            // An object[] is sent as it is, and any other value is wrapped in a one-element array.
            // For example, Params = 5 becomes { 5 }.
            if ((Params is object[]) && !(Params is DBNull))
            {
                arr = (object[])Params;
            }
            else
            {
                arr = new object[1];
                arr[0] = Params;
            }

            try
            {
                // arr is declared outside the try, so the retry clauses below can send the same
                // parameter array again.
                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);

                // Whatever the service hands back through arr is dropped, and the caller's Params
                // is reset to an empty string on every path that returns.
                Params = "";

                return r;
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // Reconnects and retries once, with the same handling as in AS_ApplyUpdates.
                InicializaServer();
                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,ref arr, ref OwnerData);
                Params = "";
                return r;
            }
            catch (System.TimeoutException t)
            {
                InicializaServer();
                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return r;
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arr;

            // Any value other than DBNull is cast to object[]. The cast sits before the try, so a
            // value of another type throws InvalidCastException straight to the caller, while null
            // passes through as a null array.
            if (!(Data is DBNull))
            {
                arr = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array { "" }.
                arr = new object[1];
                arr[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // Communication errors get one retry after reconnecting, but the timeouts below do
                // not.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (System.TimeoutException t)
            {
                // Reports the exception type followed by the inactivity text, without repeating
                // the request.
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Handles errors the same way as AS_DataRequest: it retries on a communication error but
        /// not on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Handles errors the same way as AS_DataRequest: it retries on a communication error but
        /// not on a timeout.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Handles errors the same way as AS_DataRequest: it retries on a communication error but
        /// not on a timeout.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // This call is never retried. Communication errors are reported with their own
                // message, and timeouts with the inactivity text.
                throw new COMException(f.Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer replays this input even if the call
                // below fails. A value that is not an object[] throws InvalidCastException, which
                // the last clause reports.
                g_data_in = p_data_in;
                object[] arr = (object[])p_data_in;
                object[] Salida;
                // The integer comes straight from the service, and InicializaServer treats 1 as a
                // failed login.
                int result = com.ProgramLogin(arr, out Salida, out p_txtError);
                p_data_out = Salida;
                return result;
            }

            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // Returns 1 with the error text instead of throwing, as a refused login does.
                p_data_out = 0;
                p_txtError = f.Message;
                return 1;
                        
            }
            catch (System.TimeoutException t)
            {
                // A timeout is reported the same way as a communication error, as result 1 with
                // the timeout's message. p_data_out is then 0 rather than an array.
                p_data_out = 0;
                p_txtError = t.Message;
                return 1;
            }
            catch (Exception e)
            {
                // Unlike most other methods here, this message carries only the exception text,
                // without the type name.
                throw new COMException(e.Message);
            }

        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] arr;

            // DBNull is sent as { "" }. Other values are cast inside the try, so a wrong type
            // comes back as a COMException naming InvalidCastException.
            if (pDataIN is DBNull)
            {
                arr = new object[1];
                arr[0] = "";
            }
            else
            {
                arr = (object[])pDataIN;
            }
            try
            {
                object[] Salida;
                int result = com.Generic(arr, out Salida);

                pDataOUT = Salida;
                return result;
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // No retry: both communication errors and timeouts report the type name followed
                // by the inactivity text.
                throw new COMException(f.GetType().FullName + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
           
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor(); 
            }
            catch(FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // From here through AsignaEmpresa, the type name and text are separated by two
                // spaces, and nothing is retried.
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an input that is not an object[] is reported as a
                // COMException naming InvalidCastException.
                object[] arr = (object[])pArrPrograma;

                object[] Salida;
                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out Salida);

                pDataOUT = Salida;
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer unchanged. Errors are handled as in BuscarFechaServidor.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] arr = (object[])pDataIN;
                return com.GenerarRMT(arr);
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] arr = (object[])pDataIN;
                com.AsignaEmpresa(arr);
             }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] arr = (object[])pDataIN;
                object[] Salida;
                // pStError is filled by the service next to the integer result, and both are
                // handed back to the caller unchanged.
                int result = com.EjecutarSQL(arr, out Salida, out pStError);

                pDataOUT = Salida;
                return result;
            }
            catch (FaultException j)
            {
                throw new COMException(j.Message);
            }
            catch (CommunicationException f)
            {
                // Retries once after both communication errors and timeouts. pDataIN is cast again
                // because arr from the try block is out of scope in this clause.
                InicializaServer();
                object[] arr = (object[])pDataIN;
                object[] Salida;
                int result = com.EjecutarSQL(arr, out Salida, out pStError);

                pDataOUT = Salida;
                return result;
            }
            catch (System.TimeoutException t)
            {
                InicializaServer();
                object[] arr = (object[])pDataIN;
                object[] Salida;
                int result = com.EjecutarSQL(arr, out Salida, out pStError);

                pDataOUT = Salida;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Keeps the server's host and port so InicializaServer can rebuild the channel later. The old
        /// channel, often faulted by then, is aborted so its connection is released.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // com is null on the first call, when there is no channel yet to abort.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // A new channel is built on each call, so the repeated call in each retrying method
            // runs on this fresh com.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKSlRcaprWCF>(pStServidor, pStPuerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
           
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead,
                // while any other channel is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
