// The desktop host's part: Host.exe HOST PORT USER PASSWORD creates a KFdParam and calls it
// through IKFdParam and IAppServer, printing each answer.
using System;
using KFdParamBD;
using Midas;

namespace Host
{
    static class Program
    {
        /// <summary>
        /// Arguments are read by position with no checks: host, port, user name, password. Fewer
        /// than four throws IndexOutOfRangeException.
        /// </summary>
        static void Main(string[] args)
        {
            KFdParam kfdParam = new KFdParam();
            IKFdParam param = kfdParam;
            IAppServer appServer = kfdParam;
            // Set_Appserver has to come first, because a KFdParam that has not been given a server
            // throws COMException on any call.
            param.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = param.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            // A refused login can leave dataOut null. Passing a null array to string.Join throws,
            // so the ?? swaps in an empty one.
            Console.WriteLine("ProgramLogin: " + result + " [" + string.Join(", ", (object[])dataOut ?? new object[0]) + "] " + error);
            // A result other than 0 means the login was refused. Calls after that would fail,
            // because the server rejects every call from a session that has not logged in.
            if (result != 0) return;

            param.AsignaEmpresa(new object[] { "01" });
            int errorCount;
            object ownerData = null;
            object answer = appServer.AS_ApplyUpdates("Clientes", new object[] { "Ana", "Luis" }, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + answer + " errors " + errorCount);
            int recsOut;
            object parameters = DBNull.Value;
            answer = appServer.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: [" + string.Join(", ", (object[])answer) + "] records " + recsOut);
            Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
            Console.WriteLine("BuscarFechaServidor: " + param.BuscarFechaServidor());
            result = param.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " [" + string.Join(", ", (object[])dataOut) + "] " + error);
            // Dispose closes the channel, and later calls on this object throw COMException.
            kfdParam.Dispose();
        }
    }
}
