/*
 * Runs SQL against the OLE DB connection of a dBaseDatabase. Select reads a result into a fresh
 * Rowset through a data adapter, while Insert and Update turn their statement objects into SQL
 * text and pass it to the owning database's ExecuteSQL. Every method reports failure as false
 * instead of throwing.
 */
using System;

using System.Data;
using System.Data.OleDb;

namespace Datalayer
{
    public class dBaseQuery
    {
        public string Sql;
        public Rowset Rowset;
        public DataSet DataSet;
        public OleDbConnection Database;
        public dBaseDatabase Root;
        public int RowNo;
        public int TableNo;
        public string LastError = "";

        private OleDbDataAdapter Query;


        /// <summary>
        /// Takes the open connection from the given database and keeps the database itself as Root,
        /// which Insert and Update call.
        /// </summary>
        public dBaseQuery(dBaseDatabase Database)
        {
            this.Database = Database.Database;
            Root = Database;
            RowNo = 0;
            TableNo = 0;
        }

        public bool Select(string Sql)
        {
            try
            {
                LastError = "";
                this.Sql = Sql;
                // Both are replaced on every call, so the previous result is gone once the new
                // Rowset exists, even if Fill then fails.
                Query = new OleDbDataAdapter(this.Sql, Database);
                Rowset = new Rowset();
                Query.Fill(this.Rowset);
                // Success depends on both the fill and Prepare; only Select resets and sets
                // LastError.
                return Rowset.Prepare();
            }
            catch (Exception e)
            {
                Console.WriteLine("DalnetiaQuery: {0}", e.Message, "Query-Fehler");
                LastError = e.Message;
                return false;
            }
        }

        public bool Insert(SQLInsert SQLStatement)
        {
            try
            {
                return Root.ExecuteSQL(SQLStatement.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("DalnetiaQuery: {0}", e.Message, "Query-Fehler");
                return false;
            }
        }

        public bool Update(SQLUpdate SQLStatement)
        {
            try
            {
                return Root.ExecuteSQL(SQLStatement.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("DalnetiaQuery: {0}", e.Message, "Query-Fehler");
                return false;
            }
        }

        public string Timestamp()
        {
            // Twelve digits in local time: two each for year, month, day, hour on the 24-hour
            // clock, minute and second.
            return System.DateTime.Now.ToString("yyMMddHHmmss");
        }

    }
}
