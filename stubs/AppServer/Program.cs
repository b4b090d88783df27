// Stand-in for the Kactus application server: the maker's WCF service behind
// ServiceReference.IAppServerWcf, reduced to what lets every call of AppServerProxy run.
// Every answer is computed from what it receives; nothing is stored but in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using AppServerGateway.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IAppServerWcf
    {
        // datos de cada proveedor, compartidos por todas las sesiones
        private static readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();

        private string usuario;
        private string empresa;
        private string programa;

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        private void ValidarSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesión no ha iniciado sesión (ProgramLogin)");
        }

        private object Proveedor(string ProviderName)
        {
            ValidarSesion();
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor sin datos: " + ProviderName);
                return proveedores[ProviderName];
            }
        }

        private void Guardar(string ProviderName, object valor)
        {
            ValidarSesion();
            lock (proveedores)
                proveedores[ProviderName] = valor;
        }

        private static string Texto(object valor)
        {
            byte[] bytes = valor as byte[];
            return bytes != null ? Encoding.UTF8.GetString(bytes) : Convert.ToString(valor);
        }

        // lo recibido, seguido de los datos de la sesión
        private object[] ConSesion(params object[] recibido)
        {
            ValidarSesion();
            return recibido.Concat(new object[] { usuario, empresa, programa }).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Guardar(ProviderName, Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object datos = Proveedor(ProviderName);
            RecsOut = Count;
            OwnerData = CommandText.Trim() + "|" + string.Join("|", Params);
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Texto(Proveedor(ProviderName)) + "|" + string.Join("|", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (proveedores)
                return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Texto(Proveedor(ProviderName)) + "|" + Texto(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Texto(Proveedor(ProviderName)) + "|" + Texto(Row) + "|" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Guardar(ProviderName, CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            string nombre = Convert.ToString(pDataIN[0]);
            if (nombre == "")
            {
                pStError = "Usuario no válido";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = ConSesion(pDataIN);
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            programa = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = ConSesion(pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = ConSesion(pDataIN);
            pStError = "";
            return 0;
        }

        public int Reporte(object[] p_Entrada, out object[] p_Salida, out string pTxterror)
        {
            p_Salida = ConSesion(p_Entrada);
            pTxterror = "";
            return 0;
        }
    }
}
