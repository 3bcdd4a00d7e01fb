// Stand-in for the Jet OLE DB provider (see OleDbConnection.cs): commands, parameters, readers, adapters.
using System.Data.Odbc;

namespace System.Data.OleDb
{
    public class OleDbCommand : IDisposable
    {
        internal readonly OdbcCommand Odbc;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            Odbc = new OdbcCommand(commandText, connection.Odbc);
            Parameters = new OleDbParameterCollection(Odbc.Parameters);
        }

        /// <summary>Positional, as with Jet: the names are ignored and each value fills the next '?'.</summary>
        public OleDbParameterCollection Parameters { get; }

        public int ExecuteNonQuery()
        {
            return OleDbException.Wrap(() => Odbc.ExecuteNonQuery());
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(OleDbException.Wrap(() => Odbc.ExecuteReader()));
        }

        public void Dispose()
        {
            Odbc.Dispose();
        }
    }

    public class OleDbParameterCollection
    {
        private readonly OdbcParameterCollection odbc;

        internal OleDbParameterCollection(OdbcParameterCollection odbc)
        {
            this.odbc = odbc;
        }

        /// <summary>SQLite's ODBC driver takes no DECIMAL parameters: decimals go as doubles, as Jet stores them in dBase.</summary>
        public OdbcParameter AddWithValue(string parameterName, object value)
        {
            return odbc.AddWithValue(parameterName, value is decimal ? (object)Convert.ToDouble(value) : value);
        }
    }

    public class OleDbDataReader : IDisposable
    {
        private readonly OdbcDataReader odbc;

        internal OleDbDataReader(OdbcDataReader odbc)
        {
            this.odbc = odbc;
        }

        public object this[int i] => odbc[i];

        public object this[string name] => odbc[name];

        public bool Read()
        {
            return OleDbException.Wrap(() => odbc.Read());
        }

        public void Dispose()
        {
            odbc.Dispose();
        }
    }

    public class OleDbDataAdapter
    {
        private readonly OdbcDataAdapter odbc;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            odbc = new OdbcDataAdapter(selectCommandText, selectConnection.Odbc);
        }

        public int Fill(DataSet dataSet)
        {
            return OleDbException.Wrap(() => odbc.Fill(dataSet));
        }
    }
}
