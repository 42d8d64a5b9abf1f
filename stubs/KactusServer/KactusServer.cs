// Stand-in for the Kactus application server: a WCF net.tcp service implementing IKNmDpcriWCF
// over one in-memory SQLite database, each answer computed from what the caller sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmDpcriBD.ServiceReference;
using Mono.Data.Sqlite;
namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmDpcriService : IKNmDpcriWCF
    {
        private static SqliteConnection Db;
        private static string ServerUser;
        private static string ServerPassword;
        private string user;
        private string company;

        public static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Servidor Kactus escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port, string serverUser, string serverPassword)
        {
            ServerUser = serverUser;
            ServerPassword = serverPassword;
            Db = new SqliteConnection("Data Source=:memory:");
            Db.Open();
            Command("create table SALIDAS (EMPRESA, USUARIO, PROGRAMA, FECHA); create table PROGRAMAS (CODIGO, RUTA); create table RMT (USUARIO, DATOS, FECHA)").ExecuteNonQuery();
            var host = new ServiceHost(typeof(KNmDpcriService));
            host.AddServiceEndpoint(typeof(IKNmDpcriWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/IKNmDpcriWCF");
            host.Open();
            return host;
        }

        private static SqliteCommand Command(string statement, params object[] values)
        {
            var command = new SqliteCommand(statement, Db);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + (i + 1), values[i] ?? DBNull.Value);
            }
            return command;
        }

        private static SqliteCommand Statement(object[] statementAndValues)
        {
            return Command((string)statementAndValues[0], statementAndValues.Skip(1).ToArray());
        }

        private static string Select(string statement, object[] values, int max, out int count)
        {
            using (var reader = Command(statement, values).ExecuteReader())
            {
                return Packet.Write(reader, max, out count);
            }
        }

        private static string Where(IEnumerable<System.Xml.Linq.XAttribute> columns)
        {
            return string.Join(" and ", columns.Select((column, i) => column.Name + " = @p" + (i + 1)));
        }

        private void Check()
        {
            if (user == null)
            {
                throw new FaultException("Debe iniciar sesión");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = null;
            pDataOUT = new object[0];
            if ((string)pDataIN[0] != ServerUser || (string)pDataIN[1] != ServerPassword)
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            user = ServerUser;
            pDataOUT = new object[] { user, DateTime.Now };
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            pStError = null;
            pDataOUT = new object[0];
            try
            {
                using (var reader = Statement(pDataIN).ExecuteReader())
                {
                    int count;
                    string packet = Packet.Write(reader, -1, out count);
                    reader.Close();
                    pDataOUT = new object[] { reader.RecordsAffected, packet };
                }
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Check();
            return Select(CommandText == "" ? "select * from " + ProviderName : CommandText, Params, Count, out RecsOut);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check();
            var errors = new List<string>();
            foreach (var row in Packet.Read(Delta))
            {
                var columns = row.Where(a => a.Name != "RowState").ToArray();
                string statement = row.Any(a => a.Name == "RowState" && a.Value == "2")
                    ? "delete from " + ProviderName + " where " + Where(columns)
                    : "insert into " + ProviderName + " (" + string.Join(", ", columns.Select(a => a.Name)) + ") values (" + string.Join(", ", columns.Select((a, i) => "@p" + (i + 1))) + ")";
                try
                {
                    Command(statement, columns.Select(a => a.Value).ToArray()).ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    errors.Add(ex.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Check();
            object value = (string)Data[0] == ""
                ? Command("select count(*) from " + ProviderName).ExecuteScalar()
                : Statement(Data).ExecuteScalar();
            return value is DBNull ? null : value;
        }

        public object AS_GetProviderNames()
        {
            Check();
            var names = new List<string>();
            using (var reader = Command("select name from sqlite_master where type = 'table'").ExecuteReader())
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(0));
                }
            }
            return string.Join(",", names);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Check();
            int count;
            return Select("select * from " + ProviderName, new object[0], 0, out count);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Check();
            var columns = Packet.Read(Row).First();
            int count;
            return Select("select * from " + ProviderName + " where " + Where(columns), columns.Select(a => (object)a.Value).ToArray(), -1, out count);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Check();
            Command(CommandText, Params == null ? new object[0] : Params as object[] ?? new[] { Params }).ExecuteNonQuery();
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            company = (string)pDataIN[0];
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            Command("insert into SALIDAS values (@p1, @p2, @p3, @p4)", company, user, pStCodProg, DateTime.Now).ExecuteNonQuery();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pArrPrograma.Select(codigo => (object)(Command("select RUTA from PROGRAMAS where CODIGO = @p1", codigo).ExecuteScalar() as string ?? "")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            Command("insert into RMT values (@p1, @p2, @p3)", user, string.Join(",", pDataIN), DateTime.Now).ExecuteNonQuery();
            return (int)(long)Command("select last_insert_rowid()").ExecuteScalar();
        }

        public int GenerarReporteWeb(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Check();
            pStError = null;
            pDataOut = new object[0];
            try
            {
                var html = new System.Text.StringBuilder("<html><body><table>");
                using (var reader = Statement(pDataIn).ExecuteReader())
                {
                    html.Append("<tr>");
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        html.Append("<th>" + System.Net.WebUtility.HtmlEncode(reader.GetName(i)) + "</th>");
                    }
                    html.Append("</tr>");
                    while (reader.Read())
                    {
                        html.Append("<tr>");
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            html.Append("<td>" + System.Net.WebUtility.HtmlEncode(Convert.ToString(reader.GetValue(i))) + "</td>");
                        }
                        html.Append("</tr>");
                    }
                }
                pDataOut = new object[] { html.Append("</table></body></html>").ToString() };
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
