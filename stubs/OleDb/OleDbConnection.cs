// Stand-in for the Jet OLE DB provider (System.Data.OleDb is not implemented on Mono): compiled into Datalayer
// and Gambio when not building on Windows. Each statement goes on to ODBC with the SQLite3 driver, on the one
// SQLite file jet.sqlite inside the folder that the connection string's Data Source names.
using System.Data.Common;
using System.Data.Odbc;
using System.IO;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly OdbcConnection Odbc = new OdbcConnection();

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            var folder = builder.ContainsKey("Data Source") ? Convert.ToString(builder["Data Source"]).Trim() : "";
            folder = folder.Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(folder))
                throw new OleDbException("'" + folder + "' ist kein zulässiger Pfad.");
            Odbc.ConnectionString = "Driver=SQLite3;Database=" + Path.Combine(folder, "jet.sqlite");
            OleDbException.Wrap(() => Odbc.Open());
        }

        public void Close()
        {
            Odbc.Close();
        }

        public void Dispose()
        {
            Odbc.Dispose();
        }
    }

    public sealed class OleDbException : DbException
    {
        internal OleDbException(string message) : base(message)
        {
        }

        internal static T Wrap<T>(Func<T> statement)
        {
            try
            {
                return statement();
            }
            catch (OdbcException ex)
            {
                throw new OleDbException(ex.Message);
            }
        }

        internal static void Wrap(Action statement)
        {
            Wrap(() => { statement(); return 0; });
        }
    }
}
