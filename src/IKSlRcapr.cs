/*
 * Declares the COM interface, under a fixed GUID, that KSlRcapr implements for COM clients. It
 * covers pointing the client at a server host and port, logging in, and passing generic, SQL and
 * other requests on to the server.
 */
using System;
using System.Runtime.InteropServices;
namespace KSlRcaprBD
{
    [ComVisible(true)]
    [Guid("96B4F7F8-BB27-4CCF-9F9F-976FCD644B17")]
    public interface IKSlRcapr
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
