// Stand-in for the application server behind ServiceReference.IAppServerService, which cannot be had
// here. It hosts the project's own contract at net.tcp://localhost:<port>/IAppServerService, one
// service instance per session, over one in-memory SQLite database for the process, and prints one
// line per call. Start: mono AppServer.exe <port> <user> <password>; it runs until it is stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServerStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IAppServerService
    {
        private static string validUser;
        private static string validPassword;
        private static readonly SqliteConnection db = OpenDatabase();

        // The session's login and company.
        private string user;
        private string company = "";

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + args[0] + "/IAppServerService");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the host on the port. From then on a login must give this user and password.
        /// </summary>
        public static ServiceHost Open(int port, string user, string password)
        {
            validUser = user;
            validPassword = password;
            ServiceHost host = new ServiceHost(typeof(AppServer), new Uri("net.tcp://localhost:" + port));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "IAppServerService");
            host.Open();
            return host;
        }

        private static SqliteConnection OpenDatabase()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            using (SqliteCommand command = new SqliteCommand("CREATE TABLE salidas (usuario TEXT, programa TEXT, fecha TEXT); CREATE TABLE rmt (item TEXT)", connection))
                command.ExecuteNonQuery();
            return connection;
        }

        /// <summary>
        /// Runs sql with args bound in order to its ? parameters. A query gives one string a row, at
        /// most max rows when max >= 0, with fields separated by tabs; any other statement gives the
        /// count of rows changed.
        /// </summary>
        private static object[] Run(string sql, object[] args, int max = -1)
        {
            lock (db)
                using (SqliteCommand command = new SqliteCommand(sql, db))
                {
                    foreach (object arg in args ?? new object[0])
                        command.Parameters.Add(new SqliteParameter { Value = arg });
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        List<object> rows = new List<object>();
                        while (reader.FieldCount > 0 && rows.Count != max && reader.Read())
                        {
                            object[] fields = new object[reader.FieldCount];
                            reader.GetValues(fields);
                            rows.Add(string.Join("\t", fields));
                        }
                        if (reader.FieldCount == 0)
                            rows.Add(reader.RecordsAffected);
                        return rows.ToArray();
                    }
                }
        }

        private void Call(string operation, bool needsLogin = true)
        {
            Console.WriteLine(operation + (user == null ? "" : " (" + user + ")"));
            if (needsLogin && user == null)
                throw new FaultException("Debe ingresar primero con ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", false);
            pDataOUT = null;
            pStError = null;
            if (pDataIN == null || pDataIN.Length < 2 || !Equals(pDataIN[0], validUser) || !Equals(pDataIN[1], validPassword))
            {
                pStError = "Usuario o clave incorrectos";
                return 1;
            }
            user = validUser;
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa");
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic");
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas " + pStCodProg);
            Run("INSERT INTO salidas VALUES (?, ?, ?)", new object[] { user, pStCodProg, DateTime.Now });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo");
            string suffix = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(code => (object)(Path.Combine(Environment.CurrentDirectory, code + ".exe") + suffix)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT");
            foreach (object item in pDataIN)
                Run("INSERT INTO rmt VALUES (?)", new object[] { item });
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL " + pDataIN[0]);
            pDataOUT = null;
            pStError = null;
            try
            {
                pDataOUT = Run(Convert.ToString(pDataIN[0]), pDataIN.Skip(1).ToArray());
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        // MIDAS calls: a provider is a table.

        private static string SelectAll(string provider)
        {
            return "SELECT * FROM \"" + provider.Replace("\"", "\"\"") + "\"";
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join("\n", Run("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", null));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords " + ProviderName);
            object[] rows = Run(string.IsNullOrEmpty(CommandText) ? SelectAll(ProviderName) : CommandText, Params, Count);
            RecsOut = rows.Length;
            return string.Join("\n", rows);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams " + ProviderName);
            return string.Join("\t", Run("SELECT name FROM pragma_table_info(?)", new object[] { ProviderName }));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest " + ProviderName);
            return ProviderName + "\t" + string.Join("\t", Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest " + ProviderName);
            return ProviderName + "\t" + Row;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates " + ProviderName);
            try
            {
                Run(Convert.ToString(Delta), null);
                ErrorCount = 0;
                return null;
            }
            catch (SqliteException ex)
            {
                ErrorCount = 1;
                return ex.Message;
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute " + ProviderName);
            Params = Run(CommandText, Params as object[] ?? new object[] { Params })[0];
        }
    }
}
