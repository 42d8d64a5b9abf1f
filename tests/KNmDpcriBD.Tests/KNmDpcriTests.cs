/*
 * Drives the KNmDpcri gateway against an in-process KNmDpcriService over net.tcp. Each test gets
 * its own class instance, which finds a free loopback port, starts the service there with the
 * login pair "ana"/"secreto", and points the gateway at it; Dispose aborts the host. Start opens a
 * new in-memory database, so tables made in one test do not reach another, and Restart also wipes
 * data and server sessions while keeping the port. Most tests call Login first, because the server
 * throws a fault from every call but ProgramLogin until a login succeeds.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using KNmDpcriBD;
using Xunit;
namespace KNmDpcriBD.Tests
{
    public class KNmDpcriTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        /// <summary>
        /// One gateway lives through every Restart in a test, so whatever connection and login
        /// state it keeps survives the server being replaced.
        /// </summary>
        private readonly KNmDpcri gateway = new KNmDpcri();

        public KNmDpcriTests()
        {
            // Port 0 makes the OS choose a free port; the listener is stopped at once so the
            // service host can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KNmDpcriService.Start(port, "ana", "secreto");
            gateway.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// Aborting and starting on the same port gives an empty database and drops the server's
        /// login for the session.
        /// </summary>
        private void Restart()
        {
            host.Abort();
            host = KNmDpcriService.Start(port, "ana", "secreto");
        }

        private void Login()
        {
            object data;
            string error;
            Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
        }

        private object[] Sql(string statement, params object[] values)
        {
            object data;
            string error;
            // The statement goes first and the values follow, so values[0] binds to @p1 and
            // values[1] to @p2; for example Sql(stmt, 1, 2) sends {stmt, 1, 2}.
            Assert.Equal(0, gateway.EjecutarSQL(new object[] { statement }.Concat(values).ToArray(), out data, out error));
            return (object[])data;
        }

        [Fact]
        public void ProgramLogin_RefusesWrongKey_AcceptsRightOne_AndCallsNeedIt()
        {
            object data;
            string error;
            // The server's FaultException reaches the caller as a COMException carrying the same
            // message.
            Assert.Equal("Debe iniciar sesión", Assert.Throws<COMException>(() => gateway.BuscarFechaServidor()).Message);
            Assert.Equal(1, gateway.ProgramLogin(new object[] { "ana", "mala" }, out data, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
            Assert.Equal("ana", ((object[])data)[0]);
        }

        [Fact]
        public void EjecutarSQL_RunsStatements_AndGivesSQLiteErrors()
        {
            Login();
            Sql("create table CLIENTES (ID integer, NOMBRE text)");
            // Two rows are inserted, so the first output item, RecordsAffected, is 2.
            Assert.Equal(2, Sql("insert into CLIENTES values (@p1, 'Ana'), (@p2, 'Luis')", 1, 2)[0]);
            Assert.Contains("<ROW ID=\"1\" NOMBRE=\"Ana\" /><ROW ID=\"2\" NOMBRE=\"Luis\" />", (string)Sql("select * from CLIENTES")[1]);
            object data;
            string error;
            // SQLite errors come back as result 1 with the SQLite message in error, not as an
            // exception.
            Assert.Equal(1, gateway.EjecutarSQL(new object[] { "select * from NADA" }, out data, out error));
            Assert.Contains("no such table: NADA", error);
        }

        [Fact]
        public void AS_GetRecords_ReadsRows()
        {
            Login();
            Sql("create table CLIENTES (ID integer, NOMBRE text); insert into CLIENTES values (1, 'Ana'), (2, 'Luis')");
            int recsOut;
            object parameters = DBNull.Value;
            object owner = null;
            // Count -1 never equals the running row count in Packet.Write, so all rows are read,
            // and a null CommandText still reads the whole table.
            Assert.Contains("NOMBRE=\"Luis\"", (string)gateway.AS_GetRecords("CLIENTES", -1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            // Params was sent as DBNull.Value and comes back through the ref argument as an empty
            // string.
            Assert.Equal("", parameters);
            // Count 1 stops the read after the first row, so Luis is absent and recsOut is 1.
            Assert.DoesNotContain("Luis", (string)gateway.AS_GetRecords("CLIENTES", 1, out recsOut, 0, "", ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            parameters = new object[] { 2 };
            // The single parameter 2 binds to @p1, leaving only Luis's row.
            Assert.DoesNotContain("Ana", (string)gateway.AS_GetRecords("CLIENTES", -1, out recsOut, 0, "select * from CLIENTES where ID = @p1", ref parameters, ref owner));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void Recovery_ReconnectsAndLogsInAgain()
        {
            Login();
            Restart();
            int recsOut;
            object parameters = "";
            object owner = null;
            // The restart dropped the server session, yet the call is expected to succeed with an
            // empty SALIDAS table, so the gateway must connect and log in again on its own.
            Assert.Contains("<ROWDATA />", (string)gateway.AS_GetRecords("SALIDAS", -1, out recsOut, 0, "", ref parameters, ref owner));
            Restart();
            // Recovery is expected a second time, here through EjecutarSQL, with 1 bound to @p1.
            Assert.Contains("<ROW X=\"1\" />", (string)Sql("select @p1 as X", 1)[1]);
            Restart();
            object data;
            // After a third restart the call is expected to fail with a COMException whose message
            // ends in "ingrese nuevamente".
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => gateway.Generic(new object[] { "a" }, out data)).Message);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertsRows_AndCountsFailures()
        {
            Login();
            Sql("create table CLIENTES (ID integer, NOMBRE text)");
            int errorCount;
            object owner = null;
            // The server treats any RowState other than 2 as an insert of the remaining attributes
            // by column name; with no errors it returns null, which arrives here as DBNull.Value.
            Assert.Equal(DBNull.Value, gateway.AS_ApplyUpdates("CLIENTES", "<DATAPACKET Version=\"2.0\"><ROWDATA><ROW RowState=\"4\" ID=\"1\" NOMBRE=\"Ana\"/><ROW RowState=\"4\" ID=\"2\" NOMBRE=\"Luis\"/></ROWDATA></DATAPACKET>", -1, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            Assert.Contains("<ROW ID=\"1\" NOMBRE=\"Ana\" /><ROW ID=\"2\" NOMBRE=\"Luis\" />", (string)Sql("select * from CLIENTES")[1]);
            // RowState 2 deletes where ID = 1, while the insert into the unknown column EDAD
            // fails; its SQLite message is returned and counted, and the delete stays applied.
            Assert.Contains("EDAD", (string)gateway.AS_ApplyUpdates("CLIENTES", "<DATAPACKET Version=\"2.0\"><ROWDATA><ROW RowState=\"2\" ID=\"1\"/><ROW RowState=\"4\" EDAD=\"3\"/></ROWDATA></DATAPACKET>", -1, out errorCount, ref owner));
            Assert.Equal(1, errorCount);
            Assert.DoesNotContain("Ana", (string)Sql("select * from CLIENTES")[1]);
        }

        [Fact]
        public void ProviderInformation_NamesTablesAndFields()
        {
            Login();
            Sql("create table CLIENTES (ID integer, NOMBRE text)");
            object owner = null;
            Assert.Contains("CLIENTES", (string)gateway.AS_GetProviderNames());
            // GetParams reads no rows (max 0) but still writes the metadata: the integer column is
            // i8 and the text column string.
            Assert.Contains("<FIELD attrname=\"ID\" fieldtype=\"i8\" /><FIELD attrname=\"NOMBRE\" fieldtype=\"string\" />", (string)gateway.AS_GetParams("CLIENTES", ref owner));
        }

        [Fact]
        public void RowRequest_Execute_DataRequest()
        {
            Login();
            Sql("create table CLIENTES (ID integer, NOMBRE text); insert into CLIENTES values (1, 'Ana'), (2, 'Luis')");
            object owner = null;
            // The attributes of the first ROW become an equality filter, here ID = @p1 with "2".
            string row = (string)gateway.AS_RowRequest("CLIENTES", "<DATAPACKET Version=\"2.0\"><ROWDATA><ROW ID=\"2\"/></ROWDATA></DATAPACKET>", 0, ref owner);
            Assert.Contains("NOMBRE=\"Luis\"", row);
            Assert.DoesNotContain("Ana", row);
            // A Params value that is not an array is bound as the single @p1.
            object parameters = "Eva";
            gateway.AS_Execute("CLIENTES", "update CLIENTES set NOMBRE = @p1 where ID = 1", ref parameters, ref owner);
            Assert.Equal("Eva", gateway.AS_DataRequest("CLIENTES", new object[] { "select NOMBRE from CLIENTES where ID = @p1", 1 }));
            // With Data as DBNull.Value the row count of the table is expected, as a long from
            // SQLite's count(*).
            Assert.Equal(2L, gateway.AS_DataRequest("CLIENTES", DBNull.Value));
        }

        [Fact]
        public void KactusCalls()
        {
            Login();
            object data;
            string error;
            Assert.Equal(DateTime.Today, gateway.BuscarFechaServidor().Date);
            // Generic returns its input unchanged together with its length.
            Assert.Equal(2, gateway.Generic(new object[] { "a", 3 }, out data));
            Assert.Equal(new object[] { "a", 3 }, data);
            gateway.AsignaEmpresa(new object[] { "E01" });
            gateway.ActualizarSalidas("NM001");
            // The SALIDAS row joins the company set by AsignaEmpresa, the logged-in user and the
            // program code.
            Assert.Contains("EMPRESA=\"E01\" USUARIO=\"ana\" PROGRAMA=\"NM001\"", (string)Sql("select * from SALIDAS")[1]);
            Sql("insert into PROGRAMAS values ('NM001', 'C:\\Kactus\\NM001.exe')");
            gateway.BuscarPathProgramaArreglo(new object[] { "NM001", "XX" }, "", "", "", out data);
            // An unknown code yields "" in its slot, so outputs keep the positions of the inputs.
            Assert.Equal(new object[] { "C:\\Kactus\\NM001.exe", "" }, data);
            int rmt = gateway.GenerarRMT(new object[] { "a", "b" });
            // GenerarRMT returns the new row id, so consecutive calls differ by 1.
            Assert.Equal(rmt + 1, gateway.GenerarRMT(new object[] { "c" }));
            Assert.Equal(0, gateway.GenerarReporteWeb(new object[] { "select CODIGO from PROGRAMAS" }, out data, out error));
            // The report is a header row of column names, then one row per record.
            Assert.Contains("<tr><th>CODIGO</th></tr><tr><td>NM001</td></tr>", (string)((object[])data)[0]);
            Assert.Equal(1, gateway.GenerarReporteWeb(new object[] { "select * from NADA" }, out data, out error));
            Assert.Contains("no such table: NADA", error);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            gateway.Dispose();
            // After Dispose the gateway is expected to fail with a COMException rather than
            // reconnect.
            Assert.Throws<COMException>(() => gateway.BuscarFechaServidor());
        }
    }
}
