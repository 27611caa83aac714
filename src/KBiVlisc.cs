/*
 * Lets COM clients call a session-based WCF service. A COM-creatable class implements the Midas
 * IAppServer methods and the IKBiVlisc methods, and each one forwards its call to a channel of
 * IKBiVliscWCF. Set_Appserver must run first to build that channel. ProgramLogin then opens the
 * session and records its input payload. Each method turns WCF faults and other errors into
 * COMException, and several of them react to a communication or timeout failure by calling
 * InicializaServer, which rebuilds the channel, logs in again with the recorded payload and
 * repeats the request once. Dispose closes or aborts whatever channel is current.
 */
using KactusDiscovery;
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using KBiVliscBD.ServiceReference;
using Midas;

namespace KBiVliscBD
{
    //Seccion para la definición de la Interfaz a exponer al COM. 
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("88044C12-89D0-47DC-AC10-8431600A7CDF")]
    [ProgId("KBiVliscBD.KBiVlisc")]

    public class KBiVlisc : IKBiVlisc, IAppServer, IDisposable
    {
        /// <summary>
        /// Text added after the exception type name when a communication or timeout failure is
        /// raised rather than retried, for example "System.TimeoutException" followed by this text.
        /// Some methods put two spaces between the two parts and others put none.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel built by Set_Appserver and replaced on every reconnect. Until Set_Appserver runs
        /// it is null, so a call fails inside its try block with a NullReferenceException that
        /// reaches the caller as a COMException.
        /// </summary>
        private IKBiVliscWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin call. It is stored before the service replies, so
        /// InicializaServer replays it even when that login failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login made by InicializaServer. g_Txterror
        /// becomes the message of the COMException raised when that login is rejected.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint values from the latest Set_Appserver call, which InicializaServer passes back
        /// in to build an equivalent channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// COM creation through the ProgId needs this public parameterless constructor. The new
        /// instance has no channel until Set_Appserver is called.
        /// </summary>
        public KBiVlisc()
        {

        }
        /// <summary>
        /// Rebuilds the channel and logs in again with the saved payload. The order matters because
        /// the contract requires a session and a new channel starts without one. A login result of
        /// 1, or 0 for a communication or timeout failure, counts as failure and is raised with the
        /// error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            int ret_val = ProgramLogin(this.g_data_in, out g_data_out, out g_Txterror);
            if (ret_val == 1 || ret_val == 0)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        #region Metodos de Midas
        /// <summary>
        /// The FaultException handler has to stay above the CommunicationException handler, because
        /// FaultException derives from CommunicationException. If the order were swapped, service
        /// faults would go into the reconnect path.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {
                resultado = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // client as a null variant rather than an empty one.
                if (resultado is null)
                    return System.DBNull.Value;

                return resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and sends the same delta once more. Anything thrown here by
                // InicializaServer or by the second call leaves from inside this catch block, so
                // the later handlers do not wrap it.
                InicializaServer();
                resultado = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado is null)
                    return System.DBNull.Value;
                return resultado;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same single retry as a communication failure. If the second
                // attempt also times out, the caller receives the raw TimeoutException.
                InicializaServer();
                resultado = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado is null)
                    return System.DBNull.Value;
                return resultado;
            }
            catch (Exception exs)
            {
                // Any other error is raised with its full type name followed directly by its
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }

        }

        /// <summary>
        /// The contract takes Params as object[], while COM passes a single variant, so the value
        /// is normalized before the try block and is not repeated on retry.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            #region modificacion para compatibilidad jasper
            // A null command text is sent to the service as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull is first turned into an empty string, so the branch below wraps it as a
            // one-element array holding "".
            if (Params is DBNull)
                Params = "";

            object[] ParametroAuxiliar;
            // An object[] is sent as it is. Any other single value is wrapped in a new array, so 5
            // becomes new object[] { 5 }.
            if (Params is object[] && !((Params is DBNull)))
            {
                ParametroAuxiliar = (object[])Params;
            }
            else
            {
                ParametroAuxiliar = new object[1];
                ParametroAuxiliar[0] = Params;
            }
            #endregion

            try
            {
                // The service may change ParametroAuxiliar through ref, but that array is never
                // copied back into Params.
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParametroAuxiliar, ref OwnerData);

                // After every successful call the caller's Params is replaced by an empty string,
                // whatever it held on input.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries with the array that was already normalized, after rebuilding the channel
                // and logging in again.
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParametroAuxiliar, ref OwnerData);

                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resultado = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParametroAuxiliar, ref OwnerData);

                Params = "";
                return resultado;
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast happens before the try block, so any other
        /// type raises an InvalidCastException that is not wrapped in a COMException. A DBNull is
        /// sent as new object[] { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            #region modificacion para compatibilidad jasper
            object[] ParametroAuxiliar;
            if (!((Data is DBNull)))
            {
                ParametroAuxiliar = (object[])Data;
            }
            else
            {
                ParametroAuxiliar = new object[1];
                ParametroAuxiliar[0] = "";
            }

            #endregion

            try
            {
                return this.com.AS_DataRequest(ProviderName, ParametroAuxiliar);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Here only a communication failure reconnects and retries. A timeout is raised at
                // once, using Message.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, ParametroAuxiliar);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry on a communication
        /// failure, and a COMException for a timeout or any other error.
        /// </summary>
        public System.Object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                // OwnerData is passed by ref straight to the channel on both the first attempt and
                // the retry.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }
        }

        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                // Row and RequestType go to the service unchanged, and only a communication
                // failure triggers the reconnect and retry below.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }
        }

        /// <summary>
        /// AS_Execute never reconnects. A communication failure is raised with its own message
        /// rather than Message, and Params and OwnerData are passed by ref directly to the channel
        /// without the normalization that AS_GetRecords applies.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }
        }
        #endregion



        /// <summary>
        /// Builds a new channel each time it is called and stores both values so later reconnects
        /// use the same endpoint settings. Any earlier channel is aborted before it is replaced.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            if (this.com != null)
                ((System.ServiceModel.IClientChannel)this.com).Abort();
            this.com = new KactusDiscovery.ServiceWrapper<IKBiVliscWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Logs in on the current channel. It returns the service result, and InicializaServer
        /// treats 1 and 0 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                // p_data_in has to be an object[] or null. The cast is inside the try block, so a
                // value of another type reaches the caller as a COMException that carries only the
                // message.
                int ret_val =this.com.ProgramLogin((object[])p_data_in, out object[] pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return ret_val;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication and timeout failures are reported through the result instead of an
                // exception: the method returns 0, passes the exception text out, and sets the
                // output to a boxed 0.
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
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.Message);
            }
        }

        /// <summary>
        /// Like AS_DataRequest, a DBNull input is sent as new object[] { "" }, and any other value
        /// must be an object[], because the cast runs before the try block. This method has no
        /// retry.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] ArrPDataIN;
            if ((pDataIN is DBNull))
            {
                ArrPDataIN = new object[1];
                ArrPDataIN[0] = "";
            }
            else
                ArrPDataIN = (object[])pDataIN;

            try
            {
                int intValor = this.com.Generic(ArrPDataIN, out object[] v_pDataOUT);
                pDataOUT = v_pDataOUT;
                return intValor;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication and timeout failures are raised the same way here: the type name
                // followed directly by Message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + exs.Message);
            }
        }

        /// <summary>
        /// Returns the service's date unchanged. None of the failures retry, and each message joins
        /// the type name and its text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + "  " + exs.Message);
            }
        }

        /// <summary>
        /// Sends the code to the service. Failures are handled as in BuscarFechaServidor, with no
        /// reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + "  " + exs.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma is cast to object[] inside the try block, so a wrong type becomes a
                // COMException. On any failure pDataOUT is never assigned, because the method
                // throws.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out object[] v_pDataOUT);
                pDataOUT = v_pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + "  " + exs.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged. A wrong input type or any
                // failure is raised as a COMException, with no retry.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);

            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + "  " + exs.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Follows the same single attempt as GenerarRMT, with no result.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);

            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + "  " + exs.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // The cast is inside the try block, so an input that is not an object[] falls
                // through to the general handler.
                int intValor = this.com.EjecutarSQL((object[])pDataIN, out object[] pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return intValor;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel, logs in again, then casts and sends the same pDataIN a
                // second time. Exceptions from this block are not wrapped by the handlers below.
                InicializaServer();
                int intValor = this.com.EjecutarSQL((object[])pDataIN, out object[] pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return intValor;
            }
            catch (TimeoutException)
            {
                // A timeout is retried in the same way. This is one of only three methods that
                // retry on a timeout, together with AS_ApplyUpdates and AS_GetRecords.
                InicializaServer();
                int intValor = this.com.EjecutarSQL((object[])pDataIN, out object[] pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return intValor;
            }
            catch (Exception exs)
            {
                throw new System.Runtime.InteropServices.COMException(exs.GetType().FullName + "  " + exs.Message);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. Any other
        /// state is closed normally, and aborted if Close fails on communication or timeout. The
        /// proxy is cast to IClientChannel because the interface type does not expose these members.
        /// </summary>
        public void Dispose()
        {
            // When Set_Appserver was never called there is no channel, and nothing is released.
            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                }

                else

                    try
                    {
                        ((System.ServiceModel.IClientChannel)this.com).Close();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        ((System.ServiceModel.IClientChannel)this.com).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((System.ServiceModel.IClientChannel)this.com).Abort();
                    }
            }
        }
        #endregion
    }
}
