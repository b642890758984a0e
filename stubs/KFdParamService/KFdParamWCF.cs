// Stand-in for the application server, which can't be had here: it serves IKFdParamWCF over
// net.tcp, one instance a session, logs in the users given to it and keeps the providers' rows in
// memory for all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using ValreviaDiscovery;
using KFdParamBD.ServiceReference;

namespace KFdParamService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KFdParamWCF : IKFdParamWCF
    {
        static IDictionary<string, string> users = new Dictionary<string, string>();
        static readonly Dictionary<string, List<object>> rows = new Dictionary<string, List<object>>();
        string user;

        /// <summary>
        /// Hosts the service at net.tcp://localhost:port/KFdParamWCF for the given user names and
        /// passwords.
        /// </summary>
        public static ServiceHost Open(int port, IDictionary<string, string> logins)
        {
            users = logins;
            ServiceHost host = new ServiceHost(typeof(KFdParamWCF));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKFdParamWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KFdParamWCF");
            KnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        /// <summary>
        /// KFdParamService.exe PORT USER=PASSWORD...: serves until standard input closes.
        /// </summary>
        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]), args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]));
            Console.WriteLine("Listening at " + host.Description.Endpoints[0].Address);
            Console.In.ReadToEnd();
            host.Close();
        }

        void CheckLogin()
        {
            if (user == null) throw new FaultException("No one is logged in in this session");
        }

        static string Show(object value)
        {
            return value is object[] items ? "[" + string.Join(", ", items.Select(Show)) + "]" : Convert.ToString(value);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string password;
            if (users.TryGetValue((string)pDataIN[0], out password) && password == (string)pDataIN[1])
            {
                user = (string)pDataIN[0];
                pDataOUT = new object[] { user };
                pStError = "";
                return 0;
            }
            pDataOUT = null;
            pStError = "Wrong user name or password for " + pDataIN[0];
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (rows)
            {
                if (!rows.ContainsKey(ProviderName)) rows[ProviderName] = new List<object>();
                rows[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            object[] records;
            lock (rows)
            {
                List<object> list = rows.ContainsKey(ProviderName) ? rows[ProviderName] : new List<object>();
                records = list.Take(Count == -1 ? list.Count : Count).ToArray();
            }
            RecsOut = records.Length;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (rows) return string.Join(",", rows.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Console.WriteLine("AS_Execute " + ProviderName + " " + CommandText + " " + Show(Params) + " " + Show(OwnerData));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("AsignaEmpresa " + Show(pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
