using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KFdParamService;
using Midas;
using Xunit;

namespace KFdParamBD.Tests
{
    /// <summary>
    /// Each test opens the application server's stand-in on a free port and goes through KFdParam
    /// as the desktop host does.
    /// </summary>
    public class KFdParamTests : IDisposable
    {
        /// <summary>
        /// Open replaces the stub's static user table with this dictionary, so every test logs in
        /// against the same single user.
        /// </summary>
        static readonly Dictionary<string, string> Users = new Dictionary<string, string> { { "ana", "clave" } };
        readonly int port = FreePort();
        readonly KFdParam kfdParam = new KFdParam();
        ServiceHost host;

        public KFdParamTests()
        {
            host = KFdParamWCF.Open(port, Users);
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// Binding to port 0 makes the system choose an unused loopback port. The listener is
        /// stopped so that the service host can take the port.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// If the login assertion fails, the test stops here. Otherwise it returns the test's own
        /// kfdParam.
        /// </summary>
        KFdParam LoggedIn()
        {
            kfdParam.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, kfdParam.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            return kfdParam;
        }

        /// <summary>
        /// The finally block puts the original writer back even when call throws, so later output
        /// is not swallowed.
        /// </summary>
        static string Printed(Action call)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void CallBeforeSetAppserverIsComException()
        {
            // A new KFdParam that has no server set turns the failure into a COMException.
            Assert.Throws<COMException>(() => new KFdParam().BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginChecksUserAndPassword()
        {
            IKFdParam param = kfdParam;
            param.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, param.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            // A wrong password gives 1, and the error text names the user.
            Assert.Equal(1, param.ProgramLogin(new object[] { "ana", "mala" }, out dataOut, out error));
            Assert.Contains("ana", error);
        }

        [Fact]
        public void ProviderRecordsAreAppliedAndRead()
        {
            IAppServer appServer = LoggedIn();
            int errorCount;
            object ownerData = null;
            // The stub returns null, and it reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Clientes", new object[] { "Ana", "Luis" }, 0, out errorCount, ref ownerData));
            int recsOut;
            object parameters = DBNull.Value;
            Assert.Equal(new object[] { "Ana", "Luis" }, appServer.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // The DBNull.Value sent by ref comes back as an empty string.
            Assert.Equal("", parameters);
            // The check uses Contains rather than Equal because the stub's rows are static, so
            // other tests in the process may have added providers.
            Assert.Contains("Clientes", ((string)appServer.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void OtherProviderCallsReachTheServer()
        {
            IAppServer appServer = LoggedIn();
            // The stub echoes Data. DBNull.Value sent in comes back as a one-item array holding an
            // empty string.
            Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("Clientes", DBNull.Value));
            object ownerData = "dueño";
            Assert.Equal("dueño", appServer.AS_GetParams("Clientes", ref ownerData));
            Assert.Equal("fila", appServer.AS_RowRequest("Clientes", "fila", 0, ref ownerData));
            object parameters = new object[] { 5 };
            // AS_Execute returns nothing, so the test checks the line the stub prints. Show
            // renders the object[] as [5].
            Assert.Contains("AS_Execute Clientes DELETE [5] dueño", Printed(() => appServer.AS_Execute("Clientes", "DELETE", ref parameters, ref ownerData)));
        }

        [Fact]
        public void ApplicationCallsReachTheServer()
        {
            IKFdParam param = LoggedIn();
            object dataOut;
            string error;
            Assert.Equal(2, param.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, dataOut);
            param.BuscarPathProgramaArreglo(new object[] { "PRG" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "PRG" }, dataOut);
            Assert.Equal(3, param.GenerarRMT(new object[] { 1, 2, 3 }));
            // The stub returns the input array and its length, which is 1 here.
            Assert.Equal(1, param.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            // Server and test share one machine clock, so a one-minute window on either side is
            // enough.
            Assert.InRange(param.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            string printed = Printed(() =>
            {
                param.AsignaEmpresa(new object[] { "01" });
                param.ActualizarSalidas("PRG");
            });
            Assert.Contains("AsignaEmpresa [01]", printed);
            Assert.Contains("ActualizarSalidas PRG", printed);
        }

        [Fact]
        public void ServiceFaultIsComExceptionWithItsReason()
        {
            kfdParam.Set_Appserver("localhost", port.ToString());
            // Without ProgramLogin, CheckLogin raises a FaultException. Its reason text shows up
            // in the COMException message.
            COMException error = Assert.Throws<COMException>(() => kfdParam.BuscarFechaServidor());
            Assert.Contains("No one is logged in", error.Message);
        }

        [Fact]
        public void LostConnectionReconnectsAndLogsInAgain()
        {
            KFdParam param = LoggedIn();
            object dataOut;
            string error;
            Restart();
            // The first call after the restart fails on the dead session. The second succeeds, and
            // the stub only allows that after a fresh login, so KFdParam reconnected and logged
            // in.
            Assert.Throws<COMException>(() => param.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(1, param.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Restart();
            int errorCount, recsOut;
            object parameters = DBNull.Value, ownerData = null;
            Assert.Throws<COMException>(() => param.AS_ApplyUpdates("NoReenviado", new object[] { "Ana" }, 0, out errorCount, ref ownerData));
            Restart();
            // Rows live in a static dictionary that survives Restart. An empty result therefore
            // shows the update that failed at the restart was never stored.
            Assert.Empty((object[])param.AS_GetRecords("NoReenviado", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Restart();
            COMException lost = Assert.Throws<COMException>(() => param.Generic(DBNull.Value, out dataOut));
            // A plain DBNull.Value as the input of Generic, sent after a restart, fails with the
            // fixed message checked here.
            Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
        }

        void Restart()
        {
            // Abort drops the open sessions at once, so the client's channel is left pointing at a
            // host that has no session for it.
            host.Abort();
            host = KFdParamWCF.Open(port, Users);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KFdParam param = LoggedIn();
            param.Dispose();
            COMException closed = Assert.Throws<COMException>(() => param.BuscarFechaServidor());
            // After Dispose, the name of the channel's ObjectDisposedException appears inside the
            // COMException message.
            Assert.Contains("ObjectDisposedException", closed.Message);
        }
    }
}
