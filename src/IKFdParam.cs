/*
 * COM-visible contract, with a fixed interface Guid, that KFdParam implements for COM clients.
 * Structured arguments and results pass as object variants, and outputs come back through out
 * parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace KFdParamBD
{
    [Guid("B83B971E-E1AD-45EF-84AD-8777B0E3BDF8")]
    [ComVisible(true)]
    public interface IKFdParam
    {
        /// <summary>
        /// The implementation needs this call before any other member, because it creates the
        /// service channel.
        /// </summary>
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
}
