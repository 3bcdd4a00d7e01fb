// Stand-in for the Jet OLE DB provider (see OleDbConnection.cs): commands, parameters, readers, adapters.
using System.Data.Odbc;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    /// <summary>What Jet reads in a statement's text, put as SQLite and its ODBC driver read it.</summary>
    internal static class JetSql
    {
        private static readonly Regex LiteralOrLogical = new Regex(@"'(?:[^']|'')*'|\bLOGICAL\b", RegexOptions.IgnoreCase);

        internal static string Text(string sql)
        {
            // A literal in the culture's date format (as DateTime.ToString() writes it) is a date to Jet: it goes
            // as ISO, which the driver reads back as that date. dBase's LOGICAL type is BOOLEAN to the driver.
            sql = LiteralOrLogical.Replace(sql, m =>
            {
                if (!m.Value.StartsWith("'"))
                    return "BOOLEAN";
                DateTime date;
                return DateTime.TryParseExact(m.Value.Trim('\''), "G", CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                    ? "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'" : m.Value;
            });
            // The driver manager hands the text to the SQLite3 driver (no Unicode calls) in the locale's charset,
            // ISO-8859-1 under LANG=de_DE, and SQLite keeps text as UTF-8: each byte of the UTF-8 form goes as one character.
            return Encoding.Default is UTF8Encoding ? sql : Encoding.GetEncoding(28591).GetString(Encoding.UTF8.GetBytes(sql));
        }
    }

    public class OleDbCommand : IDisposable
    {
        internal readonly OdbcCommand Odbc;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            Odbc = new OdbcCommand(JetSql.Text(commandText), connection.Odbc);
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
            odbc = new OdbcDataAdapter(JetSql.Text(selectCommandText), selectConnection.Odbc);
        }

        public int Fill(DataSet dataSet)
        {
            return OleDbException.Wrap(() => odbc.Fill(dataSet));
        }
    }
}
