/*
 * Declares the COM-visible interface, with a fixed GUID, for the non-Midas operations that
 * KBiVlisc implements by forwarding them to the WCF service.
 */
using System;
using System.Runtime.InteropServices;


namespace KBiVliscBD
{
    //Seccion para la definición de la Interfaz a exponer al COM.
    [ComVisible(true)]
    [Guid("DE5A779A-919C-4853-BB95-D02E65709B05")]
   
    public interface IKBiVlisc

    {
        /// <summary>
        /// In KBiVlisc this builds the channel that every other member uses, so it is called first.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(object p_data_in, out Object p_data_out, out String p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);


    }
}
