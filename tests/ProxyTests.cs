/*
 * Tests AppServerProxy end to end against the Servicio host, going through both of its interfaces
 * and checking the answers that Servicio computes from its inputs and session. ProxyTests shares
 * one in-process host across its tests, with a new proxy and login for each test. ReconexionTests
 * runs the server as a child process and kills and restarts it between calls.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace AppServerGateway.Tests
{
    /// <summary>
    /// Class fixture that hosts Servicio on a free loopback port for one test class; Dispose aborts
    /// the host, so open client sessions do not hold up teardown.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly int Puerto = PuertoLibre();
        private readonly ServiceHost host;

        public Servidor()
        {
            host = AppServer.Servicio.Abrir(Puerto);
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port; the listener is stopped
        /// at once so that the host or child process can bind that number.
        /// </summary>
        public static int PuertoLibre()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }

        // proxy conectado e iniciado como lo usa el cliente COM
        public static AppServerProxy Conectar(int puerto)
        {
            AppServerProxy proxy = new AppServerProxy();
            IAppServerContract servidor = proxy;
            servidor.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            // The login has to succeed, because Servicio rejects every other call from a session
            // whose user is unset; the user ana set here is what ConSesion appends in later
            // answers.
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            return proxy;
        }

        public void Dispose()
        {
            host.Abort();
        }
    }

    public class ProxyTests : IClassFixture<Servidor>, IDisposable
    {
        private readonly IAppServerContract servidor;
        private readonly Midas.IAppServer midas;
        private readonly AppServerProxy proxy;
        /// <summary>
        /// Passed by ref to the Midas calls of one test; AS_GetRecords overwrites it with the
        /// command text and parameters it received.
        /// </summary>
        private object ownerData;

        public ProxyTests(Servidor s)
        {
            // xUnit builds a new instance for each test, so each test gets its own server session,
            // but provider data sits in one static dictionary shared by all sessions. That is why
            // each test writes under its own provider name.
            proxy = Servidor.Conectar(s.Puerto);
            servidor = proxy;
            midas = proxy;
        }

        public void Dispose()
        {
            proxy.Dispose();
        }

        private object Escribir(string proveedor, string datos)
        {
            int errores;
            object resultado = midas.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes(datos), 0, out errores, ref ownerData);
            Assert.Equal(0, errores);
            return resultado;
        }

        private object[] Generic(object entrada)
        {
            object salida;
            Assert.Equal(0, servidor.Generic(entrada, out salida));
            return (object[])salida;
        }

        [Fact]
        public void ConectaEIniciaSesion()
        {
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "luis", "x" }, out datos, out error));
            Assert.Equal(new object[] { "luis" }, (object[])datos);
            // An empty user is refused with code 1 and the message filled in; the earlier call had
            // already made luis the user of this session.
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "x" }, out datos, out error));
            Assert.Equal("Usuario no válido", error);
        }

        [Fact]
        public void LeeDatosDelProveedor()
        {
            Escribir("LEE", "1;Ana");
            int registros;
            object parametros = "p";
            // The stored bytes come back unchanged, and RecsOut is set to the requested count,
            // hence 5.
            Assert.Equal("1;Ana", Encoding.UTF8.GetString((byte[])midas.AS_GetRecords("LEE", 5, out registros, 0, "sel", ref parametros, ref ownerData)));
            Assert.Equal(5, registros);
            // Trace: the stored bytes decode to 1;Ana, then each element of Data is appended after
            // a |, giving 1;Ana|a|b.
            Assert.Equal("1;Ana|a|b", midas.AS_DataRequest("LEE", new object[] { "a", "b" }));
            // Contains rather than Equal, because providers written by other tests appear in the
            // same list.
            Assert.Contains("LEE", ((string)midas.AS_GetProviderNames()).Split(','));
            object owner = "o";
            Assert.Equal("1;Ana|o", midas.AS_GetParams("LEE", ref owner));
            Assert.Equal("1;Ana|fila|2", midas.AS_RowRequest("LEE", "fila", 2, ref owner));
        }

        [Fact]
        public void EscribeDatosDelProveedor()
        {
            // Servicio returns null here; the test requires the proxy to pass it on as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, Escribir("ESCRIBE", "x"));
            object parametros = "";
            midas.AS_Execute("ESCRIBE", "DELETE FROM T", ref parametros, ref ownerData);
            // AS_Execute stored its command text in place of the bytes, so the answer is that text
            // followed by the one empty element.
            Assert.Equal("DELETE FROM T|", midas.AS_DataRequest("ESCRIBE", new object[] { "" }));
        }

        [Fact]
        public void EjecutaSQL()
        {
            object salida;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // ConSesion appends the user, the company and the program; this session never set the
            // company or the program, so both are null.
            Assert.Equal(new object[] { "SELECT 1", "ana", null, null }, (object[])salida);
        }

        [Fact]
        public void LlamaGeneric()
        {
            Assert.Equal(new object[] { "g", 7, "ana", null, null }, Generic(new object[] { "g", 7 }));
        }

        [Fact]
        public void BuscaFechaServidor()
        {
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GeneraReporte()
        {
            object salida;
            string error;
            Assert.Equal(0, servidor.Reporte(new object[] { "NOMINA" }, out salida, out error));
            Assert.Equal(new object[] { "NOMINA", "ana", null, null }, (object[])salida);
        }

        [Fact]
        public void BuscaPathPrograma()
        {
            object salida;
            servidor.BuscarPathProgramaArreglo(new object[] { "P1" }, "par", "T", "U", out salida);
            Assert.Equal(new object[] { "P1", "par", "T", "U", "ana", null, null }, (object[])salida);
        }

        [Fact]
        public void AsignaEmpresa()
        {
            servidor.AsignaEmpresa(new object[] { "02" });
            // Index 2 is the company, after the one input element and the user; index 3 is the
            // program code.
            Assert.Equal("02", Generic(new object[] { "" })[2]);
        }

        [Fact]
        public void ActualizaSalidas()
        {
            servidor.ActualizarSalidas("NM001");
            Assert.Equal("NM001", Generic(new object[] { "" })[3]);
        }

        [Fact]
        public void GeneraRMT()
        {
            Assert.Equal(3, servidor.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            object owner = null;
            // For an unknown provider, Servicio throws a FaultException, and that fault must reach
            // the caller as a COMException with the same message.
            COMException e = Assert.Throws<COMException>(() => midas.AS_GetParams("NO_EXISTE", ref owner));
            Assert.Equal("Proveedor sin datos: NO_EXISTE", e.Message);
        }

        [Fact]
        public void DisposeLiberaElCanal()
        {
            proxy.Dispose();
            // The class Dispose then disposes this proxy again, so the test also needs a second
            // Dispose not to throw.
            Assert.Throws<COMException>(() => Generic(new object[] { "" }));
        }

        [Fact]
        public void ConvierteArgumentosNulos()
        {
            Escribir("NULOS", "d");
            int registros;
            object parametros = DBNull.Value;
            // A null CommandText has to reach the server as an empty string, since Servicio calls
            // Trim on it, and DBNull parameters have to join to nothing, giving |.
            midas.AS_GetRecords("NULOS", 1, out registros, 0, null, ref parametros, ref ownerData);
            Assert.Equal("|", ownerData);
            parametros = "x";
            midas.AS_GetRecords("NULOS", 1, out registros, 0, "sel", ref parametros, ref ownerData);
            Assert.Equal("sel|x", ownerData);
            // The ref parameters come back as an empty string, not the x that was passed in.
            Assert.Equal("", parametros);
            Assert.Equal("d|", midas.AS_DataRequest("NULOS", DBNull.Value));
            // An empty string at element 0, rather than ana, means DBNull reached Generic as a
            // one-element array holding an empty string, not as an empty array.
            Assert.Equal("", Generic(DBNull.Value)[0]);
        }
    }

    public class ReconexionTests
    {
        /// <summary>
        /// Runs AppServer.exe under mono and blocks on its first output line, which Main writes
        /// after the host has opened.
        /// </summary>
        private static Process Iniciar(int puerto)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe") + "\" " + puerto);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process p = Process.Start(info);
            p.StandardOutput.ReadLine();
            return p;
        }

        private static void Matar(Process p)
        {
            p.Kill();
            // Waiting for the exit keeps the next Iniciar from starting while the old process
            // still exists.
            p.WaitForExit();
        }

        [Fact]
        public void ReconectaTrasCaidaDelServidor()
        {
            int puerto = Servidor.PuertoLibre();
            Process p = Iniciar(puerto);
            Midas.IAppServer midas;
            try
            {
                AppServerProxy proxy = Servidor.Conectar(puerto);
                midas = proxy;
                IAppServerContract servidor = proxy;
                // A restarted server has no sessions and no providers, so the next calls pass only
                // if the proxy opens a new channel and logs in again.
                Matar(p);
                p = Iniciar(puerto);
                int errores;
                object owner = null;
                Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("RECONEXION", new byte[] { 1 }, 0, out errores, ref owner));
                Matar(p);
                p = Iniciar(puerto);
                object salida;
                string error;
                Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                // Element 1 is the user, so the repeated login reused the credentials of ana.
                Assert.Equal("ana", ((object[])salida)[1]);
            }
            finally
            {
                Matar(p);
            }
            // The finally block has killed the last server, so from here on login returns nonzero
            // and other calls throw COMException.
            object datosLogin;
            string errorLogin;
            Assert.NotEqual(0, ((IAppServerContract)midas).ProgramLogin(new object[] { "ana", "clave" }, out datosLogin, out errorLogin));
            Assert.Throws<COMException>(() => midas.AS_GetProviderNames());
        }
    }
}
