/*
 * Exposes a remote WCF service to COM clients. Each public method converts COM variants into the
 * contract's object arrays, forwards the call on the shared channel com, and maps failures of that
 * call to COMException. Set_Appserver must run first, since it creates the channel. ProgramLogin
 * records the login input that InicializaServer later replays after rebuilding the channel from
 * the stored host and port. Methods differ on communication and timeout failures: some reconnect
 * and retry once, some reconnect and then report, and the rest only report. Dispose closes the
 * channel, or aborts it when it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using ValreviaDiscovery;
using Microsoft.Win32;
using Midas;
using KFdParamBD.ServiceReference;

namespace KFdParamBD
{
    /// <summary>
    /// AutoDual publishes the class's own members as a dual COM interface alongside IKFdParam. The
    /// fixed Guid and ProgId are the identity COM clients bind to, so changing either breaks
    /// existing registrations. The AS_ methods implement IAppServer by forwarding to the matching
    /// contract operations.
    /// </summary>
    [Guid("91099EA9-6AF0-4F0F-B867-E1F5A88D1706")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KFdParamBD.KFdParam")]
    public class KFdParam : IKFdParam, IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended to the exception type name when a communication or timeout failure is
        /// reported. For example, AS_ApplyUpdates yields "System.TimeoutException" followed
        /// directly by this text, while BuscarFechaServidor puts two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KFdParam()
        {
        }

        /// <summary>
        /// Service channel, null until Set_Appserver runs. A call made earlier fails with a
        /// NullReferenceException inside the try, which the catch-all turns into a COMException.
        /// Set_Appserver and Dispose cast it to IClientChannel.
        /// </summary>
        private IKFdParamWCF com;

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then repeats the last ProgramLogin
        /// with its stored input, so one earlier Set_Appserver and ProgramLogin are needed. Only a
        /// result of 1 counts as failure. ProgramLogin returns 0 on a communication or timeout
        /// failure, so such a failed re-login passes through here without throwing.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // In callers this COMException, carrying the service's error text, replaces the
                // failure that was being handled.
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Never retries, because the update may already have been applied before the failure: a
        /// communication or timeout failure reconnects for the next call and is reported.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    // A null result becomes DBNull.Value, which COM marshals as a Null variant
                    // rather than an empty one.
                    return DBNull.Value;
                }

                return obj;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // Rebuilds the channel so the next call can succeed. If the re-login returns 1,
                // InicializaServer's COMException is thrown instead of this one.
                InicializaServer();
                throw new COMException(Ex.Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            // A DBNull Params first becomes "", and since that is not an array it is wrapped below
            // as the one-element array [""].
            if (Params is System.DBNull) Params = "";
            object[] obj;
            // The contract takes object[], so an array is passed as is and any other value is
            // wrapped: a single number 5 is sent as [5].
            if (Params is object[] && !(Params is System.DBNull))
                obj = (object[])Params;
            else
            {
                obj = new object[1];
                obj[0] = Params;
            }
            try
            {
                object objRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                // Params is reset to "" after the call, so changes the service makes to the array
                // are not passed back to the caller.
                Params = "";
                return objRes;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once. The retry sits outside the try, so a second failure
                // is not converted by these handlers and reaches the caller as the raw exception.
                InicializaServer();
                object objRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                Params = "";
                return objRes;
            }
            catch (TimeoutException)
            {
                // Timeouts are retried the same way, with the same unconverted second failure.
                InicializaServer();
                object objRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                Params = "";
                return objRes;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Datos;
            // Any non-DBNull Data must be an object[]. The cast runs before the try, so an
            // InvalidCastException is not converted below. DBNull is sent as [""].
            if (!(Data is System.DBNull))
                Datos = ((object[])(Data));
            else
            {
                Datos = new object[1];
                Datos[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Communication failures reconnect and retry once outside the try. Timeouts are
                // only reported, without reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datos);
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

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single retry after reconnecting as AS_DataRequest. A failure of the retry
                // is not converted to COMException.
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once. OwnerData is passed by ref again, so the retry sees
                // any value the failed call left in it.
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single retry after reconnecting. Timeouts below are reported without
                // reconnecting.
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
        /// Unlike the other AS_ methods, no failure reconnects here. A communication failure is
        /// reported with its own message, and com stays as it was.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.Message);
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so InicializaServer can replay this login later. It is
                // kept even when this login fails.
                g_data_in = p_data_in;
                object[] lObjOut;
                // p_data_in must be an object[]. A wrong type raises InvalidCastException inside
                // the try, which the last handler reports as a COMException with the bare message.
                int liRes = com.ProgramLogin((object[])p_data_in, out lObjOut, out p_txtError);
                p_data_out = lObjOut;
                return liRes;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // Communication and timeout failures are returned, not thrown: the result is 0,
                // p_data_out is set to the integer 0, and the exception text goes to p_txtError.
                p_data_out = 0;
                p_txtError = Ex.Message;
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

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Datos;
            // DBNull input is sent as [""]. Any other value must be an object[], and that cast
            // sits outside the try.
            if (pDataIN is System.DBNull)
            {
                Datos = new object[1];
                Datos[0] = "";
            }
            else
                Datos = ((object[])(pDataIN));
            try
            {
                object[] lODatOut;
                int liRes = com.Generic(Datos, out lODatOut);
                pDataOUT = lODatOut;
                return liRes;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication failures neither reconnect nor retry here. Both they and timeouts
                // are reported as the exception type name followed by Message.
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

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Failures here are reported with two spaces between the exception type name and
                // the text, and no reconnect is made.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
            try
            {
                // Same reporting as BuscarFechaServidor. A communication failure leaves com
                // unchanged, so later calls use the same channel.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] lArObJOut;
                // pArrPrograma must be an object[]. The cast runs inside the try, so a wrong type
                // surfaces as a COMException naming InvalidCastException. The service's array is
                // handed back through pDataOUT.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lArObJOut);
                pDataOUT = lArObJOut;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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


        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged. Failures are reported without
                // reconnecting.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
            try
            {
                // As in GenerarRMT, a non-array pDataIN is reported through the catch-all as an
                // InvalidCastException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
        /// Never retries, because the statement may already have run before the failure: a
        /// communication or timeout failure reconnects for the next call and is reported.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lODatOut;
                int liRes = com.EjecutarSQL((object[])pDataIN, out lODatOut, out pStError);
                pDataOUT = lODatOut;
                return liRes;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // Rebuilds the channel for later calls, then reports the failure. If the re-login
                // returns 1, its COMException replaces this one.
                InicializaServer();
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Connection and login state for InicializaServer. g_data_in, g_host and g_port are
        /// replayed, while g_data_out and g_Txterror receive the replayed login's outputs.
        /// </summary>
        object g_data_in;
        string g_Txterror;
        object g_data_out;
        string g_host;
        string g_port;
        /// <summary>
        /// Aborts the previous channel, which may be faulted, and replaces com.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Every call creates a new channel, even when host and port are unchanged, so nothing
            // from the old channel's session carries over.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<IKFdParamWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }
        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                // When com is still null, before Set_Appserver, nothing is done.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }

}
