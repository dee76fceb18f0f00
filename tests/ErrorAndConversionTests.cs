using System;
using System.Runtime.InteropServices;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>Reconnecting, server errors and variant conversions.</summary>
    public class ErrorAndConversionTests : StandInTest
    {
        // Reconnect (InicializaServer) after the server dropped the session; on Mono the lost
        // session shows as a TimeoutException.

        [Fact]
        public void GetRecordsLogsInAgainAndRetries()
        {
            Login();
            Restart();
            int recsOut;
            object param = "uno", owner = null;
            // The retry runs SELECT ? on the new session; its one row gives RecsOut 1.
            Assert.Equal("uno", bridge.AS_GetRecords("x", -1, out recsOut, 0, "SELECT ?", ref param, ref owner));
            Assert.Equal(1, recsOut);
        }

        // A timeout leaves it unknown whether the server ran the call, so these log in again and
        // report it without sending the delta or the statement a second time.

        [Fact]
        public void ApplyUpdatesLogsInAgainWithoutSendingTheDeltaAgain()
        {
            Login();
            Sql("CREATE TABLE cajas (n INTEGER)");
            Restart();
            int errors;
            object owner = null;
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("cajas", "INSERT INTO cajas VALUES (1)", 0, out errors, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // This Sql call works on the session from the bridge's re-login; a count of 0 shows
            // the insert never reached the new host.
            Assert.Equal(new object[] { "0" }, Sql("SELECT count(*) FROM cajas"));
        }

        [Fact]
        public void EjecutarSQLLogsInAgainWithoutSendingTheStatementAgain()
        {
            Login();
            Sql("CREATE TABLE recibos (n INTEGER)");
            Restart();
            object data;
            string error;
            COMException ex = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "INSERT INTO recibos VALUES (1)" }, out data, out error));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            Assert.Equal(new object[] { "0" }, Sql("SELECT count(*) FROM recibos"));
        }

        [Fact]
        public void AFailedLoginOnReconnectThrowsTheLoginText()
        {
            Login();
            // With the password changed to "cambiada", the re-login returns 1 and its text is
            // expected as the exception message.
            Restart("cambiada");
            int recsOut;
            object param = DBNull.Value, owner = null;
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetRecords("salidas", -1, out recsOut, 0, "", ref param, ref owner));
            Assert.Equal("Usuario o clave incorrectos", ex.Message);
        }

        [Fact]
        public void ProgramLoginOnALostSessionGivesOneAndTheMessage()
        {
            Login();
            Restart();
            object data;
            string error;
            // ProgramLogin does not throw on the lost session: it is expected to return 1, data 0
            // and a message.
            Assert.Equal(1, Login(Password, out data, out error));
            Assert.Equal(0, data);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void AMethodThatDoesNotReconnectGivesTheInactivityText()
        {
            Login();
            Restart();
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        // Server errors.

        [Fact]
        public void ACallBeforeLoginGivesTheFaultTextWithoutRetry()
        {
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
            Assert.Equal("Debe ingresar primero con ProgramLogin", ex.Message);
        }

        // Variant conversions.

        [Fact]
        public void GetRecordsSendsDBNullParamsAsOneEmptyStringAndHandsBackEmpty()
        {
            Login();
            int recsOut;
            object param = DBNull.Value, owner = null;
            // typeof(?) giving "text" shows DBNull was bound as one empty string, and Params is
            // expected back as "".
            Assert.Equal("text", bridge.AS_GetRecords("x", -1, out recsOut, 0, "SELECT typeof(?)", ref param, ref owner));
            Assert.Equal("", param);
        }

        [Fact]
        public void DataRequestAndGenericSendDBNullAsOneEmptyString()
        {
            Login();
            // DBNull arrives as one empty string, so the echo ends with a tab and nothing after
            // it.
            Assert.Equal("nomina\t", bridge.AS_DataRequest("nomina", DBNull.Value));
            object data;
            // Generic counts that one empty item and places it after the user and the company.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { User, "", "" }, data);
        }

        [Fact]
        public void ANonArrayProgramListNamesTheCast()
        {
            Login();
            object data;
            // Only InvalidCastException's type name in the message is required.
            COMException ex = Assert.Throws<COMException>(() => bridge.BuscarPathProgramaArreglo("nomina", "", "A", "1", out data));
            Assert.Contains("System.InvalidCastException", ex.Message);
        }
    }
}
