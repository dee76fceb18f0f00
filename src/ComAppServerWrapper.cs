/*
 * Exposes a remote WCF service to COM clients as one object that implements a data-provider
 * interface plus a set of extra operations. Each public method forwards its arguments to the
 * channel held in com. Along the way it turns COM variants such as DBNull or single values into
 * the object[] shapes the service contract declares, and turns service errors into COMException.
 * Set_Appserver has to run first to build the channel, and ProgramLogin next, because the contract
 * requires a session. Both store their inputs so that InicializaServer can rebuild the channel and
 * log in again. Some methods call InicializaServer and retry once after a transport failure, while
 * others only report the failure.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    /// <summary>
    /// Extra operations that COM clients reach through this fixed GUID. Changing a signature or the
    /// GUID changes the COM contract that clients bind to.
    /// </summary>
    [Guid("81B26453-93D3-4DC5-8E09-FDDCFAFA2FDF")]
    [ComVisibleAttribute(true)]
    public interface IAppServerWrapper
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual produces a dual class interface, so COM clients can also bind to the class's public
    /// members directly. The ProgId is the name they create the object by.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("33FC284E-6A4B-4478-8863-72263848267F")]
    [ComVisible(true)]
    [ProgId("KNmIcsafBD.KNmIcsaf")]
    public class ComAppServerWrapper : IAppServerWrapper, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the remote service. It is null until Set_Appserver runs and is replaced on
        /// each later call. A call made before Set_Appserver meets null, and the general catch
        /// reports that as a COMException.
        /// </summary>
        private ServiceReference.IAppServerService com;

        // Midas.IAppServer

        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // rather than an empty one.
                if (data == null)
                    return DBNull.Value;
                else
                    return data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first. It carries an error the service itself reported, and only its message is
                // passed on, with no reconnection.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // After a transport failure the channel is rebuilt, the login is replayed and the
                // update is sent once more. An exception from this second attempt leaves the
                // method unwrapped, because sibling catch clauses do not handle exceptions thrown
                // inside a catch block.
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                    return DBNull.Value;
                else
                    return data;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta before the reply timed out, so it is not
                // sent again: the session is renewed and the timeout reported.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                // The full type name is joined to the message with no separator, for example
                // System.InvalidCastException followed directly by the text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            // The service expects an array. Params of DBNull first becomes "" and is sent as {""},
            // a single value such as 5 is sent as {5}, and an object[] is passed as it is.
            object[] vParams;
            if ((Params is object[]) && (!(Params is DBNull)))
                vParams = (object[])Params;
            else
            {
                vParams = new object[1];
                vParams[0] = Params;
            }
            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                // Whatever the service wrote back into vParams is dropped, so on success the
                // caller's Params always ends as an empty string.
                Params = "";
                return data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException ex)
            {
                // Unlike the other provider calls, a timeout here also rebuilds the session and
                // repeats the request.
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vData;
            // This cast sits outside the try, so a Data value that is neither DBNull nor an
            // object[] raises InvalidCastException directly to the caller instead of a
            // COMException.
            if (!(Data is DBNull))
                vData = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                vData = new object[1];
                vData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, vData);
            }
            catch (TimeoutException ex)
            {
                // A timeout is reported without reconnecting, and the channel is left as it was.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Errors map as in AS_DataRequest: one retry after a transport failure, none after a
        /// timeout.
        /// </summary>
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
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Unlike the other provider calls, a transport failure here is reported with its
                // own message, and the session is not rebuilt.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data from the last ProgramLogin, kept so InicializaServer can replay it. g_data_out and
        /// g_Txterror receive the replay's results.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Connection settings from the last Set_Appserver, reused by InicializaServer.
        /// </summary>
        string g_host;
        string g_port;

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a login that fails or throws
                // becomes the one InicializaServer replays.
                g_data_in = p_data_in;
                // p_data_in must be an object[]. Any other type throws InvalidCastException, which
                // the general catch turns into a COMException.
                object[] vParams = (object[])p_data_in;
                object[] vPOUTParams;
                int response = com.ProgramLogin(vParams, out vPOUTParams, out p_txtError);
                p_data_out = vPOUTParams;
                return response;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Transport failures do not throw here. They return 1, a failed login, with the
                // message in p_txtError and 0 as the output data.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vPDataIN;
            // DBNull becomes a one-element array holding an empty string. Any other value must
            // already be an object[], and because this cast is outside the try, a wrong type
            // escapes as InvalidCastException.
            if (pDataIN is DBNull)
            {
                vPDataIN = new object[1];
                vPDataIN[0] = "";
            }
            else
            {
                vPDataIN = (object[])pDataIN;
            }
            try
            {

                object[] vPDataOUT;
                int response = com.Generic(vPDataIN, out vPDataOUT);
                pDataOUT = vPDataOUT;
                return response;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Transport failures are reported with the inactivity message, and there is no
                // reconnection.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then logs in again with the stored
        /// login data, so Set_Appserver and ProgramLogin must have run before. A login result of 1,
        /// which ProgramLogin also returns on transport errors and timeouts, becomes a COMException
        /// carrying the error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// The settings are kept for InicializaServer. The previous channel is aborted, which ends
        /// its session.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // The wrapper's Channel property supplies the typed proxy that every forwarding method
            // uses.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>
                                   (host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This method and the next four report transport failures and timeouts with the inactivity
        /// message, without reconnecting. They join the type name and the text with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                // pArrPrograma must be an object[]. The cast is inside the try, so another type
                // surfaces as a COMException.
                object[] vArrPrograma = (object[])pArrPrograma;
                object[] data;
                com.BuscarPathProgramaArreglo(vArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data);
                pDataOUT = data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                // A value that is not an object[], including DBNull, fails this cast, and the
                // general catch reports it as a COMException.
                object[] vpDataIN = (object[])pDataIN;
                return com.GenerarRMT(vpDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                object[] vpDataIN = (object[])pDataIN;
                com.AsignaEmpresa(vpDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // pDataIN must be an object[]. No DBNull conversion is done here, unlike Generic.
                object[] vPDataIN = (object[])pDataIN;
                object[] data;
                int response = com.EjecutarSQL(vPDataIN, out data, out pStError);
                pDataOUT = data;
                return response;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A transport failure rebuilds the session and runs the statement once more. The
                // input is cast again because the first cast's variable belongs to the try block.
                InicializaServer();
                object[] vPDataIN = (object[])pDataIN;
                object[] data;
                int response = com.EjecutarSQL(vPDataIN, out data, out pStError);
                pDataOUT = data;
                return response;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement before the reply timed out, so it is not
                // sent again: the session is renewed and the timeout reported.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Dispose()
        {
            // Nothing is released if Set_Appserver never ran.
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                // Otherwise Close ends the session normally.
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
