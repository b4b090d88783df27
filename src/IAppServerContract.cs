/*
 * Declares the COM-visible operations of the gateway beyond the provider calls. Array arguments
 * are typed as object so COM variants can carry them, and the implementing class casts them to
 * object arrays before forwarding.
 */
namespace AppServerGateway
{
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("205F6B3F-2447-460B-9C0B-31DB0A28755B")]
    public interface IAppServerContract
    {
        /// <summary>
        /// Must be called first, because it creates the channel that every other operation uses.
        /// </summary>
        void Set_Appserver
        (
            string servidor,
            string puerto
        );

        /// <summary>
        /// Returns the service's result code. The implementation returns -1 with the error text
        /// when the connection fails, instead of throwing.
        /// </summary>
        int ProgramLogin
        (
            object p_data_in,
            out object p_data_out,
            out string p_txtError
        );

        int Generic
        (
            object pDataIN,
            out object pDataOUT
        );

        System.DateTime BuscarFechaServidor();
        
        void ActualizarSalidas
        (
            string pStCodProg
        );

        void BuscarPathProgramaArreglo
        (
            object pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object pDataOUT
        );

        int GenerarRMT
        (
            object pDataIN
        );

        void AsignaEmpresa
        (
            object pDataIN
        );

        int EjecutarSQL
        (
            object pDataIN,
            out object pDataOUT,
            out string pStError
        );

        int Reporte
        (
            object p_Entrada,
            out object p_Salida,
            out string pTxterror
        );
    }
}
