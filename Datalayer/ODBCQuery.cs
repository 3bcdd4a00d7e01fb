/*
 * Runs a SELECT through an ODBC data adapter into a Rowset and positions it on the first row,
 * recording any exception message instead of throwing. DalnetiaQuery only passes its database on
 * to the dBaseQuery base.
 */
using System;
using System.Data;
using System.Data.Odbc;


namespace Datalayer
{
    public class DalnetiaQuery: dBaseQuery
    {
        public DalnetiaQuery(dBaseDatabase Database): base(Database)
        {
        }
    }

    public class ODBCQuery
    {
        public string Sql;
        public Rowset Rowset;
        public DataSet DataSet;
        public OdbcConnection Database;
        public int RowNo;
        public int TableNo;
        public string LastError = "";

        private OdbcDataAdapter Query;



        public ODBCQuery(ODBCDatabase Database)
        {
            this.Database = Database.Database;
            RowNo = 0;
            TableNo = 0;
        }

        /// <summary>
        /// Returns true only when the fill succeeds and at least one row comes back; an empty
        /// result and an exception both give false, and only the exception sets LastError.
        /// </summary>
        public bool Select(string Sql)
        {
            try
            {
                this.Sql = Sql;
                Query = new OdbcDataAdapter(this.Sql, Database);
                Rowset = new Rowset();
                Query.Fill(this.Rowset);
                return Rowset.Prepare();
            }
            catch (Exception e)
            {
                Console.WriteLine("DalnetiaQuery: {0}", e.Message, "Query-Fehler");
                LastError = e.Message;
                return false;
            }
        }
    }
}
