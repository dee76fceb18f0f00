using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>Each call of the bridge, through ComAppServerWrapper against the stand-in.</summary>
    public class CallTests : StandInTest
    {
        [Fact]
        public void ProgramLoginGivesTheUserAndASession()
        {
            object data;
            string error;
            Assert.Equal(0, Login(Password, out data, out error));
            object[] output = (object[])data;
            Assert.Equal(User, output[0]);
            Assert.False(string.IsNullOrEmpty((string)output[1]));
        }

        [Fact]
        public void ProgramLoginWithAWrongPasswordGivesOneAndTheText()
        {
            object data;
            string error;
            Assert.Equal(1, Login("otra", out data, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
        }

        [Fact]
        public void GetProviderNamesListsTheTables()
        {
            Login();
            // salidas is created with the database, so no setup is needed; the names come back
            // joined by newlines.
            Assert.Contains("salidas", ((string)bridge.AS_GetProviderNames()).Split('\n'));
        }

        [Fact]
        public void GetRecordsReadsTheProviderUpToCount()
        {
            Login();
            Sql("CREATE TABLE paises (codigo TEXT, nombre TEXT)");
            Sql("INSERT INTO paises VALUES ('CO', 'Colombia'), ('PE', 'Peru'), ('CL', 'Chile')");
            int recsOut;
            object param = DBNull.Value, owner = null;
            // Count 2 becomes the row limit, so reading stops after CO and PE; with no CommandText
            // the whole table is selected.
            Assert.Equal("CO\tColombia\nPE\tPeru", bridge.AS_GetRecords("paises", 2, out recsOut, 0, null, ref param, ref owner));
            Assert.Equal(2, recsOut);
            param = "PE";
            // Count -1 never equals the row count, so there is no limit; the single param is
            // expected to bind to the one placeholder.
            Assert.Equal("Peru", bridge.AS_GetRecords("paises", -1, out recsOut, 0, "SELECT nombre FROM paises WHERE codigo = ?", ref param, ref owner));
        }

        [Fact]
        public void GetParamsGivesTheColumns()
        {
            Login();
            Sql("CREATE TABLE cargos (codigo TEXT, sueldo REAL)");
            object owner = null;
            Assert.Equal("codigo\tsueldo", bridge.AS_GetParams("cargos", ref owner));
        }

        [Fact]
        public void DataRequestHandsBackTheData()
        {
            Login();
            Assert.Equal("nomina\ta\t2", bridge.AS_DataRequest("nomina", new object[] { "a", 2 }));
        }

        [Fact]
        public void RowRequestHandsBackTheRow()
        {
            Login();
            object owner = null;
            Assert.Equal("nomina\tfila", bridge.AS_RowRequest("nomina", "fila", 1, ref owner));
        }

        [Fact]
        public void ApplyUpdatesRunsTheDelta()
        {
            Login();
            Sql("CREATE TABLE bancos (nombre TEXT)");
            int errors;
            object owner = null;
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("bancos", "INSERT INTO bancos VALUES ('Central')", 0, out errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal(new object[] { "Central" }, Sql("SELECT nombre FROM bancos"));
        }

        [Fact]
        public void ExecuteGivesTheRowsChanged()
        {
            Login();
            Sql("CREATE TABLE turnos (nombre TEXT)");
            Sql("INSERT INTO turnos VALUES ('dia'), ('noche'), ('dia')");
            object param = "dia", owner = null;
            bridge.AS_Execute("turnos", "DELETE FROM turnos WHERE nombre = ?", ref param, ref owner);
            // The DELETE yields an array holding RecordsAffected and element 0 is written back to
            // Params: the two 'dia' rows give 2.
            Assert.Equal(2, param);
        }

        [Fact]
        public void GenericGivesTheSessionAndTheItems()
        {
            Login();
            object data;
            // 2 is the item count; the output is the user, the session's company (still empty),
            // then the items.
            Assert.Equal(2, bridge.Generic(new object[] { "x", 7 }, out data));
            Assert.Equal(new object[] { User, "", "x", 7 }, data);
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServerDate()
        {
            // No login is made, as BuscarFechaServidor is allowed without one; the window is one
            // minute either side of the test's clock.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasRecordsTheExit()
        {
            Login();
            bridge.ActualizarSalidas("NOM001");
            Assert.Equal(new object[] { User + "\tNOM001" }, Sql("SELECT usuario, programa FROM salidas WHERE programa = ?", "NOM001"));
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesEachPath()
        {
            Login();
            object data;
            bridge.BuscarPathProgramaArreglo(new object[] { "nomina", "rh" }, "-x", "A", "1", out data);
            Assert.Equal(new object[] { Path.Combine(Environment.CurrentDirectory, "nomina.exe") + " -x", Path.Combine(Environment.CurrentDirectory, "rh.exe") + " -x" }, data);
        }

        [Fact]
        public void GenerarRMTStoresEachItem()
        {
            Login();
            Assert.Equal(2, bridge.GenerarRMT(new object[] { "rmt-a", "rmt-b" }));
            // count(*) comes back through the tab-joined row form, hence the string "2" rather
            // than a number.
            Assert.Equal(new object[] { "2" }, Sql("SELECT count(*) FROM rmt WHERE item LIKE 'rmt-%'"));
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionCompany()
        {
            Login();
            bridge.AsignaEmpresa(new object[] { "ACME" });
            object data;
            bridge.Generic(new object[0], out data);
            // The company is kept per session instance and appears at index 1 of Generic's output.
            Assert.Equal("ACME", ((object[])data)[1]);
        }

        [Fact]
        public void EjecutarSQLBindsTheArguments()
        {
            Login();
            // Arguments after the statement bind to the ? marks in order: 2 + 1 gives 3, then x,
            // joined by a tab.
            Assert.Equal(new object[] { "3\tx" }, Sql("SELECT ? + 1, ?", 2, "x"));
        }

        [Fact]
        public void EjecutarSQLWithABadStatementGivesTheError()
        {
            Login();
            object data;
            string error;
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELEC 1" }, out data, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void DisposeEndsTheSession()
        {
            Login();
            bridge.Dispose();
            // BuscarFechaServidor needs no login, so its failure shows the session itself is gone.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }
    }
}
