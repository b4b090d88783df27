/*
 * A command-line client that points the gateway proxy at the server and port given as its first
 * two arguments and logs in with the user and password given next. It then selects company 01,
 * writes a UTF-8 record to the EMPLEADOS provider, reads it back, runs a query and prints the
 * server date. Both interface views are the same proxy object, so the Midas calls run in the
 * session the login opened. The proxy is disposed in the finally block whichever way the run ends.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AppServerGateway
{
    // Hace la parte del programa cliente de Kactus que crea KNmDnecpBD.KNmDnecp por COM.
    // Uso: Example.exe SERVIDOR PUERTO USUARIO CLAVE
    public static class Program
    {
        public static int Main(string[] args)
        {
            AppServerProxy proxy = new AppServerProxy();
            IAppServerContract servidor = proxy;
            Midas.IAppServer midas = proxy;
            try
            {
                servidor.Set_Appserver(args[0], args[1]);
                object datosLogin;
                string error;
                // A nonzero ProgramLogin code ends the run with exit code 1 before any other
                // server call.
                if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosLogin, out error) != 0)
                {
                    Console.WriteLine("ProgramLogin rechazado: " + error);
                    return 1;
                }
                Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])datosLogin));
                servidor.AsignaEmpresa(new object[] { "01" });

                int errores;
                object ownerData = null;
                object resultado = midas.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("1;Ana;Pérez"), 0, out errores, ref ownerData);
                // The result may come back as DBNull, which is printed by name because
                // concatenating DBNull adds nothing.
                Console.WriteLine("AS_ApplyUpdates: " + (resultado is DBNull ? "DBNull" : resultado) + ", errores " + errores);

                int registros;
                object parametros = DBNull.Value;
                byte[] paquete = (byte[])midas.AS_GetRecords("EMPLEADOS", -1, out registros, 0, "", ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(paquete));

                object salida;
                servidor.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])salida));

                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                return 0;
            }
            catch (COMException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            finally
            {
                proxy.Dispose();
            }
        }
    }
}
