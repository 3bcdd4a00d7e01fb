/*
 * Opens a dBase data source through the Jet OLE DB provider when constructed, and runs non-query
 * SQL over that single connection until Close. OLE DB errors on open and any error in ExecuteSQL
 * are printed and stored in LastError with a fixed prefix instead of being thrown, so callers
 * check LastError or the Boolean result.
 */
using System;
using System.Data.OleDb;
using System.Configuration;

namespace Datalayer
{
    public class dBaseDatabase
    {
        public String ServerIP;
        public String DataSource;
        public String ConnectionString;
        public OleDbConnection Database;
        public OleDbCommand SQLCommand;
        public String LastError = "";

        public dBaseDatabase()
        {
            LastError = "";
            try
            {
                ServerIP = ConfigurationManager.AppSettings["Server"];
                DataSource = ConfigurationManager.AppSettings["DataSource"];
                // The two settings are joined with no separator, so Server must end in one: Server
                // "C:\Data\" with DataSource "Kunden" gives Data Source=C:\Data\Kunden.
                ConnectionString = @"Provider = Microsoft.Jet.OLEDB.4.0; Data Source=" + ServerIP + DataSource
                        + @"; Extended Properties = dBase 5.0; User ID=; Password=";
                Database = new OleDbConnection();
                Database.ConnectionString = ConnectionString;
                // Only OleDbException is caught, so a failed open still yields an object; LastError
                // tells, and ExecuteSQL then returns false.
                Database.Open();


            }
            catch (OleDbException ex)
            {
                Console.WriteLine("DalnetiaDatabase: {0}", ex.Message, "Datenbankfehler");
                LastError = "DalnetiaDatabase: " + ex.Message;

            }
        }

        public Boolean
        ExecuteSQL(String Sql)
        {
            // Clearing before the try means a successful call leaves LastError empty, even after
            // an earlier constructor error.
            LastError = "";
            try
            {
                SQLCommand = new OleDbCommand(Sql, Database);
                SQLCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DalnetiaDatabase: {0}", ex.Message, "Datenbankfehler");
                LastError = "DalnetiaDatabase: " + ex.Message;
                return false;
            }
        }

        ~dBaseDatabase()
        {
        }

        public void Close () {
            Database.Close();
        }
    }
}
