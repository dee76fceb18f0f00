// Does the COM client's part: creates the bridge, logs in, asks the server's date and runs one
// statement. Start: mono Example.exe <host> <port> <user> <password> "<sql>"
using System;
using System.Runtime.InteropServices;
using AppServerBridge;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ComAppServerWrapper bridge = new ComAppServerWrapper();
            IAppServerWrapper server = bridge;
            // Host and port pass on as strings; with fewer than five arguments an
            // IndexOutOfRangeException ends the run at the first missing one.
            server.Set_Appserver(args[0], args[1]);

            object data;
            string error;
            // User and password go as one object array; the result is printed but not tested, so
            // the date and SQL calls still run after a failed login.
            int result = server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + Join(data, " ") + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            try
            {
                result = server.EjecutarSQL(new object[] { args[4] }, out data, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + error);
                Console.WriteLine(Join(data, Environment.NewLine));
            }
            catch (COMException ex)
            {
                Console.WriteLine("EjecutarSQL: " + ex.Message);
            }
            bridge.Dispose();
        }

        private static string Join(object data, string separator)
        {
            // An object array output is joined with the separator; any other value goes through
            // Convert.ToString, which gives an empty string for null.
            return data is object[] ? string.Join(separator, (object[])data) : Convert.ToString(data);
        }
    }
}
