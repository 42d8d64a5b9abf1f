/*
 * Exposes a COM-callable object that forwards data-provider and gateway calls from a COM client to
 * a remote WCF service contract that requires a session, turning service errors into COMException.
 * A caller first calls Set_Appserver to build the channel and then ProgramLogin, whose input is
 * kept so InicializaServer can rebuild the channel and log in again. Seven methods handle a
 * CommunicationException by re-running that setup once and repeating the call, and three of them
 * do the same on a TimeoutException; most other timeout paths report a fixed inactivity message.
 * COM arguments that arrive as DBNull or as untyped objects are reshaped into the object arrays
 * the service contract expects.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using KactusDiscovery;
using Midas;
namespace KNmDpcriBD
{
    /// <summary>
    /// AutoDual exposes the class's public members through a dual interface, so COM clients can
    /// bind early or late; the ProgId lets script and late-bound clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C8B97106-2412-4C49-8501-71FAE09AECEF")]
    [ProgId("KNmDpcriBD.KNmDpcri")]
    public class KNmDpcri : IGateway, IAppServer, IDisposable
    {
        /// <summary>
        /// Service proxy created by Set_Appserver; it is null until then, so every forwarding
        /// method needs Set_Appserver to have run first. InicializaServer replaces it with a new
        /// proxy.
        /// </summary>
        private KNmDpcriBD.ServiceReference.IKNmDpcriWCF com;
        /// <summary>
        /// Login payload from the most recent ProgramLogin call; InicializaServer sends it again
        /// after a reconnect, so the session is rebuilt with the same credentials.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of the login that InicializaServer repeats. Only the error text is
        /// read, and only when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Connection target kept by Set_Appserver so InicializaServer can build a new proxy to the
        /// same host and port.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Fixed Spanish text telling the user that the inactivity time was exceeded and they must
        /// log in again. Timeout and connection failures that are not retried append it to the
        /// exception type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        
        public KNmDpcri() { }

        /// <summary>
        /// Rebuilds the proxy and repeats the stored login; the retry paths call it after a dropped
        /// or timed-out channel. A login result of 1 becomes a COMException carrying the server's
        /// error text. Because ProgramLogin returns 0 on its own connection failures, a reconnect
        /// whose login cannot reach the server does not throw here, and the failure shows up on the
        /// repeated call instead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

           if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
           {
               throw new COMException(g_Txterror);
           }

        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // Only the Channel of the wrapper is kept; Dispose later casts it to IClientChannel to
            // close it.
            com = new ServiceWrapper<KNmDpcriBD.ServiceReference.IKNmDpcriWCF>(host, port).Channel;
        }


        /// <summary>
        /// A null result from the service is returned as DBNull.Value. A connection failure or
        /// timeout triggers one reconnect and one repeat of the same call. A failure during that
        /// repeat is not caught here and propagates as thrown.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objReturn;
            try
            {

                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return objReturn;
                }
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return objReturn;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();

                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return objReturn;
                }
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

    
        /// <summary>
        /// Normalises COM arguments before the call. A null CommandText becomes "". A DBNull Params
        /// becomes "" and is then wrapped, so for example DBNull arrives at the service as { "" }.
        /// An object[] is passed through unchanged, and any other single value v is sent as { v }.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData
        )
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] arrParams;

            if (Params is object[] && !(Params is System.DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[] { Params };
            }

            object objReturn;

            try
            {
                // After the call Params is set to "", so the caller gets an empty string back in
                // Params whatever the service wrote into arrParams; OwnerData and RecsOut are
                // returned as the service set them.
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params="";
                return objReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return objReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return objReturn;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }



        /// <summary>
        /// Data that is not DBNull is cast to object[] before the try block, so a non-array
        /// argument raises InvalidCastException directly, without COMException wrapping. DBNull is
        /// sent as { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;

            if ((Data is System.DBNull)==false)
            {
                objData = (object[])Data;
            }
            else
            {
                objData = new object[]{""};
            }           

            try
            {

                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and repeat on a connection
        /// failure, and an inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {

                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
           
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect is attempted here; a connection failure becomes a COMException with the
        /// channel's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                  com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

           
        }
        
        /// <summary>
        /// The payload is stored before the cast, so even a failed login changes what
        /// InicializaServer will send again. A connection failure or timeout returns 0, with
        /// p_data_out set to 0 and the exception text in p_txtError, instead of throwing. The
        /// server's return value is passed through; InicializaServer treats 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try{
                g_data_in = p_data_in; 
                object[] objData = (object[])p_data_in;
            
                object[] objData_o;

                int intReturn=com.ProgramLogin(objData, out objData_o, out p_txtError);

                p_data_out = objData_o;
                return intReturn;
           }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// DBNull input is sent as { "" }; any other value must be an object[]. Connection failures
        /// and timeouts are not retried and report the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] objData;

            if (pDataIN is System.DBNull)
            {
                objData = new object[] { "" };
            }
            else
            {
                objData = (object[])pDataIN;
            }

            try{               
                object[] objData_O;
                int intReturn=com.Generic(objData, out objData_O);
                pDataOUT = objData_O;
                return intReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            }

        /// <summary>
        /// This method and the gateway methods after it do not retry. Connection and timeout errors
        /// become the exception type name, two spaces and the inactivity message; other errors use
        /// their own message in place of the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try{
                return com.BuscarFechaServidor();
        }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try{
                com.ActualizarSalidas(pStCodProg);
                
        }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the service's output array is returned through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try{
                
                object []objArrPrograma=(object[])pArrPrograma;
                object[] objData_O;
                com.BuscarPathProgramaArreglo(objArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objData_O);
                pDataOUT = objData_O;

        }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The input must be an object[]. The service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try{
                object[] objData = (object[])pDataIN;
                int intReturn=com.GenerarRMT(objData);
                return intReturn;
        }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            }
        public void AsignaEmpresa(object pDataIN)
        {
            try{
                object[] objData = (object[])pDataIN;
               com.AsignaEmpresa(objData);
        }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            }
        /// <summary>
        /// pStError starts as null, and the cast happens inside the try block, so a bad input type
        /// ends in the general clause as a COMException. Both connection failures and timeouts
        /// reconnect once, cast again and repeat the call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] objData;
            int intReturn;
            pStError=null;            

            object[] objData_O;

            try
            {
                objData = (object[])pDataIN;

                intReturn = com.EjecutarSQL(objData, out objData_O, out pStError);

                pDataOUT = objData_O;

                return intReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                objData = (object[])pDataIN;

                intReturn = com.EjecutarSQL(objData, out objData_O, out pStError);

                pDataOUT = objData_O;

                return intReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                objData = (object[])pDataIN;

                intReturn = com.EjecutarSQL(objData, out objData_O, out pStError);

                pDataOUT = objData_O;

                return intReturn;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            }
        /// <summary>
        /// The input must be an object[]; pDataOut receives the service's output array and pStError
        /// its error text.
        /// </summary>
        public int GenerarReporteWeb(object pDataIn, out object pDataOut, out string pStError)
       { 
           try{
               object[] objData = (object[])pDataIn;
               object[] objData_o;
               int intReturn = com.GenerarReporteWeb(objData, out objData_o, out pStError);
               pDataOut = objData_o;
               return intReturn;
       }
           catch (FaultException ex)
           {
               throw new COMException(ex.Message);
           }
           catch (CommunicationException ex)
           {
               throw new COMException(ex.GetType().FullName + "  " + Message);
           }
           catch (TimeoutException ex)
           {
               throw new COMException(ex.GetType().FullName + "  " + Message);
           }
           catch (Exception ex)
           {
               throw new COMException(ex.GetType().FullName + "  " + ex.Message);
           }

      }
        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, so it is aborted. A channel in any
        /// other state gets a normal Close. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();

            }
        }

    }

    /// <summary>
    /// COM interface for the gateway operations; the AS_ provider methods the class implements come
    /// from IAppServer.
    /// </summary>
    [ComVisible(true)]
    [Guid("68D6B1C8-756F-49EB-B818-05501F420EAB")]
    public interface IGateway
    {
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Must follow Set_Appserver. Its input is kept for reconnects, so clients should call it
        /// before any method that may retry.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out  object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// The only gateway method in this interface that reconnects and retries on both connection
        /// failures and timeouts.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int GenerarReporteWeb(object pDataIn, out object pDataOut, out string pStError);

    }
}
